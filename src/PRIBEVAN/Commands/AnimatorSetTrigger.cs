/*
 * Fires an Animator trigger by name. SetAnimatorTrigger is bound at construction to the animator's
 * GameObject and looks the Animator up again on that object each run.
 * TriggerableSetAnimatorTrigger is built without a target and picks its animator only at run time,
 * from the player object or from the GameObject it runs on. Both log an error instead of firing
 * when no Animator is found.
 */
using UnityEngine;

namespace PRIBEVAN.Commands
{
    public class SetAnimatorTrigger : AbstractTriggerableCommand
    {
        private string _name;
        private bool _usePlayer;

        /// <summary>
        /// Reads target.gameObject, so the animator passed in must not be null; AnimatorCommand
        /// registers a NullObjectCommand instead when it has none.
        /// </summary>
        public SetAnimatorTrigger(Animator target, string name, bool usePlayer) : base(target.gameObject)
        {
            _name = name;
            _usePlayer = usePlayer;
        }

        protected override void RunInternal()
        {
            Animator animator = gameObject.GetComponent<Animator>();

            if (animator != null)
            {
                animator.SetTrigger(_name);
            }
            else
            {
                Log.Error("Command", "Command '" + parent.name + "' (" + GetType() + ") could not find the Animator on gameobject: " + gameObject.name, gameObject);
            }
        }
    }
    public class TriggerableSetAnimatorTrigger : AbstractTriggerableCommand
    {
        private string _name;
        private bool _usePlayer;

        public TriggerableSetAnimatorTrigger(string name) : base(null)
        {
            _name = name;
        }

        public TriggerableSetAnimatorTrigger(string name, bool usePlayer) : base (null)
        {
            _name = name;
            _usePlayer = usePlayer;
        }

        protected override void RunInternal()
        {
            Animator animator = null;
            if (_usePlayer)
            {
                animator = Game.PlayerObject.GetComponent<Animator>();
            }
            else
            {
                animator = gameObject.GetComponent<Animator>();
            }

            if (animator != null)
            {                
                animator.SetTrigger(_name);
            }
            else
            {
                Log.Error("Command", "Command '" + parent.name + "' (" + GetType() + ") could not find the Animator on gameobject: " + gameObject.name, gameObject);
            }
        }
    }
}
