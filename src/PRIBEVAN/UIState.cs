namespace PRIBEVAN
{
	/// <summary>
	/// States a UI view can be in.
	/// </summary>
	public enum UIState
	{
		/// <summary>
		/// Inactive is the default state of a UI view.
		/// </summary>
		Inactive,
		/// <summary>
		/// The UI view is in the process of transiting to a visible or tradiable state.
		/// </summary>
		Enabling,
		/// <summary>
		/// The UI view is in the process of transisiting to an invisible or non-tradiable state.
		/// </summary>
		Disabling,
	}
}
