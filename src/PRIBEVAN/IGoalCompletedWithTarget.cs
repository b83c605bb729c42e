/*
 * Event-system handler receiving a completed goal's name and its target.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace PRIBEVAN
{
	public interface IGoalCompletedWithTarget : IEventSystemHandler
	{
		void GoalCompletedWithTarget(string goalName, GameObject target);
	}
}
