/*
 * Event-system handler for animation start and finish, each given a name and an animator.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace PRIBEVAN
{
	public interface IAnimationState : IEventSystemHandler
	{
		void OnAnimationStart(string name, Animator animator);
		void OnAnimationFinish(string name, Animator animator);
	}
}
