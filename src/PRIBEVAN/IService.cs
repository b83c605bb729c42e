using System.Collections;

namespace PRIBEVAN
{
	/// <summary>
	/// Managed behaviour service with coroutine control, an Asleep, Waking or Setup state, and a
	/// Setup coroutine.
	/// </summary>
	public interface IService : IManagedBehaviour, IManagedCoroutine
	{
		ServiceState State { get; }
		bool IsSetup();
		bool IsWaking();
		bool IsAsleep();
		IEnumerator Setup();
	}
}
