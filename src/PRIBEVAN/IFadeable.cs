namespace PRIBEVAN
{
	/// <summary>
	/// An object that can be faded.
	/// </summary>
	public interface IFadeable
	{
		/// <summary>
		/// The length of the fade.
		/// </summary>
		float FadeTime { get; }
	}
}
