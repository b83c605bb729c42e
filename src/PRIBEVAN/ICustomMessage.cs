using UnityEngine.EventSystems;

namespace PRIBEVAN
{
	/// <summary>
	/// A custom message and the receivers of it, by the number of its arguments.
	/// </summary>
	public interface ICustomMessage : IEventSystemHandler
	{
	}

	public interface ICustomMessage<T0> : IEventSystemHandler
	{
	}

	public interface ICustomMessage<T0, T1> : IEventSystemHandler
	{
	}

	public interface ICustomMessage<T0, T1, T2> : IEventSystemHandler
	{
	}
}
