/*
 * Base class for states, with empty virtual transition and update hooks. Subclasses must supply
 * StateID, and equality with a state value compares that ID.
 */
using System;

namespace PRIBEVAN
{
public abstract class SimpleState<TState> : ISimpleState<TState>, IEquatable<TState> where TState : struct, IConvertible, IFormattable
{
        public abstract TState StateID { get; }
        
        public virtual void     Enter(ISimpleState<TState> last)
        { }
        
        public virtual void     Exit(ISimpleState<TState> next)
        { }

        public virtual void     Entered()
        { }

        public virtual void     UpdateState()
        { }


        public virtual void     Exited()
        { }

        public virtual bool     Equals(TState other) {
            return StateID.Equals(other);
        }
}
}
