/*
 * Provides a linear lookup of a state by its ID over any sequence of states.
 */
using System;
using System.Collections.Generic;

namespace PRIBEVAN
{
    public static class StateExtensions
    {
        // Extensions
        public static TState FindState<TState, TStateID>(this IEnumerable<TState> states, TStateID id)
            where TState : ISimpleState<TStateID>
            where TStateID : struct, IConvertible, IFormattable
        {
            foreach (var state in states)
            {
                if (state.StateID.Equals(id))
                {
                    return state;
                }
            }
            // When nothing matches, including an empty sequence, the result is default, which is
            // null for reference state types.
            return default(TState);
        }
    }
}
