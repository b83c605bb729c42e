/*
 * A Unity event that passes the changed GameProperty to its listeners.
 */
using UnityEngine.Events;

namespace PRIBEVAN
{
	public class PropertyChangedEvent : UnityEvent<GameProperty> { }
}
