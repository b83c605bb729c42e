namespace PRIBEVAN
{
	/// <summary>
	/// Marks a condition.
	/// </summary>
	public interface ICondition
	{
	}
}
