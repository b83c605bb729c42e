/*
 * Initialisable interface whose Initialise takes any number of object arguments.
 */
namespace PRIBEVAN
{
	public interface IInitialiseWithArgs : IInitialise
	{
		void Initialise(params object[] args);
	}
}
