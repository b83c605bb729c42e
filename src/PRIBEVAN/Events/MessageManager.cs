/*
 * Acts as the root message dispatch group, named "root", and as the registry for all groups and
 * message dispatchers. OnInitialise must run before use: it builds the collections and registers
 * the root under its own name. The static DispatchStatic and BroadcastStatic look up a group by
 * name and get the dispatcher for the message type, which is cached here after
 * StaticMessageDispatchFactory first creates it. They then hand the group to that dispatcher, and
 * the group's own GameObjects receive the message. New group names are always registered through
 * the root, so all names live in one shared map.
 */
using Angora.Extension;
using PRIBEVAN.Loggers;
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;

namespace PRIBEVAN.Events
{
    public class MessageManager : UnmanagedSingleton<MessageManager>, IMessageDispatchGroup, ISingleton
    {
        public const string RootGroupName = "root";

        /// <inheritdoc />
        public override void OnInitialise()
        {
            _dispatchers = new Dictionary<Type, IMessageDispatcher>();
            _allGroups = new Dictionary<string, IMessageDispatchGroup>();
            _gameObjects = new List<GameObject>();
            _childGroups = new List<IMessageDispatchGroup>();
            GroupID = RootGroupName;
            // Registering the root under its own name lets DispatchStatic("root") and
            // BroadcastStatic find it.
            _allGroups.Add(GroupID, this);
        }

        /// <inheritdoc />
        public void OnShutdown()
        {
            throw new NotImplementedException();
        }

        public IMessageDispatchGroup GetGroup(string name)
        {
            // Returns null for an unknown name without logging, unlike the indexer.
            return _allGroups.TryGetValue(name, out IMessageDispatchGroup group) ? group : null;
        }

        [NotNull]
        public List<string> MessageNames
        {
            get
            {
                // The list is built on first read and then kept, so dispatchers added afterwards
                // are not listed.
                if (_messageNames.IsNotNull())
                {
                    return _messageNames;
                }

                _messageNames = new List<string>();
                
                List<Type> list = _dispatchers.Keys.ToList();

                for (int i = 0; i < list.Count; ++i)
                {
                    // Type.ToString gives the namespace-qualified type name.
                    _messageNames.Add(list[i].ToString());
                }

                return _messageNames;
            }
        }

        [NotNull]
        public List<Type> MessageTypes
        {
            get
            {
                if (_messageTypes.IsNotNull())
                {
                    return _messageTypes;
                }

                // Cached the same way as MessageNames; dispatchers added later are not reflected.
                _messageTypes = _dispatchers.Keys.ToList();

                return _messageTypes;
            }
        }

        public IMessageDispatcher GetDispatcher<TMessage>()
            where TMessage : class, IMessageDispatcher, new()
        {
            Type messageType = typeof(TMessage);

            // Dispatchers are added on first request. The factory keeps one instance per type, so
            // the object stored here is that same shared instance.
            if (!_dispatchers.ContainsKey(messageType))
            {
                IMessageDispatcher dispatcher = StaticMessageDispatchFactory.GetDispatcher<TMessage>();

                if (dispatcher.IsNotNull())
                {
                    _dispatchers.Add(messageType, dispatcher);
                }
                else
                {
                    Log.Error(Logs.MESSENGER, $"MessageManager does not contain a dispatcher for the type: {messageType}");
                    return null;
                }
            }

            return _dispatchers[messageType];
        }

        [NotNull]
        public List<IMessageDispatcher> GetDispatchers()
        {
            // Returns an empty list instead of null when ValidateInstance fails, which matches the
            // NotNull attribute.
            if (!ValidateInstance())
            {
                return new List<IMessageDispatcher>();
            }

            return _dispatchers.Values.ToList();
        }

        public static IMessageDispatcher GetDispatcherStatic<TMessage>()
            where TMessage : class, IMessageDispatcher, new()
        {
            return Instance.GetDispatcher<TMessage>();
        }

        /// <summary>
        /// Send a dispatch message using a type and pass additional runtime parameters to the event function for reaction.
        /// </summary>
        public static void BroadcastStatic<TMessage>(params object[] args) where TMessage : class, IMessageDispatcher, new()
        {
            // Only GameObjects added directly to the root's own list receive a broadcast. Objects
            // that are only in child groups are not reached, and this applies to
            // GameEventController's EventFired message too.
            DispatchStatic<TMessage>(RootGroupName, args);
        }

        /// <summary>
        /// Send a dispatch message using a type and pass additional runtime parameters to the event function for reaction.
        /// </summary>
        public static void DispatchStatic<TMessage>(string groupName, params object[] args)
            where TMessage : class, IMessageDispatcher, new()
        {
            // An unknown group name is logged and nothing is sent.
            if (Instance._allGroups.ContainsKey(groupName))
            {
                Instance.DispatchInternal<TMessage>(Instance._allGroups[groupName], args);
            }
            else
            {
                Log.Error(Logs.MESSENGER, "Group does not exist for: " + groupName);
            }
        }

        /// <summary>
        /// Main dispatch path. Send a dispatch message using a type and pass additional runtime parameters to the event function for reaction.
        /// </summary>
        private void DispatchInternal<TMessage>(IMessageDispatchGroup group = null, params object[] args)
            where TMessage : class, IMessageDispatcher, new()
        {
            // A null group falls back to the root.
            if (group == null)
            {
                group = this;
            }

            IMessageDispatcher dispatcher = GetDispatcher<TMessage>();

            // GetDispatcher has already logged an error when it returns null.
            if (dispatcher != null)
            {
                dispatcher.Dispatch(group, args);
            }
        }

        [Conditional("UNITY_EDITOR")]
        public void WarnIfBadLookupChars(string chars)
        {
        }

        /// <inheritdoc />
        [CanBeNull]
        public IMessageDispatchGroup this[string name]
        {
            get
            {
                if (!ValidateInstance())
                {
                    return null;
                }

                if (_allGroups.ContainsKey(name))
                {
                    return _allGroups[name];
                }

                // On a miss, the error lists every registered group name.
                Log.Error(Logs.MESSENGER, $"Indexer did not have a MessageDispatchGroup named '{name}'. Available groups are: {string.Join(", ", _allGroups.Keys.ToArray())}");
                return null;
            }
        }

        /// <inheritdoc />
        public IMessageDispatchGroup AddToDispatchGroup(params GameObject[] gameObjects)
        {
            foreach (GameObject gameObject in gameObjects)
            {
                // Duplicate objects are skipped with a linear Contains check.
                if (!_gameObjects.Contains(gameObject))
                {
                    _gameObjects.Add(gameObject);
                }
            }

            return this;
        }

        /// <inheritdoc />
        public IMessageDispatchGroup AddDispatchGroup(string name, params GameObject[] gameObjects)
        {
            if (!ValidateInstance())
            {
                return null;
            }

            MessageDispatchGroup baseGroup;

            if (_allGroups.ContainsKey(name))
            {
                baseGroup = _allGroups[name] as MessageDispatchGroup;

                // A group moved under another parent by MessageDispatchGroup.AddDispatchGroup
                // lands here when the root is asked for the same name, and is returned unchanged.
                if (baseGroup.Parent != this)
                {
                    Log.Error(Logs.EVENTS,
                        $"Tried to add dispatch group but it already existed on a different parent. EventDispatch groups must be unique: {name}");
                    return baseGroup;
                }

                baseGroup.AddToDispatchGroup(gameObjects);
            }
            else
            {
                // A new group is registered in the global map and listed as a root child before
                // the objects are added.
                baseGroup = new MessageDispatchGroup(this, name);
                _allGroups.AddOrUpdate(name, baseGroup);
                _childGroups.Add(baseGroup);
                baseGroup.AddToDispatchGroup(gameObjects);
            }

            return baseGroup;
        }

        /// <inheritdoc />
        public IMessageDispatchGroup Parent { get; private set; }

        /// <inheritdoc />
        public string GroupID { get; private set; }

        /// <inheritdoc />
        public IEnumerable<IMessageDispatchGroup> ChildGroups => _childGroups;

        /// <inheritdoc />
        public IEnumerable<GameObject> GameObjects => _gameObjects;

        /// <summary>
        /// Null until OnInitialise runs.
        /// </summary>
        [CanBeNull] private Dictionary<Type, IMessageDispatcher> _dispatchers;

        private Dictionary<string, IMessageDispatchGroup> _allGroups;

        private List<GameObject> _gameObjects;

        private List<IMessageDispatchGroup> _childGroups;

        /// <summary>
        /// Cached list of the registered message names
        /// </summary>
        private List<string> _messageNames;

        /// <summary>
        /// Cached list of the registered message types
        /// </summary>
        private List<Type> _messageTypes;
    }
}
