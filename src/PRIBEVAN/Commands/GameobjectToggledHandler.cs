/*
 * Runs its commands when its object is enabled or disabled, chosen by _mode. RunOnEnable also runs
 * on OnGameLoaded, so one activation can trigger both paths.
 */
namespace PRIBEVAN.Commands
{
	public class GameobjectToggledHandler : AbstractHandler
	{
		private enum Mode
		{
			RunOnEnable = 0,
			RunOnDisable = 1
		}

		[UnityEngine.SerializeField] private Mode _mode;

		protected override void OnGameLoaded()
		{
			if (_mode == Mode.RunOnEnable) { Run(); }
		}

		private void OnEnable()
		{
			if (_mode == Mode.RunOnEnable) { Run(); }
		}
		private void OnDisable()
		{
			if (_mode == Mode.RunOnDisable) { Run(); }
		}
	}
}
