/*
 * Runs the AbstractHandler action when an animator reaches a configured state. A started callback
 * runs only when the event type is Started and the state matches _animation by name. Completion is
 * looser: with _animation empty it runs on every completion regardless of event type. Otherwise
 * the event type must be Completed, the name must match and, if _fullPathHash is nonzero, the
 * state's full path hash must equal it too. In each matching case the virtual hook runs before
 * Run.
 */
using PRIBEVAN.Anims;
using UnityEngine;

namespace PRIBEVAN
{
    /// <summary>
    /// Action class for handling animation events
    /// </summary>
    public class AnimationHandler : AbstractHandler, IAnimationStarted, IAnimationCompleted
    {
        /// <summary>
        /// This name is used to filter out the right animation, you only need it for the non-any events
        /// </summary>
        [Tooltip("This is the animation state which includes layers e.g. 'Interaction.Grab'")]
        [SerializeField]
        private string _animation;

        /// <summary>
        /// Zero turns the hash check off; any other value must equal AnimatorStateInfo.fullPathHash
        /// at completion. Started callbacks never look at it.
        /// </summary>
        [SerializeField]
        private int _fullPathHash;

        /// <summary>
        /// Chooses whether started or completed callbacks trigger Run, except for the empty-name
        /// completion case.
        /// </summary>
        [SerializeField]
        private AnimEventType _eventType;

        /// <summary>
        /// Determines which animation is tracked
        /// </summary>
        public string Animation
        {
            get => _animation;
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    Log.Error("Anim", "Animation state as null. Can't listen to animation events without the name", gameObject);
                    return;
                }

                _animation = value;
            }
        }

        public void AnimationStarted(Animator animator, AnimatorStateInfo animationInfo)
        {
            // With _animation empty a started callback never runs anything, unlike the completion
            // path.
            if (_eventType != AnimEventType.Started || string.IsNullOrEmpty(_animation) || !animationInfo.IsName(_animation))
            {
                return;
            }

            OnAnimationStarted();

            Run();
        }

        protected virtual void OnAnimationStarted()
        {
        }

        public void AnimationCompleted(Animator animator, AnimatorStateInfo animationInfo)
        {
            // Example: _animation empty and _eventType Started, so AnimationCompleted still calls
            // Run on every state's completion.
            bool runOnAll = string.IsNullOrEmpty(_animation);
            if (!runOnAll)
            {
                if (_eventType != AnimEventType.Completed || string.IsNullOrEmpty(_animation) || !animationInfo.IsName(_animation))
                {
                    return;
                }

                bool hasHash = _fullPathHash != 0;
                if (hasHash)
                {
                    // A matching name alone is not enough once a hash is set: a nonzero hash that
                    // differs from the state's returns here without running.
                    if (_eventType != AnimEventType.Completed || string.IsNullOrEmpty(_animation) || animationInfo.fullPathHash != _fullPathHash)
                    {
                        return;
                    }
                }
            }

            OnAnimationCompleted();

            Run();
        }

        protected virtual void OnAnimationCompleted()
        {
        }
    }
}
