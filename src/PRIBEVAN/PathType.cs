/*
 * Enum of six path kinds, where File is the zero default.
 */
namespace PRIBEVAN
{
	public enum PathType
	{
		File,
		Asset,
		Resource,
		ProjectPath,
		Relative,
		Name,
	}
}
