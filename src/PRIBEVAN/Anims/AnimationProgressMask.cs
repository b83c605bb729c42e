/*
 * Flag enum of animation progress bits, where Started is zero and so is no bit.
 */
using System;
using UnityEngine;

namespace PRIBEVAN.Anims
{
	[Flags]
	public enum AnimationProgressMask
	{
		Started = 0,
		Running = 1 << 0,
		Completed = 1 << 1,
		Looping = 1 << 2,
		Looped = 1 << 3,
	}
}
