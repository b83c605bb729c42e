/*
 * Prioritised file handlers for a given extension and criteria string, with callbacks for added or
 * updated, deleted and moved paths.
 */
namespace PRIBEVAN
{
	public interface IPostProcessor : IPriority
	{
		bool OnAddOrUpdate(string path);
		bool OnDelete(string path);
		bool OnMove(string from, string to);
		string Criteria { get; }
		string Extension { get; }
	}

	/// <summary>
	/// Groups processors that share an extension and lists those that have criteria.
	/// </summary>
	public interface IPostProcessorGroup
	{
		string Extension { get; }
		bool HasCriteriaProcessors();
		System.Collections.Generic.IEnumerable<IPostProcessor> CriteriaProcessors { get; }
	}
}
