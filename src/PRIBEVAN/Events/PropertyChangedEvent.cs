/*
 * A serializable UnityEvent carrying a GameProperty, so listeners of this concrete type can be
 * assigned in the Unity inspector.
 */
using UnityEngine.Events;

namespace PRIBEVAN.Events
{
	[System.Serializable]
	public class PropertyChangedEvent : UnityEvent<GameProperty>
	{
	}
}
