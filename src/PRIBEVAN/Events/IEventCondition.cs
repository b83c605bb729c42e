namespace PRIBEVAN.Events
{
	/// <summary>
	/// Marks the condition of an event trigger.
	/// </summary>
	public interface IEventCondition
	{
	}
}
