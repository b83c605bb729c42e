/*
 * Enum of four UI behaviour styles, where Immediate is the zero default.
 */
namespace PRIBEVAN
{
	public enum UIBehaviourType
	{
		Immediate,
		FadeOverTime,
		Hide,
		FadeInstantBlock,
	}
}
