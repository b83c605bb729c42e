namespace PRIBEVAN
{
	/// <summary>
	/// A plain named panel, as the game's scenes hold: it enables and disables through its
	/// transition and is found by its name.
	/// </summary>
	public class NamedPanel : AbstractNamedPanel
	{
	}
}
