/*
 * Contracts for event triggers and for sending messages to Unity GameObjects. Dispatch groups form
 * a tree: each group has an ID, a parent, its own GameObjects and child groups. A dispatcher can
 * target a whole group, any list of GameObjects or a single one.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace PRIBEVAN.Events
{
    public interface IEventTrigger
    {
        // Can't serialise this because IEnumerable
        [JsonIgnore]
        IEnumerable<EventCondition> Conditions { get; }
        EventTriggerType TriggerType { get; }
        float Chance { get; }
    }

    public interface IMessageDispatchGroup
    {
        string GroupID { get; }
        IMessageDispatchGroup Parent { get; }
        IEnumerable<GameObject> GameObjects { get; }
        IEnumerable<IMessageDispatchGroup> ChildGroups { get; }
        IMessageDispatchGroup AddToDispatchGroup(params GameObject [] gameObjects);
        IMessageDispatchGroup AddDispatchGroup(string name, params GameObject [] gameObjects);
    }

    public interface IMessageDispatcher
    {
        /// <summary>
        /// The params array lets callers pass any number of message arguments, or none.
        /// </summary>
        void Dispatch(IMessageDispatchGroup group, params object [] args);
        void Dispatch(IEnumerable<GameObject> gameObjects, params object [] args);
        void Dispatch(GameObject gameObject, params object [] args);

    }
}
