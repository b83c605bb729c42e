/*
 * Three run interfaces: plain, given a GameObject, and a trigger with a predefined-target check.
 */
namespace PRIBEVAN.Commands
{
	public interface IRun
	{
		void Run();
	}

	public interface IRunWithObject
	{
		void Run(UnityEngine.GameObject gameObject);
	}

	public interface ITriggerCommand : IRunWithObject
	{
		bool HasPredefinedTarget();
	}
}
