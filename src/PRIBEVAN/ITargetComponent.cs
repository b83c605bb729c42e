/*
 * Interface exposing a target Behaviour component.
 */
using UnityEngine;

namespace PRIBEVAN
{
	public interface ITargetComponent
	{
		Behaviour TargetComponent { get; }
	}
}
