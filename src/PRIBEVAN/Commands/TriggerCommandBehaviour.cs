using UnityEngine;

namespace PRIBEVAN.Commands
{
    /// <summary>
    /// A command behaviour that can also be run against a target GameObject.
    /// </summary>
    public abstract class TriggerCommandBehaviour : CommandBehaviour, ITriggerCommand
    {
        public abstract void Run(GameObject gameObject);

        public abstract bool HasPredefinedTarget();
    }
}
