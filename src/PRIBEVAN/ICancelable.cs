/*
 * Interface for anything exposing a parameterless Cancel method.
 */
namespace PRIBEVAN
{
	public interface ICancelable
	{
		void Cancel();
	}
}
