/*
 * Extension methods over the legacy Animation component that walk its AnimationState enumeration
 * in order, so a state's index is its position in that walk.
 */
using UnityEngine;

public static partial class AnimationExtensions
{
	public static bool IsNameHash(this Animation animation, string name, int hash)
	{
		return Animator.StringToHash(name) == hash;
	}

	public static AnimationState GetClipAt(this Animation animation, int index)
	{
		if (!animation)
		{
			return null;
		}

		// Counts states as they are enumerated; index 2 returns the third state, and a negative or
		// too-large index returns null.
		int count = 0;
		foreach (AnimationState state in animation)
		{
			if (count++ == index)
			{
				return state;
			}
		}

		return null;
	}
	public static AnimationClip GetClipClipAt(this Animation animation, int index)
	{
		return animation.GetClipAt(index).clip;
	}


	public static int GetClipList(this Animation animation, out string[] clipList)
	{
		// Write clips out
		int count = 0;
		clipList = new string[animation.GetClipCount()];
		foreach (AnimationState state in animation)
		{
			// AnimationClip size directly relative to animation count.
			clipList[count] = state.name;
			count++;
		}

		return count;
	}
}
