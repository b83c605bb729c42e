/*
 * Commands that switch a single Behaviour component's enabled flag on, off, or to its opposite
 * when run.
 */
using UnityEngine;

namespace PRIBEVAN.Commands
{
    public class EnableBehaviourCommand : AbstractCommand
    {
        private Behaviour _behaviour;

        /// <summary>
        /// No target goes to the base; the behaviour is held directly and used as given, so it must
        /// be set before running.
        /// </summary>
        public EnableBehaviourCommand(Behaviour target) : base(null)
        {
            _behaviour = target;
        }

        protected override void RunInternal()
        {
            _behaviour.enabled = true;
        }
    }

    public class DisableBehaviourCommand : AbstractCommand
    {
        private Behaviour _behaviour;

        public DisableBehaviourCommand(Behaviour target) : base(null)
        {
            _behaviour = target;
        }

        protected override void RunInternal()
        {
            _behaviour.enabled = false;
        }
    }

    public class ToggleBehaviourCommand : AbstractCommand
    {
        private Behaviour _behaviour;

        public ToggleBehaviourCommand(Behaviour target) : base(null)
        {
            _behaviour = target;
        }

        protected override void RunInternal()
        {
            // Reads the current flag at run time, so two runs return the component to its starting
            // state.
            _behaviour.enabled = !_behaviour.enabled;
        }
    }
}
