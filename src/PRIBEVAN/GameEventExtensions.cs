/*
 * Filters collections of game events by category or by exact type, in two styles. Plain static
 * methods leave the input alone and return a filtered sequence; List extension methods remove
 * entries in place and return the same list for chaining. Take methods keep the matching events,
 * and Prune methods drop them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIBEVAN
{
    public static class GameEventExtensions
    {
        /// <summary>
        /// Deferred: the filter runs only when the result is enumerated, so it reflects the source
        /// at that moment.
        /// </summary>
        public static IEnumerable<TGameEvent> TakeEventsOfCategory<TGameEvent>(IEnumerable<TGameEvent> gameEvents, string category) where TGameEvent : IGameEvent
        {
            return gameEvents.Where(gameEvent => gameEvent.IsInCategory(category));
        }

        /// <summary>
        /// Walks from the end so that RemoveAt never shifts an index not yet visited. For [A in x,
        /// B in y, C in x] and category x, index 2 stays, index 1 is removed and index 0 stays,
        /// leaving [A, C].
        /// </summary>
        public static List<TGameEvent> TakeEventsOfCategory<TGameEvent>(this List<TGameEvent> gameEvents, string category) where TGameEvent : IGameEvent
        {
            // iterate backwards
            for (int i = gameEvents.Count - 1; i >= 0; i--)
            {
                // is the event not in the category, then Remove
                if (!gameEvents[i].IsInCategory(category))
                {
                    gameEvents.RemoveAt(i);
                }
            }

            return gameEvents;
        }

        /// <summary>
        /// Unlike the category overload, this copies the matches into a new list immediately, so
        /// later changes to the source don't affect the result.
        /// </summary>
        public static IEnumerable<TGameEvent> TakeEventsOfSpecificType<TGameEvent>(IEnumerable<TGameEvent> gameEvents, Type type) where TGameEvent : IGameEvent
        {
            var list = new List<TGameEvent>();

            foreach (var gameEvent in gameEvents)
            {
                if (gameEvent.IsSpecificType(type))
                {
                    list.Add(gameEvent);
                }
            }

            return list;
        }

        public static List<TGameEvent> TakeEventsOfSpecificType<TGameEvent>(this List<TGameEvent> gameEvents, Type type) where TGameEvent : IGameEvent
        {
            // iterate backwards
            for (int i = gameEvents.Count - 1; i >= 0; i--)
            {
                // is the event not of the type, then Remove
                if (!gameEvents[i].IsSpecificType(type))
                {
                    gameEvents.RemoveAt(i);
                }
            }

            return gameEvents;
        }

        /// <summary>
        /// Inverse of TakeEventsOfCategory: removes matching events from the list itself, using the
        /// same backward walk.
        /// </summary>
        public static List<TGameEvent> PruneEventsOfCategory<TGameEvent>(this List<TGameEvent> gameEvents, string category) where TGameEvent : IGameEvent
        {
            // iterate backwards
            for (int i = gameEvents.Count - 1; i >= 0; i--)
            {
                // is the event in the category, then Remove
                if (gameEvents[i].IsInCategory(category))
                {
                    gameEvents.RemoveAt(i);
                }
            }

            return gameEvents;
        }

        public static List<TGameEvent> PruneEventsOfSpecificType<TGameEvent>(this List<TGameEvent> gameEvents, Type type) where TGameEvent : IGameEvent
        {
            // iterate backwards
            for (int i = gameEvents.Count - 1; i >= 0; i--)
            {
                // is the event of the type, then Remove
                if (gameEvents[i].IsSpecificType(type))
                {
                    gameEvents.RemoveAt(i);
                }
            }

            return gameEvents;
        }
    }
}
