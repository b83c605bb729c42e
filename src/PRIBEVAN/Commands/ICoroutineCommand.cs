/*
 * Pausable, cancellable command whose Run is a coroutine taking a completion callback.
 */
using System.Collections;

namespace PRIBEVAN.Commands
{
	public interface ICoroutineCommand
	{
		bool IsPaused { get; set; }

		IEnumerator Run(System.Action callback);

		void Resume();

		void Pause();

		void Cancel();
	}
}
