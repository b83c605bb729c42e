/*
 * Event-system receivers for messages identified by a struct ID, given with or without one extra
 * argument.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace PRIBEVAN
{
	public interface IMessageReceiver<TMessageID> : IEventSystemHandler
		where TMessageID : struct, System.IConvertible, System.IFormattable
	{
		void OnMessage(TMessageID type);
	}

	public interface IMessageReceiver<TMessageID, T0> : IEventSystemHandler
		where TMessageID : struct, System.IConvertible, System.IFormattable
	{
		void OnMessage(TMessageID type, T0 arg1);
	}
}
