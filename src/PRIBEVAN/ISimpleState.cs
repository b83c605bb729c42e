/*
 * State interfaces keyed by a struct ID: one gets Enter and Exit with the neighbouring state, the
 * other Entered, UpdateState and Exited hooks.
 */
namespace PRIBEVAN
{
	public interface ISimpleStateTransition<TState> : System.IEquatable<TState> 
		where TState : struct, System.IConvertible, System.IFormattable
	{
		void Enter(ISimpleState<TState> last);
		void Exit(ISimpleState<TState> next);
	}

	public interface ISimpleState<TState> : System.IEquatable<TState> 
		where TState : struct, System.IConvertible, System.IFormattable
	{
		TState StateID { get; }

		void Entered();
		void UpdateState();
		void Exited();
	}
}
