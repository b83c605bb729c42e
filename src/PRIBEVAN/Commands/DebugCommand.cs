/*
 * A handler that registers three logging commands, "Info", "Warning" and "Error", each built with
 * the handler's GameObject and its serialized message.
 */
using UnityEngine;

namespace PRIBEVAN.Commands
{
    public class DebugCommand : AbstractCommandHandler
    {
        [SerializeField]
        private string _message;

        protected override System.Collections.Generic.Dictionary<string, ICommand> CreateCommandList()
        {
            var commandList = base.CreateCommandList();

            // The message is copied into each command when the list is built, so later edits to
            // the field reach them only if the list is built again.
            commandList.Add("Info", new LogInfo(gameObject, _message));
            commandList.Add("Warning", new LogWarning(gameObject, _message));
            commandList.Add("Error", new LogError(gameObject, _message));

            return commandList;
        }
    }

    public class LogInfo : AbstractCommand
    {
        [SerializeField]
        private string _message;

        public LogInfo(GameObject gameObject, string message) : base(gameObject)
        {
            _message = message;
        }

        protected override void RunInternal()
        {
        }
    }

    public class LogWarning : AbstractCommand
    {
        [SerializeField]
        private string _message;

        public LogWarning(GameObject gameObject, string message) : base(gameObject)
        {
            _message = message;
        }

        protected override void RunInternal()
        {
            // Passes the GameObject as a second argument after the message, unlike the
            // category-first Log calls elsewhere in these commands.
            Log.Warn(_message, gameObject);
        }
    }

    public class LogError : AbstractCommand
    {
        [SerializeField]
        private string _message;

        public LogError(GameObject gameObject, string message) : base(gameObject)
        {
            _message = message;
        }

        protected override void RunInternal()
        {
            Log.Error(_message, gameObject);
        }
    }
}
