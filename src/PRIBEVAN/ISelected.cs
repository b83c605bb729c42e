/*
 * Event-system handler receiving a Selected notification.
 */
using UnityEngine.EventSystems;

namespace PRIBEVAN
{
	public interface ISelected : IEventSystemHandler
	{
		void Selected();
	}
}
