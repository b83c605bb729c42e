/*
 * Game events that observers subscribe to, whose listeners take no argument, a string, or the
 * event's own interface type.
 */
using PRIBEVAN.Storage;
using UnityEngine.Events;

namespace PRIBEVAN
{
	public interface IObserveableGameEvent : IGameEvent
	{
		void AddListener(UnityAction onFireObserver);
		void RemoveListener(UnityAction onFireObserver);

		void AddListener(UnityAction<string> onFireObserver);
		void RemoveListener(UnityAction<string> onFireObserver);

		void RemoveAllListeners();
	}

	/// <summary>
	/// The self-referencing constraint lets listeners receive the concrete event interface, as
	/// IAudioEvent and IAchievementEvent pass themselves.
	/// </summary>
	public interface IObserveableGameEvent<TObserveableGameEvent> : IObserveableGameEvent
		where TObserveableGameEvent : IObserveableGameEvent
	{
		void AddListener(UnityAction<TObserveableGameEvent> onFireObserver);
		void RemoveListener(UnityAction<TObserveableGameEvent> onFireObserver);
	}
}
