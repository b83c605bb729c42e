/*
 * Fades a Light's intensity from whatever it is at the start to a target value over a set time. A
 * coroutine on the supplied ManagedBehaviour drives it frame by frame and dispatches GoalCompleted
 * from that behaviour's GameObject once the time runs out.
 */
using PRIBEVAN.Events;
using UnityEngine;

namespace PRIBEVAN.Commands
{
	public class FadeLightIntensityCommand : AbstractGoalCommand
	{
		private Light _targetLight;
		private float _intensity;
		private float _time;
		private ManagedBehaviour _behaviour;

		public FadeLightIntensityCommand(ManagedBehaviour behaviour ,Light targetLight, float intensity, float time = 0f)
			: base(null)
		{
			_targetLight = targetLight;
			_intensity = intensity;
			_time = time;
			_behaviour = behaviour;
		}

		public System.Collections.IEnumerator FadeIntensityOverTime()
		{
			var _endOfFrame = new WaitForEndOfFrame();

			float _prevLightIntensity = _targetLight.intensity;
			float _totalTime = _time;
			float _timeLeft = _totalTime;

			do
			{
				_timeLeft -= Time.deltaTime;

                // A time of zero or less skips interpolation: the target is set at once, one
                // end-of-frame wait passes, and then the goal completes.
                if (_totalTime > 0)
                {
                    _targetLight.intensity = Mathf.Lerp(_prevLightIntensity, _intensity, ((_totalTime - _timeLeft) / _totalTime));
                }
                else
                {
                    _targetLight.intensity = _intensity;
                }

                yield return _endOfFrame;
			}
			while (_timeLeft > 0f);

			PRIBEVAN.Events.MessageManager.GetDispatcherStatic<GoalCompleted>().Dispatch(_behaviour.gameObject, GetType().Name);
		}

		protected override void RunInternal()
		{
			_behaviour.StartCoroutine(FadeIntensityOverTime());
		}
	}
}
