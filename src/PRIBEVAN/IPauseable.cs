/*
 * Event-system handler notified on pause and on resume.
 */
using UnityEngine.EventSystems;

namespace PRIBEVAN
{
	public interface IPauseable : IEventSystemHandler
	{
		void Paused();
		void Resumed();
	}
}
