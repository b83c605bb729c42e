/*
 * Event-system handler receiving the fired event's message string.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace PRIBEVAN
{
	public interface IEventFired : IEventSystemHandler
	{
		void EventFired(string message);
	}
}
