/*
 * Fades a Light's color from its current value to a target color over a set time. A coroutine
 * started on the given ManagedBehaviour drives the fade when the command runs, then dispatches
 * GoalCompleted from that behaviour's GameObject with this class name.
 */
using System.Collections;
using PRIBEVAN.Events;
using UnityEngine;

namespace PRIBEVAN.Commands
{
	public class FadeLightColorCommand : AbstractGoalCommand
	{
		private Light _targetLight;
		private Color _color;
		private float _time;
		private ManagedBehaviour _behaviour;

		public FadeLightColorCommand(ManagedBehaviour behaviour, Light targetLight, Color color, float time = 0f)
			: base(null)
		{
			_targetLight = targetLight;
			_color = color;
			_time = time;
			_behaviour = behaviour;
		}

		public IEnumerator FadeColorOverTime()
		{
			var _endOfFrame = new WaitForEndOfFrame();

			Color _prevColor = _targetLight.color;
			float _totalTime = _time;
			float _timeLeft = _time;

			do
			{
				_timeLeft -= Time.deltaTime;

                if (_totalTime > 0)
                {
                    // Progress is elapsed time over total time: with 2 s total and 1.5 s left, t
                    // is 0.25. Color.Lerp clamps t, so when the last frame pushes t past 1 the
                    // color lands exactly on the target.
                    _targetLight.color = Color.Lerp(_prevColor, _color, (_totalTime - _timeLeft) / _totalTime);
                }
                else
                {
                    _targetLight.color = _color;
                }

                yield return _endOfFrame;
			}
			while (_timeLeft > 0f);

			PRIBEVAN.Events.MessageManager.GetDispatcherStatic<GoalCompleted>().Dispatch(_behaviour.gameObject, GetType().Name);
		}

		protected override void RunInternal()
		{
			_behaviour.StartCoroutine(FadeColorOverTime());
		}
	}
}
