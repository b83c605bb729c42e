/*
 * Flickers a Light at random intensities within a min-max range. It picks a new value after random
 * intervals of up to _speed seconds and keeps going for a set time, or forever when that time is
 * zero or less.
 */
using System.Collections;
using System.Collections.Generic;
using PRIBEVAN.Events;
using UnityEngine;


namespace PRIBEVAN.Commands
{
	public class LightFlickerRandom : AbstractGoalCommand
	{
        Light _targetObject;
        ManagedBehaviour _behaviour;
        Vector2 _minMax;
        float _time;
        float _speed;

		public LightFlickerRandom(ManagedBehaviour behaviour, Light target, Vector2 minMax, float time, float speed)
            : base(null)
        {
            _targetObject = target;
            _behaviour = behaviour;
            _minMax = minMax;

            if (time <= 0)
            {
                _time = float.PositiveInfinity;
            }
            else
            {
                _time = time;
            }

            _speed = speed;
		}

        IEnumerator FlickerRandom()
        {
            var endOfFrame = new WaitForEndOfFrame();
            float totalTime = _time;
            float flickerTime = Random.Range(0.0f, _speed);
            float intensity = Random.Range(_minMax.x, _minMax.y);
            float lightIntensity = _targetObject.intensity;

			do
            {
                flickerTime -= Time.deltaTime;
				// The field itself counts down, which is why it is restored after the loop so the
				// command can run again. With an infinite time the loop never ends and
				// GoalCompleted is never sent.
				_time -= Time.deltaTime;
				if (flickerTime < 0.0f)
                {
                    flickerTime = Random.Range(0.0f, _speed);
                    intensity = Random.Range(_minMax.x, _minMax.y);
				}

                // The intensity is written every frame, even when it has not changed.
                _targetObject.intensity = intensity;
                
                yield return endOfFrame;
            } while (_time > 0.0f);

            _time = totalTime;

			PRIBEVAN.Events.MessageManager.GetDispatcherStatic<GoalCompleted>().Dispatch(_behaviour.gameObject, GetType().Name);
		}

		protected override void RunInternal()
		{
			_behaviour.StartCoroutine(FlickerRandom());
		}
	}
}
