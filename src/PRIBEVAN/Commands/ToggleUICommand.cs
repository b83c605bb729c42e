namespace PRIBEVAN.Commands
{
	/// <summary>
	/// Toggles a UI panel between enabled and disabled.
	/// </summary>
	public class ToggleUICommand : AbstractCommand
	{
		private AbstractPanel _panel;

		public ToggleUICommand(AbstractPanel panel)
			: base(null)
		{
			_panel = panel;
		}

		protected override void RunInternal()
		{
			_panel.ToggleEnabled();
		}
	}
}
