/*
 * Handler interface exposing a run command name and an array of commands.
 */
using PRIBEVAN.Events;

namespace PRIBEVAN.Commands
{
	public interface ICommandHandler : IHandler
	{
		string RunCommand { get; }

		string[] Commands { get; }
	}
}
