/*
 * Enum of three scene load modes, where Additive is the zero default.
 */
namespace PRIBEVAN.Commands
{
	public enum SceneCommandLoadMode
	{
		Additive,
		Replace,
		Subtract,
	}
}
