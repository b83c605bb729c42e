/*
 * Enable and disable controller that can also cancel its UI behaviour.
 */
namespace PRIBEVAN
{
	public interface IUIBehaviour : IController, IEnable, IDisable
	{
		void CancelUIBehaviour();
	}
}
