/*
 * Receives animation start and completion callbacks and relays them to serialized Unity events.
 * Each callback first fires the unfiltered "any" event with the animator and state info. Then,
 * only when a state name is set and the current state matches it, it runs a virtual hook for
 * subclasses and fires the named event with that name. The same _stateName filters both the
 * started and completed paths, and TargetComponent exposes the serialized _target behaviour to
 * other code through ITargetComponent.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace PRIBEVAN
{
    /// <summary>
    /// Action class for handling animation events
    /// </summary>
    public class AnimationEventHandler : MonoBehaviour, IAnimationStarted, IAnimationCompleted, ITargetComponent
    {
        /// <summary>
        /// This name is used to filter out the right animation, you only need it for the non-any events
        /// </summary>
        [FormerlySerializedAs("_animationState")]
        [SerializeField]
        private string _stateName;

        /// <summary>
        /// FormerlySerializedAs keeps values saved under the old field name; this event fires on
        /// every started callback, whatever _stateName holds.
        /// </summary>
        [FormerlySerializedAs("_onStarted")]
        [SerializeField]
        public AnimationEvent OnAnyStarted;
        /// <summary>
        /// Fires only when the started state matches _stateName, and receives that name as its
        /// argument.
        /// </summary>
        [SerializeField]
        public NamedAnimationEvent OnStarted;

        [FormerlySerializedAs("_onCompleted")]
        [SerializeField]
        public AnimationEvent OnAnyCompleted;
        [SerializeField]
        public NamedAnimationEvent OnCompleted;

        [SerializeField]
        private Behaviour _target;

        /// <summary>
        /// Determines which animation is tracked
        /// </summary>
        public string AnimationState
        {
            get => _stateName;
            // Null or empty values are rejected with an error log and the previous name is kept,
            // so this property can never clear an existing filter.
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    Log.Error("Anim", "Animation state as null. Can't listen to animation events without the name", gameObject);
                    return;
                }

                _stateName = value;
            }
        }

        public void AnimationStarted(Animator animator, AnimatorStateInfo animationInfo)
        {
            // Invoked before the name check, so it still fires when _stateName is empty or another
            // state started.
            OnAnyStarted.Invoke(animator, animationInfo);

            if (string.IsNullOrEmpty(_stateName) || !animationInfo.IsName(_stateName))
            {
                return;
            }

            // The hook runs before OnStarted, so anything a subclass changes here is already
            // visible to the event's listeners.
            OnAnimationStarted();

            OnStarted.Invoke(_stateName);
        }

        /// <summary>
        /// Empty by default; override to react only to the tracked state starting.
        /// </summary>
        protected virtual void OnAnimationStarted()
        {
        }

        public void AnimationCompleted(Animator animator, AnimatorStateInfo animationInfo)
        {
            // Same order as the started path: unfiltered event first, then the name filter.
            OnAnyCompleted.Invoke(animator, animationInfo);

            if (string.IsNullOrEmpty(_stateName) || !animationInfo.IsName(_stateName))
            {
                return;
            }

            OnAnimationCompleted();

            OnCompleted.Invoke(_stateName);
        }

        protected virtual void OnAnimationCompleted()
        {
        }

        /// <summary>
        /// Returns whatever _target was assigned in the inspector, which may be null.
        /// </summary>
        public Behaviour TargetComponent => _target;

        /// <summary>
        /// A concrete serializable subclass of the generic UnityEvent, so the inspector can show
        /// and save its listeners.
        /// </summary>
        [Serializable]
        public class AnimationEvent : UnityEvent<Animator, AnimatorStateInfo>
        {
        }

        /// <summary>
        /// A Unity Event that takes the animation state name
        /// </summary>
        [Serializable]
        public class NamedAnimationEvent : UnityEvent<string>
        {
        }
    }
}
