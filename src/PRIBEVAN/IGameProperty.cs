using PRIBEVAN.Storage;

namespace PRIBEVAN
{
	/// <summary>
	/// A GameProperty interface for accessing information easily.
	/// </summary>
	public interface IGameProperty : IStorage, INicelyNamed
	{
		/// <summary>
		/// The value of this property.
		/// </summary>
		object Value { get; }
		/// <summary>
		/// The Type of this property.
		/// </summary>
		System.Type Type { get; }

		/// <summary>
		/// The overload with willError lets the caller choose whether an unset value is reported.
		/// </summary>
		bool IsSet();
		bool IsSet(bool willError);
		/// <summary>
		/// This checks whether two properties can be compared with a ConditionalOperator.
		/// </summary>
		bool IsComparable(IGameProperty other);
	}

	/// <summary>
	/// Sets who may change the property: writable, read-only, or internal.
	/// </summary>
	public enum PropertyAccess
	{
		Write,
		Read,
		Internal,
	}

	/// <summary>
	/// The value kinds a game property can hold.
	/// </summary>
	public enum PropertyType
	{
		Integer,
		Decimal,
		Text,
		Enum,
		Boolean,
	}

}
