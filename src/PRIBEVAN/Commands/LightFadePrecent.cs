/*
 * Fades a Light's intensity toward a fraction of a min-max range over time, in a coroutine on the
 * given ManagedBehaviour, then dispatches GoalCompleted.
 */
using System.Collections;
using System.Collections.Generic;
using PRIBEVAN.Events;
using UnityEngine;


namespace PRIBEVAN.Commands
{
	public class LightFadePrecent : AbstractGoalCommand
	{
        Light _targetObject;
        ManagedBehaviour _behaviour;
		float _value;
        float _time;
        Vector2 _minMax;

		public LightFadePrecent(ManagedBehaviour behaviour, Light target, float value, float time, Vector2 minMax)
            : base(null)
        {
            _targetObject = target;
            _behaviour = behaviour;
            _value = value;
            _time = time;
            _minMax = minMax;
		}

		IEnumerator FadePercent()
        {
            var endOfFrame = new WaitForEndOfFrame();
            float totalTime = _time;
            float timeLeft = totalTime;
			float preValue = _targetObject.intensity;

			do
            {
                timeLeft -= Time.deltaTime;
                
                if(totalTime > 0)
                {
                    // The start fraction is the current intensity divided by the max. Clamped
                    // progress moves it toward _value, and the result is mapped into the range.
                    // Example: range 0–2, intensity 1, value 1, halfway through: 0.5 + 0.5*0.5 =
                    // 0.75, giving intensity 1.5.
                    _targetObject.intensity = Mathf.Lerp(_minMax.x, _minMax.y, (preValue / _minMax.y) + ((_value - (preValue / _minMax.y)) * Mathf.Clamp01((totalTime - timeLeft) / totalTime)));
                }
                else
                {
					// With no time, the light jumps straight to _value's position within the
					// range.
					_targetObject.intensity = Mathf.Lerp(_minMax.x, _minMax.y, (_value));

				}

				yield return endOfFrame;
            } while (timeLeft > 0.0f);

			PRIBEVAN.Events.MessageManager.GetDispatcherStatic<GoalCompleted>().Dispatch(_behaviour.gameObject, GetType().Name);
		}

		protected override void RunInternal()
		{
			_behaviour.StartCoroutine(FadePercent());
		}
	}
}
