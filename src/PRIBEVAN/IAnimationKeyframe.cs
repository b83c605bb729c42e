/*
 * Event-system handler receiving a keyframe event as a string.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace PRIBEVAN
{
	public interface IAnimationKeyframe : IEventSystemHandler
	{
		void AnimationKeyframe(string keyframeEvent);
	}
}
