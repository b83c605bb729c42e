/*
 * Command that sets one named bool parameter on an Animator to a value fixed at construction.
 */
using UnityEngine;

namespace PRIBEVAN.Commands
{
    public class SetAnimatorBool : AbstractCommand
    {
        private Animator _targetObject;
        private string _name;
        private bool _value;

        public SetAnimatorBool(Animator target, string name, bool value) : base(null)
        {
            _targetObject = target;
            _name = name;
            _value = value;
        }

        protected override void RunInternal()
        {
            // The animator is used as given, and AnimatorCommand registers this command whether or
            // not its animator is set.
            _targetObject.SetBool(_name, _value);
        }
    }
}
