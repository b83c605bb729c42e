/*
 * Handler that is also a target component and dispatch target, adding child dispatch mode and
 * targetting.
 */
using UnityEngine;
using PRIBEVAN.Events;

namespace PRIBEVAN.Commands
{
	public interface IGoalCommandHandler : IHandler, ITargetComponent, IDispatchTarget
	{
		DispatchMode ChildDispatchMode { get; }

		DispatchTargetting ChildDispatchTargetting { get; }
	}
}
