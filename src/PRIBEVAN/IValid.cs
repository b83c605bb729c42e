/*
 * Interface whose IsValid reports validity as a bool.
 */
namespace PRIBEVAN
{
	public interface IValid
	{
		bool IsValid();
	}
}
