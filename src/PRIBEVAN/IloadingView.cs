/*
 * Loading view with Begin and Finish coroutines and a float progress setter.
 */
using System.Collections;
using UnityEngine;

namespace PRIBEVAN
{
	public interface IloadingView
	{
		IEnumerator Begin();

		IEnumerator Finish();

		void Progress(float progress);
	}
}
