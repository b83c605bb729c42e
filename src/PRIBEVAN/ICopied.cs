using UnityEngine.EventSystems;

namespace PRIBEVAN
{
	/// <summary>
	/// Watch for when an object is copied
	/// </summary>
	public interface ICopied : IEventSystemHandler
	{
		/// <summary>
		/// This is called through the event system after the object has been copied.
		/// </summary>
		void Copied();
	}
}
