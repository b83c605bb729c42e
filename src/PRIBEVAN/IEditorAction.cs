/*
 * Action with a source file path and an ID, whose Process returns a bool.
 */
namespace PRIBEVAN
{
	public interface IEditorAction
	{
		PathUtil SourceFile { get; }
		string ID { get; }

		bool Process();
	}
}
