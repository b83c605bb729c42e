/*
 * Typed loader whose Load returns a collection of TData for a given format and location.
 */
using UnityEngine;

namespace PRIBEVAN.Storage
{
    public interface IDataLoader<TCollection, TData> : ILoader
        where TCollection : IStorageCollection<TData>, new()
        where TData : class, IStorage
    {
        IStorageCollection<TData> Data { get; }
        IStorageCollection<TData> Load(StorageFormat format, StorageLocationType location);
    }
}
