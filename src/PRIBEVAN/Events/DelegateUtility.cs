/*
 * Converts a delegate, including a multicast chain, into a delegate of another type with a
 * compatible signature by rebinding each entry's target and method, then recombining them; null
 * stays null.
 */
using System;

namespace PRIBEVAN.Events
{
	public static class DelegateUtility
	{
		public static T Cast<T>(Delegate source) where T : class
		{
			return Cast(source, typeof(T)) as T;
		}

		public static Delegate Cast(Delegate source, Type type)
		{
			if (source == null)
			{
				return null;
			}

			Delegate[] delegates = source.GetInvocationList();

			// A single-entry list skips the array and Combine.
			if (delegates.Length == 1)
			{
				return Delegate.CreateDelegate(type, delegates[0].Target, delegates[0].Method);
			}

			Delegate[] delegatesDest = new Delegate[delegates.Length];

			for (int nDelegate = 0; nDelegate < delegates.Length; nDelegate++)
			{
				delegatesDest[nDelegate] = Delegate.CreateDelegate(type, delegates[nDelegate].Target, delegates[nDelegate].Method);
			}

			return Delegate.Combine(delegatesDest);
		}
	}
}
