/*
 * Interface exposing a single category string.
 */
namespace PRIBEVAN
{
	public interface ICategory
	{
		string Category { get; }
	}
}
