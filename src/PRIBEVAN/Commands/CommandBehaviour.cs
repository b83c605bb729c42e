/*
 * Abstract base that makes a ManagedBehaviour runnable as a command and gives it a name, leaving
 * both to subclasses.
 */
using PRIBEVAN.Storage;
using UnityEngine;

namespace PRIBEVAN.Commands
{
    public abstract class CommandBehaviour : ManagedBehaviour, ICommand, INamed
    {
        public abstract void Run();
        public abstract string Name { get; set; }
    }
}
