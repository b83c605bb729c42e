using UnityEngine;

namespace PRIBEVAN.Commands
{
    /// <inheritdoc cref="ITriggerCommand"/>
    public abstract class AbstractTriggerableCommand : INestedCommand, ITriggerCommand
    {
        /// <summary>
        /// The gameobject this command will run on, if a command is specified in the editor on the command handler,
        /// this will be null since its triggered externally this could be null.
        /// </summary>
        protected GameObject gameObject;

        /// <summary>
        /// parent monobehaviour;
        /// </summary>
        protected MonoBehaviour parent;

        /// <summary>
        /// This allows triggerable commands to initialize their state with their data, its similar to <see cref="Run()"/>
        /// but does not call base.RunInternal() ever since its being run all the time by the command handler.
        /// </summary>
        protected abstract void RunInternal();

        /// <inheritdoc cref="AbstractTriggerableCommand"/>
        public AbstractTriggerableCommand(GameObject runOnTarget)
        {
            // A target known at construction marks the command as predefined. The flag is fixed at
            // this point and is not changed when Run(GameObject) later swaps the target.
            gameObject = runOnTarget;
            if (gameObject != null)
            {
                _hasPredefinedTarget = true;
            }
        }

        private bool _hasPredefinedTarget;
        /// <inheritdoc />
        public bool HasPredefinedTarget()
        {
            return _hasPredefinedTarget;
        }

        /// <summary>
        /// Checks to make sure the command can be run, it can't at them moment if its initialized through an event system
        /// and the command is set on an event listener in the Unity Inspector, its always null because its typically prefab
        /// data.
        /// </summary>
        /// <returns></returns>
        protected virtual bool CanRun()
        {
            // Run does nothing while no target has been set, either by PreRun or by
            // Run(GameObject).
            return gameObject != null;
        }
        
        /// <inheritdoc />
        public void PreRun(MonoBehaviour parent)
        {
            this.parent = parent;
            // An existing target is kept. Only a missing one falls back to the handler's own
            // GameObject.
            if (gameObject == null)
            {
                gameObject = parent.gameObject;
            }
        }

        /// <inheritdoc />
        public void Run()
        {
            // Exceptions are caught and logged with the parent as context, so a failing command
            // does not stop the handler that called it.
            try
            {
                if (!CanRun())
                {
                    return;
                }

                RunInternal();
            }
            catch (System.Exception exception)
            {
                Log.Error("Command", "Caught exception in command: "+ exception, parent);
            }
        }

        /// <inheritdoc />
        public void Run(GameObject gameObject)
        {
            // The trigger context replaces any earlier target. This method reads
            // parent.gameObject, so PreRun must already have set parent.
            this.gameObject = gameObject;
            Log.ErrorIf("Triggerable", this.gameObject == null, "Triggered command '"+parent.gameObject.name+"' but the gameobject that triggered the command was NULL!", parent.gameObject);
            Run();
        }
    }
}
