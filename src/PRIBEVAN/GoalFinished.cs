/*
 * A message payload recording a goal, its owner, its name and whether it was complete, hashed by
 * the goal alone.
 */
using Newtonsoft.Json;

namespace PRIBEVAN
{
	public struct GoalFinished : IMessagePacketData
	{
		public IGoal Goal { get; private set; }
		public ManagedBehaviour Owner { get; private set; }

		public string GoalName { get; private set; }
		public bool IsCompleted { get; private set; }

		public GoalFinished( IGoal goal, ManagedBehaviour owner )
		{
			Goal = goal;
			Owner = owner;
			// Read once here, so later changes to the goal are not reflected.
			GoalName = goal.Name;
			IsCompleted = goal.State == GoalState.Complete;
		}

		public override int GetHashCode()
		{
			return Goal.GetHashCode();
		}
	}
}
