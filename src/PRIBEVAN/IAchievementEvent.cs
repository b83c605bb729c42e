/*
 * Observable game event carrying the unlocked achievement and its ID.
 */
using PRIBEVAN.Storage;

namespace PRIBEVAN
{
	public interface IAchievementEvent : IObserveableGameEvent<IAchievementEvent>
	{
		string UnlockedAchievementID { get; }

		IAchievement UnlockedAchievement { get; }
	}
}
