/*
 * Command that sets one named integer parameter on an Animator to a value fixed at construction.
 */
using UnityEngine;

namespace PRIBEVAN.Commands
{
    public class SetAnimatorInt : AbstractCommand
    {
        private Animator _targetObject;
        private string _name;
        private int _value;

        public SetAnimatorInt(Animator target, string name, int value) : base(null)
        {
            _targetObject = target;
            _name = name;
            _value = value;
        }

        protected override void RunInternal()
        {
            // The animator is used as given, and AnimatorCommand registers this command whether or
            // not its animator is set.
            _targetObject.SetInteger(_name, _value);
        }
    }
}
