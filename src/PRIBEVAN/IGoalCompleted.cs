/*
 * Event-system handler receiving the name of a completed goal.
 */
using UnityEngine.EventSystems;

namespace PRIBEVAN
{
	public interface IGoalCompleted : IEventSystemHandler
	{
		void GoalCompleted(string goalName);
	}
}
