namespace PRIBEVAN.Commands
{
    public partial class AnimatorGoal
    {
        /// <summary>
        /// This goal belongs to no category.
        /// </summary>
        public string Category
        {
            get { return null; }
        }

        public void Override(IGoal byGoal)
        {
        }

        public void Cancel()
        {
            State = GoalState.Inactive;
        }
    }
}
