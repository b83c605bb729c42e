/*
 * Four thin commands that forward to a Gameplay action: run, cancel, pause and resume, the last
 * two through its PauseCoroutine and ResumeCoroutine methods.
 */
using UnityEngine;

namespace PRIBEVAN.Commands
{
	public class RunGameplayCommand : AbstractCommand
	{
		private Gameplay _action;

		public RunGameplayCommand(Gameplay action)
			: base(null)
		{
			// The action is held here rather than passed to the base class, which receives null.
			_action = action;
		}

		protected override void RunInternal()
		{
			_action.Run();
		}
	}

	public class CancelGameplayCommand : AbstractCommand
	{
		private Gameplay _action;

		public CancelGameplayCommand(Gameplay action)
			: base(null)
		{
			_action = action;
		}

		protected override void RunInternal()
		{
			_action.Cancel();
		}
	}

	public class PauseGameplayCommand : AbstractCommand
	{
		private Gameplay _action;

		public PauseGameplayCommand(Gameplay action)
			: base(null)
		{
			_action = action;
		}

		protected override void RunInternal()
		{
			_action.PauseCoroutine();
		}
	}

	public class ResumeGameplayCommand : AbstractCommand
	{
		private Gameplay _action;

		public ResumeGameplayCommand(Gameplay action)
			: base(null)
		{
			_action = action;
		}

		protected override void RunInternal()
		{
			_action.ResumeCoroutine();
		}
	}
}
