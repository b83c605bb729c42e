/*
 * GetInstanceID matches the UnityEngine.Object method, so Unity objects satisfy it directly.
 */
namespace PRIBEVAN
{
	public interface IUnique
	{
		int GetInstanceID();
	}
}
