/*
 * A goal handler that also acts as an IGoal and drops each command from its list once that command
 * completes. It registers itself with Game as a GoalStack. Its goal and process members are stubs:
 * IsInCategory always returns false, Override and the process hooks do nothing, and Cancel throws.
 */
using PRIBEVAN.Storage;
using PRIBEVAN.Commands;
using System;

namespace PRIBEVAN
{
    public class GoalStack : AbstractGoalHandler, IGoal
    {
        public GoalState State { get; protected set; }

        public string Category { get; protected set; }

        protected override void OnRegister()
        {
            base.OnRegister();

            Game.Register<GoalStack>(this, false);
        }

        /// <summary>
        /// Finds the completed command's position in Command and removes that entry; the copy made
        /// in AbstractHandler.Run keeps a run in progress unaffected.
        /// </summary>
        protected override void OnCompleted(ICommand command)
        {
            var index = Command.FindIndex(command);

            Command.RemoveAt(index);
        }

        protected override void OnAdded(ICommand command)
        {
        }

        public bool IsInCategory(string category)
        {
            return false;
        }

        public void Override(IGoal byGoal)
        {
        }

        #region Implementation of IProcess

        public void PreProcess()
        {
            // NOTE: do nothing at the moment
        }

        public void Process()
        {
            // NOTE: do nothing at the moment
        }

        public void PostProcess()
        {
            // NOTE: do nothing at the moment
        }

        #endregion

        #region Implementation of ICancelable

        public void Cancel()
        {
            throw new System.NotImplementedException();
        }

        #endregion
    }
}
