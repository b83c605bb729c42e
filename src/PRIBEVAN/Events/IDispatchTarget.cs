/*
 * Interface returning the GameObject that dispatched events should go to.
 */
using UnityEngine;

namespace PRIBEVAN.Events
{
	public interface IDispatchTarget
	{
		GameObject GetDispatchTarget();
	}
}
