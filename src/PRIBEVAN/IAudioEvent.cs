/*
 * Observable game event carrying an audio event string.
 */
using PRIBEVAN.Storage;

namespace PRIBEVAN
{
	public interface IAudioEvent : IObserveableGameEvent<IAudioEvent>
	{
		string AudioEvent { get; }
	}
}
