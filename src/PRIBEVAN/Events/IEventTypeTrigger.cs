namespace PRIBEVAN.Events
{
	/// <summary>
	/// Marks a trigger for the timing behaviour of a type of event.
	/// </summary>
	public interface IEventTypeTrigger
	{
	}
}
