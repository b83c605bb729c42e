namespace PRIBEVAN
{
	/// <summary>
	/// The implementer must clear the flag itself, because nothing here resets it.
	/// </summary>
	public interface IDirty
	{
		/// <summary>
		/// Is what ever is implementing this has dirty flag.
		/// 
		/// <remarks>You must set IsDirty = false somewhere within it's implemented world.</remarks>
		/// </summary>
		bool IsDirty { get; }
	}
}
