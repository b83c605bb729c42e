/*
 * Flickers a Light by switching between the range's min and max at random intervals of up to
 * _speed seconds. It runs for a set time, or endlessly when the time is zero or less, then
 * dispatches GoalCompleted.
 */
using System.Collections;
using System.Collections.Generic;
using PRIBEVAN.Events;
using UnityEngine;


namespace PRIBEVAN.Commands
{
	public class LightFlickerStructured : AbstractGoalCommand
	{
		Light _targetObject;
		ManagedBehaviour _behaviour;
		Vector2 _minMax;
		float _time;
		float _speed;

		public LightFlickerStructured(ManagedBehaviour behaviour, Light target, Vector2 minMax, float time, float speed)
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
				if (flickerTime < 0.0f)
				{
					flickerTime = Random.Range(0.0f, _speed);
					// The first value is random, so it almost never equals the min, and the first
					// switch goes to the min. After that the two values alternate exactly.
					if (intensity == _minMax.x)
					{
						intensity = _minMax.y;
					}
					else
					{
						intensity = _minMax.x;
                    }
				}

				_time -= Time.deltaTime;

                _targetObject.intensity = intensity;

				yield return endOfFrame;
			} while (_time > 0.0f);

			// Restores the countdown field so that another run starts with the full time.
			_time = totalTime;

			PRIBEVAN.Events.MessageManager.GetDispatcherStatic<GoalCompleted>().Dispatch(_behaviour.gameObject, GetType().Name);
        }

		protected override void RunInternal()
		{
			_behaviour.StartCoroutine(FlickerRandom());
		}
	}
}
