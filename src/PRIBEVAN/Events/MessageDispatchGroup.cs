/*
 * A named node in the tree of message dispatch groups rooted at MessageManager, holding a
 * duplicate-free list of GameObjects and its child groups. Names are unique across the tree.
 * AddDispatchGroup checks MessageManager's global map and, for a new name, has the chain of
 * parents up to the root create and register the group before parenting it here.
 */
using Angora.Extension;
using PRIBEVAN.Loggers;
using System.Collections.Generic;
using UnityEngine;

namespace PRIBEVAN.Events
{
    public class MessageDispatchGroup : IMessageDispatchGroup
    {
        public MessageDispatchGroup(IMessageDispatchGroup owner, string groupName)
        {
            _gameObjects = new List<GameObject>();
            _childGroups = new List<IMessageDispatchGroup>();
            GroupID = groupName;
            Parent = owner;
        }

        /// <inheritdoc />
        public IMessageDispatchGroup Parent { get; private set; }

        /// <inheritdoc />
        public string GroupID { get; private set; }

        /// <inheritdoc />
        public IEnumerable<IMessageDispatchGroup> ChildGroups => _childGroups;

        /// <inheritdoc />
        public IEnumerable<GameObject> GameObjects => _gameObjects;

        /// <inheritdoc />
        public static MessageDispatchGroup operator +(MessageDispatchGroup thisGroup, GameObject thatGameObject)
        {
            // The group is changed in place and the same instance is returned, so g += obj keeps
            // g.
            thisGroup.AddToDispatchGroup(thatGameObject);

            return thisGroup;
        }

        /// <inheritdoc />
        public IMessageDispatchGroup AddToDispatchGroup(params GameObject[] gameObjects)
        {
            foreach (GameObject gameObject in gameObjects)
            {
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
            // For a name not yet in the global map, the MessageManager indexer logs an error and
            // returns null, which leads to the creation branch.
            IMessageDispatchGroup group = MessageManager.Instance[name];

            if (group.IsNotNull())
            {
                // A name already owned by another parent is left as it is and returned without the
                // objects being added.
                if (group.Parent != this)
                {
                    Log.Error(Logs.EVENTS,
                        $"Tried to add event dispatch group but it was already existed on a different parent. Event groups must be globally unique: {name}");
                    return group;
                }

                group.AddToDispatchGroup(gameObjects);
            }
            else
            {
                // The group is created and registered in the global name map through
                // Parent.AddDispatchGroup, which also adds the objects to it, then parented here.
                group = Parent.AddDispatchGroup(name, gameObjects);
                ((MessageDispatchGroup)group).Parent = this;
                _childGroups.Add(group);
            }

            // A dispatch to a group reaches only its own GameObjects, so the objects are also kept
            // here so that messages sent to this parent reach them.
            foreach (GameObject gameObject in gameObjects)
            {
                if (!_gameObjects.Contains(gameObject))
                {
                    _gameObjects.Add(gameObject);
                }
            }

            return group;
        }

        private List<GameObject>          _gameObjects;
        private List<IMessageDispatchGroup> _childGroups;
    }
}
