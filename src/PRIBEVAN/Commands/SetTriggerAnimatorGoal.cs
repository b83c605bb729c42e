/*
 * A goal command that fires an Animator trigger and completes once that same animator reports
 * finishing the named state. AnimatorGoal builds it and forwards its AnimationCompleted callbacks
 * here.
 */
using UnityEngine;
using PRIBEVAN.Commands;
using UnityEngine.EventSystems;

namespace PRIBEVAN.Commands
{
    public class SetTriggerAnimatorGoal : AbstractTriggerableGoalCommand, IAnimationCompleted
    {
        private string _triggerName;
        private string _animatorStateName;

        /// <summary>
        /// Reads target.gameObject, so AnimatorGoal only builds this command when it has an
        /// animator.
        /// </summary>
        public SetTriggerAnimatorGoal(Animator target, string triggerName, string animatorStateName) : base(target.gameObject)
        {
            _triggerName = triggerName;
            _animatorStateName = animatorStateName;
        }

        protected override bool CanRun()
        {
            // Both names are required; without the state name no AnimationCompleted call could
            // ever match.
            if (string.IsNullOrEmpty(_triggerName) || string.IsNullOrEmpty(_animatorStateName))
            {
                Log.Error("Goal", "Animator couldn't run animation goal since it requires a trigger name and the animator's state", gameObject);
                return false;
            }
            return base.CanRun();
        }
        protected override void RunInternal()
        {
            Animator animator = gameObject.GetComponent<Animator>();

            if (animator != null)
            {
                animator.SetTrigger(_triggerName);
            }
            else
            {
                Log.Error("Command", "Command '" + parent.name + "' (" + GetType() + ") could not find the Animator on gameobject: " + gameObject.name, gameObject);
            }
        }

        public void AnimationCompleted(Animator animator, AnimatorStateInfo animationInfo)
        {
            // Goal would be completed if animator's gameobject is equal
            // to the goal's gameobject, the animation state name is not null and
            // the goal's animation state name is equal to the info's name 

            if (animator.gameObject != gameObject || string.IsNullOrEmpty(_animatorStateName) || !animationInfo.IsName(_animatorStateName))
            {
                return;
            }

            // Reached only for this goal's own GameObject and state; IsName matches either the
            // plain state name or its layer path such as "Interaction.Grab".
            Complete();
        }
    }
}
