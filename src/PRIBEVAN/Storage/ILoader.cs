/*
 * Untyped loader: reports whether loading is done, exposes loaded data, and loads by format and
 * location as an object or collection.
 */
using System.Collections;
using JetBrains.Annotations;
using UnityEngine;

namespace PRIBEVAN.Storage
{
    public interface ILoader
    {
        bool IsLoaded { get; }
        IEnumerable LoadedData { get; }
        object LoadObject(StorageFormat format, StorageLocationType location);
        IStorageCollection Load(StorageFormat format, StorageLocationType location);
    }
}
