/*
 * Command that sets one named float parameter on an Animator to a value fixed at construction.
 */
using UnityEngine;

namespace PRIBEVAN.Commands
{
    public class SetAnimatorFloat : AbstractCommand
    {
        private Animator _animator;
        private string _name;
        private float _value;

        public SetAnimatorFloat(Animator animator, string name, float value) : base(null)
        {
            _animator = animator;
            _name = name;
            _value = value;
        }

        protected override void RunInternal()
        {
            // The animator is used as given, and AnimatorCommand registers this command whether or
            // not its animator is set.
            _animator.SetFloat(_name, _value);
        }
    }
}
