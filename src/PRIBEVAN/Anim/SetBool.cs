/*
 * Animator state behaviour that sets the bool parameter named _name to _value on the animator
 * running the state, either on entering or on exiting it as _mode selects; any other _mode leaves
 * the animator untouched.
 */
using UnityEngine;

namespace PRIBEVAN.Anim
{
    public class SetBool : StateMachineBehaviour
    {
        [SerializeField] private string _name;
        [SerializeField] private bool _value;
        [SerializeField] private SetDuring _mode;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (_mode == SetDuring.OnEnter) Set(animator, _name, _value);
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (_mode == SetDuring.OnExit) Set(animator, _name, _value);
        }

        private void Set(Animator animator, string name, bool value)
        {
            animator.SetBool(name, value);
        }
    }
}
