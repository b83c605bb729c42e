/*
 * Stored, categorised goal that can run, be cancelled or paused, be overridden by another goal,
 * and report its state.
 */
using Model;

using PRIBEVAN.Commands;
using PRIBEVAN.Storage;

namespace PRIBEVAN
{
	[DataModel(DataModelMode.DontSave)]
	public interface IGoal: IStorage, ICategory, ICommand, IRun, ICancelable, IPauseable
	{
		bool IsInCategory(string category);

		void Override(IGoal byGoal);

		GoalState State { get; }
	}
}
