/*
 * Event-system handler given the animator and its state info on start.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace PRIBEVAN
{
	public interface IAnimationStarted : IEventSystemHandler
	{
		void AnimationStarted(Animator animator, AnimatorStateInfo animationInfo);
	}
}
