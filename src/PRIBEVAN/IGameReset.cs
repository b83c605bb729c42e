/*
 * Hooks that run before and after a game reset.
 */
namespace PRIBEVAN
{
	public interface IGameReset
	{
		void PreGameReset();
		void PostGameReset();
	}
}
