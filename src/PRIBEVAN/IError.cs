/*
 * Interface exposing an error message string.
 */
namespace PRIBEVAN
{
	public interface IError
	{
		string Error { get; }
	}
}
