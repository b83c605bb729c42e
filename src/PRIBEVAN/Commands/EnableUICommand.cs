namespace PRIBEVAN.Commands
{
	/// <summary>
	/// Enables a UI panel through its own enable behaviour (fade, hide, immediate...).
	/// </summary>
	public class EnableUICommand : AbstractCommand
	{
		private AbstractPanel _panel;

		public EnableUICommand(AbstractPanel panel)
			: base(null)
		{
			_panel = panel;
		}

		protected override void RunInternal()
		{
			_panel.Enable();
		}
	}
}
