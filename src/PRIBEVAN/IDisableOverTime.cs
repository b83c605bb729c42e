/*
 * Disable variant whose Disabling coroutine receives a completion callback.
 */
using System;
using System.Collections;

namespace PRIBEVAN
{
	public interface IDisableOverTime : IDisable
	{
		IEnumerator Disabling(Action onComplete);
	}
}
