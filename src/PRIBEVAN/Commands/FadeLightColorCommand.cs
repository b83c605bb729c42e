using System.Collections;
using PRIBEVAN.Events;
using UnityEngine;

namespace PRIBEVAN.Commands
{
	/// <summary>
	/// Colour version of the intensity fade, with the same timing and GoalCompleted dispatch.
	/// </summary>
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

			// The start colour is read when the coroutine starts, not when the command is built.
			Color _prevColor = _targetLight.color;
			float _totalTime = _time;
			float _remaining = _time;

			do
			{
				_remaining -= Time.deltaTime;

                // A zero total time sets the colour at once and avoids dividing by zero.
                if (_totalTime > 0)
                {
                    _targetLight.color = Color.Lerp(_prevColor, _color, (_totalTime - _remaining) / _totalTime);
                }
                else
                {
                    _targetLight.color = _color;
                }

                yield return _endOfFrame;
			}
			while (_remaining > 0f);

			PRIBEVAN.Events.MessageManager.GetDispatcherStatic<GoalCompleted>().Dispatch(_behaviour.gameObject, GetType().Name);

			// The field keeps the full time, so the command can run again.
			_time = _totalTime;
		}

		protected override void RunInternal()
		{
			_behaviour.StartCoroutine(FadeColorOverTime());
		}
	}
}
