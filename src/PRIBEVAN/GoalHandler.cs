/*
 * A concrete, unchanged form of AbstractGoalHandler that adds no members of its own.
 */
namespace PRIBEVAN
{
    public class GoalHandler : AbstractGoalHandler { }
}
