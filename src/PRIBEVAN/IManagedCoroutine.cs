using System;
using System.Collections;
using UnityEngine;

namespace PRIBEVAN
{
	public interface IManagedCoroutine
	{
		/// <summary>
		/// These flags show the state set by PauseCoroutine and ResumeCoroutine.
		/// </summary>
		bool IsCoroutinePaused { get; }
		bool IsCoroutineStopped { get; }
		void PauseCoroutine();
		void ResumeCoroutine();

		/// <summary>
		/// Use this for a coroutine that should honour PauseCoroutine.
		/// </summary>
		Coroutine StartPausableCoroutine(IEnumerator coroutine);
		/// <summary>
		/// This returns a coroutine that waits for the given number of seconds.
		/// </summary>
		Coroutine PauseForSeconds(float seconds);
		/// <summary>
		/// breakOut is optional, and null means the wait is never cut short.
		/// </summary>
		Coroutine WaitForSeconds(float seconds, Func<bool> breakOut = null);
		/// <summary>
		/// Call after a delay.
		/// </summary>
		/// <param name="seconds">Seconds to wait.</param>
		/// <param name="callback">Action to call.</param>
		/// <param name="breakOut">Optional function that should return false to result in callback not being called.</param>
		Coroutine AfterSeconds(float seconds, Action callback, Func<bool> breakOut = null);
	}
}
