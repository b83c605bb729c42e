/*
 * StopTimer only calls Run, while StartTimer reloads RemainingTime from Delay and sets IsRunning.
 */
using UnityEngine;

namespace PRIBEVAN.Commands
{
	public class LoopableClockHandler : DelayedHandler
	{
		public override void StartTimer()
		{
			RemainingTime = Delay;
			IsRunning = true;
		}

		public override void StopTimer()
		{
			Run();
        }
	}
}
