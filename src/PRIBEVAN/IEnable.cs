/*
 * Interface with a single parameterless Enable method.
 */
namespace PRIBEVAN
{
	public interface IEnable
	{
		void Enable();
	}
}
