/*
 * Interface pairing an Initialise step with a Reset step.
 */
namespace PRIBEVAN
{
	public interface IEditor
	{
		void Initialise();
		void Reset();
	}
}
