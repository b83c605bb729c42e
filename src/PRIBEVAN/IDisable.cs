/*
 * Interface with a single parameterless Disable method.
 */
namespace PRIBEVAN
{
	public interface IDisable
	{
		void Disable();
	}
}
