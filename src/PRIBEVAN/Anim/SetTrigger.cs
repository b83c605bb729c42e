/*
 * Animator state behaviour that fires the trigger parameter named _name on the animator running
 * the state, either on entering or on exiting it as _mode selects; any other _mode leaves the
 * animator untouched.
 */
using UnityEngine;

namespace PRIBEVAN.Anim
{
    public class SetTrigger : StateMachineBehaviour
    {
        [SerializeField] private string _name;
        [SerializeField] private SetDuring _mode;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (_mode == PRIBEVAN.Anim.SetDuring.OnEnter) Set(animator, _name);
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (_mode == PRIBEVAN.Anim.SetDuring.OnExit) Set(animator, _name);
        }

        private void Set(Animator animator, string name)
        {
            animator.SetTrigger(name);
        }
    }
}
