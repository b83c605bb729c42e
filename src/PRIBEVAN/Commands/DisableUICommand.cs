namespace PRIBEVAN.Commands
{
	/// <summary>
	/// Disables a UI panel through its own disable behaviour (fade, hide, immediate...).
	/// </summary>
	public class DisableUICommand : AbstractCommand
	{
		private AbstractPanel _panel;

		public DisableUICommand(AbstractPanel panel)
			: base(null)
		{
			_panel = panel;
		}

		protected override void RunInternal()
		{
			_panel.Disable();
		}
	}
}
