namespace PRIBEVAN
{
	/// <summary>
	/// An object an ObjectPool hands out and takes back.
	/// </summary>
	public interface IPooled : IInitialise, IRelease
	{
	}
}
