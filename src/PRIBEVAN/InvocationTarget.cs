/*
 * Enum of five invocation targets, where None is the zero default.
 */
namespace PRIBEVAN
{
	public enum InvocationTarget
	{
		None,
		Invoker,
		Player,
		Camera,
		Target,
	}
}
