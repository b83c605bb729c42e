using UnityEngine.EventSystems;

namespace PRIBEVAN
{
	/// <summary>
	/// A custom message and the receivers of it, by the number of its arguments. The forms with
	/// arguments are custom messages too, so Message.Custom hands out any of them.
	/// </summary>
	public interface ICustomMessage : IEventSystemHandler
	{
	}

	public interface ICustomMessage<T0> : ICustomMessage
	{
	}

	public interface ICustomMessage<T0, T1> : ICustomMessage
	{
	}

	public interface ICustomMessage<T0, T1, T2> : ICustomMessage
	{
	}
}
