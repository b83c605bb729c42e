/*
 * Five goal states, where Inactive is the zero default value.
 */
namespace PRIBEVAN
{
    public enum GoalState
    {
        Inactive,
        Running,
        Paused,
        Complete,
        Failed,
    }
}
