/*
 * Enum of animation event kinds, where Completed is the zero default, not Started.
 */
using UnityEngine;

namespace PRIBEVAN.Anims
{
	public enum AnimEventType
	{
		Completed,
		Started,
	}
}
