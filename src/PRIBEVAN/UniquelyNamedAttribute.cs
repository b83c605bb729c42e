/*
 * Property attribute that carries a component type, a flag for syncing with the GameObject, off by
 * default, and a UniquelyNamedType scope that defaults to Scene.
 */
using UnityEngine;
using System;

namespace PRIBEVAN
{
    public class UniquelyNamedAttribute : PropertyAttribute
    {
        public Type NamedComponentType;
        public bool SynchWithGameObject;
        public UniquelyNamedType UniqueType;

        public UniquelyNamedAttribute(Type namedComponentType, bool synchWithGameObject = false, UniquelyNamedType uniqueType = UniquelyNamedType.Scene)
        {
            NamedComponentType = namedComponentType;
            UniqueType = uniqueType;
            SynchWithGameObject = synchWithGameObject;
        }
    }
}
