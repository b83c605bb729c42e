namespace PRIBEVAN.Notifications
{
	/// <summary>
	/// The modal panel a scene holds: it shows the notifications queued on it one at a time, each
	/// through its config's coroutine.
	/// </summary>
	public class ModalPanel : AbstractModalPanel
	{
	}
}
