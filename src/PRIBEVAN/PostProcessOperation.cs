/*
 * Enum of file operations matching the add-or-update, move and delete callbacks of IPostProcessor.
 */
namespace PRIBEVAN
{
	public enum PostProcessOperation
	{
		AddedOrUpdated,
		Moved,
		Deleted,
	}
}
