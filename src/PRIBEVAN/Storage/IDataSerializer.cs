/*
 * Turns objects into a serialised form and back, either in memory or as a named entry, in an
 * optional group, at a storage location. GetPath and Exists locate and check such entries. Generic
 * overloads return the requested type directly.
 */
using Model;
using JetBrains.Annotations;
using UnityEngine;

namespace PRIBEVAN.Storage
{
    public interface IDataSerializer
    {
        string GetPath(string name, string @group, StorageLocationType destination);
        /// <summary>
        /// addDefaultData defaults to true when left out.
        /// </summary>
        bool Exists(string name, string @group, StorageLocationType destination, bool addDefaultData = true);

        object Serialize(object obj);
        /// <summary>
        /// name must not be null; group may be.
        /// </summary>
        object Serialize([NotNull] object obj, [NotNull] string name, [CanBeNull] string group,
            StorageLocationType destination);
        TData Deserialize<TData>(object obj);
        object Deserialize(object obj, System.Type type);

        TData Deserialize<TData>([NotNull] string name, [CanBeNull] string group, StorageLocationType source);
        object Deserialize(System.Type type, [NotNull] string name, [CanBeNull] string group,
            StorageLocationType source);
    }
}
