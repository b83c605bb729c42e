/*
 * Named trigger with a box or sphere collider type and a size.
 */
using PRIBEVAN.Storage;

namespace PRIBEVAN
{
	public interface ITrigger : INamed
	{
		TriggerColliderType ColliderType { get; }
		float Size { get; }
	}
}
