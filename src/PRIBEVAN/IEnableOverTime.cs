/*
 * Enable variant whose Enabling coroutine receives a completion callback.
 */
using System;
using System.Collections;

namespace PRIBEVAN
{
	public interface IEnableOverTime : IEnable
	{
		IEnumerator Enabling(Action onComplete);
	}
}
