/*
 * Interface with a settable Initialised flag and an OnInitialise hook.
 */
namespace PRIBEVAN
{
	public interface IInitialise
	{
		bool Initialised { get; set; }

		void OnInitialise();
	}
}
