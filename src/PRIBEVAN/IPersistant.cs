/*
 * Interface exposing a persistent instance ID string.
 */
namespace PRIBEVAN
{
	public interface IPersistant
	{
		string PersistantInstanceID { get; }
	}
}
