/*
 * UI behaviour that also exposes an inner UI behaviour.
 */
namespace PRIBEVAN
{
	public interface IPanel : IUIBehaviour
	{
		IUIBehaviour UIBehaviour { get; }
	}
}
