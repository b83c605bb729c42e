/*
 * Interface exposing an integer priority value.
 */
namespace PRIBEVAN
{
	public interface IPriority
	{
		int Priority { get; }
	}
}
