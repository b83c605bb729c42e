using System;
using UnityEngine;

namespace PRIBEVAN.Commands
{
    /// <inheritdoc cref="INestedCommand"/>
    public abstract class AbstractCommand : INestedCommand
    {
        /// <summary>
        /// The gameobject this command will run on, if a command is specified in the editor on the command handler,
        /// this will be in the command init context with the initially triggered gameobject.
        /// </summary>
        protected GameObject gameObject;

        /// <summary>
        /// parent monobehaviour;
        /// </summary>
        protected MonoBehaviour parent;
        
        /// <summary>
        /// This allows commands to initialize their state with their data, its similar to <see cref="Run"/>
        /// but does not call base.Run() ever since its being run all the time by the command handler.
        /// </summary>
        protected abstract void RunInternal();

        /// <summary>
        /// Can give the command a gameobject context, but it works fine even with null if you don't pass one.
        /// </summary>
        /// <param name="runOnTarget">the gameobject to run on, it can be null.</param>
        protected AbstractCommand(GameObject runOnTarget)
        {
            // A null target is allowed here, and PreRun later replaces it with the parent's
            // GameObject.
            gameObject = runOnTarget;
        }
        /// <inheritdoc />
        public void PreRun(MonoBehaviour parent)
        {
            this.parent = parent;
            if (gameObject == null)
            {
                gameObject = parent.gameObject;
            }
        }
        
        /// <summary>
        /// Checks to make sure the command can be run, it can't at them moment if its initialized through an event system
        /// and the command is set on an event listener in the Unity Inspector, its always null because its typically prefab
        /// data.
        /// </summary>
        /// <returns></returns>
        protected virtual bool CanRun()
        {
            // Plain commands always run by default. Subclasses override this to add their own
            // preconditions.
            return true;
        }
        
        /// <inheritdoc/>
        public void Run()
        {
            // Any exception thrown by RunInternal is logged against the parent and then swallowed.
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
    }
}
