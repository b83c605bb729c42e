/*
 * Progress read as a float, and a controller that sets it from a float, a property or another
 * controller.
 */
namespace PRIBEVAN
{
	public interface IProgress
	{
		float GetProgress();
	}

	public interface IProgressController : IProgress
	{
		void SetProgress(float value);
		void SetProgress(GameProperty floatProperty);
		void SetProgress(IProgressController progression);
	}
}
