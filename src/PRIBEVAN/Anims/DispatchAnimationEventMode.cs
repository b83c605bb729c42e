/*
 * Enum of five event dispatch scopes, where GameObject is the zero default.
 */
using PRIBEVAN.Commands;
using PRIBEVAN.Storage;
using UnityEngine;

namespace PRIBEVAN.Anims
{
	public enum DispatchAnimationEventMode
	{
		GameObject,
		IncludeChildren,
		Parent,
		ParentAndChildren,
		Broadcast,
	}
}
