using Newtonsoft.Json;

using Model;

using PRIBEVAN.Storage;

namespace PRIBEVAN
{
	/// <summary>
	/// Delay and ChildDelay give the wait before this event and before its children run.
	/// </summary>
	[DataModel(DataModelMode.DontSave)]
	public interface IGameEvent : IStorage, IPriority, ICategory
	{
		float Delay { get; }
		float ChildDelay { get; }

		/// <summary>
		/// Is this game event in this category?
		/// </summary>
		bool IsInCategory(string category);

		/// <summary>
		/// Checks if this Game Event is limited to a specific handler
		/// </summary>
		bool IsSpecificType(System.Type type);

		/// <summary>
		/// Do the handler components have children?
		/// </summary>
		bool HasChildren();

		/// <summary>
		/// Checks validity and invocation count.
		/// </summary>
		bool CanInvoke();

		/// <summary>
		/// Stores the times this has been fired.
		/// </summary>
		[JsonProperty]
		int InvocationCount { get; }

		/// <summary>
		/// Gets the property value of the 'HasFired' flag.
		/// </summary>
		[JsonIgnore]
		string FiredPropertyName { get; }

		/// <summary>
		/// Gets the property value for an "is this state true" flag.
		/// </summary>
		[JsonIgnore]
		string HasFiredPropertyName { get; }
	}
}
