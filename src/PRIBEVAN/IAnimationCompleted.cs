/*
 * Event-system handler given the animator and its state info on completion.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace PRIBEVAN
{
	public interface IAnimationCompleted : IEventSystemHandler
	{
		void AnimationCompleted(Animator animator, AnimatorStateInfo animationInfo);
	}
}
