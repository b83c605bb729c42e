namespace PRIBEVAN
{
	/// <summary>
	/// A plain navigation button, as the game's scenes hold, with its button and panel set in the
	/// inspector.
	/// </summary>
	public class NavigationButton : AbstractButton
	{
	}
}
