/*
 * Collider shapes used by ITrigger, where Box is the zero default.
 */
namespace PRIBEVAN
{
	public enum TriggerColliderType
	{
		Box,
		Sphere,
	}
}
