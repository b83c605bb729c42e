/*
 * Goal sorting is None or HighestPriority, where None is the zero default.
 */
namespace PRIBEVAN
{
    public enum GoalSorting
    {
        None,
        HighestPriority,
    }
}
