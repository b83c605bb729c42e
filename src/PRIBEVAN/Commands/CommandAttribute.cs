/*
 * Attribute for command-selector fields; handlers treat DefaultCommandName as meaning no command.
 */
using System;

namespace PRIBEVAN.Commands
{
    [AttributeUsageAttribute(AttributeTargets.Field, AllowMultiple = false)]
    public class CommandAttribute : BaseAttribute
    {
        public const string DefaultCommandName = "None";
    }
}
