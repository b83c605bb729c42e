/*
 * Interface with a single parameterless Reset method.
 */
namespace PRIBEVAN
{
	public interface IReset
	{
		void Reset();
	}
}
