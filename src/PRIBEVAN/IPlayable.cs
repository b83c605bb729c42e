/*
 * Interface with a single parameterless Run method, the same signature as IRun.
 */
namespace PRIBEVAN
{
	public interface IPlayable
	{
		void Run();
	}
}
