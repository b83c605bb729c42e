/*
 * Event-system handler receiving a Release notification.
 */
using UnityEngine.EventSystems;

namespace PRIBEVAN
{
	public interface IRelease : IEventSystemHandler
	{
		void Release();
	}
}
