/*
 * Runnable command that also accepts a parent MonoBehaviour through PreRun.
 */
using UnityEngine;

namespace PRIBEVAN.Commands
{
	public interface INestedCommand: ICommand, IRun
	{
		void PreRun(MonoBehaviour parent);
	}
}
