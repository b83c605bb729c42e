namespace PRIBEVAN.Commands
{
	/// <summary>
	/// Anything that can be run as a command. Run comes from IRun.
	/// </summary>
	public interface ICommand : IRun
	{
	}
}
