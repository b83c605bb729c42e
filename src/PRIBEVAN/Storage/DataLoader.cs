using System.Collections;
using System.IO;

namespace PRIBEVAN.Storage
{
    /// <summary>
    /// Reads one collection file, named by path inside group, through the serializer of the
    /// format asked for. A missing or unreadable file throws, so the rules code can log it.
    /// </summary>
    public class DataLoader<TCollection, TData> : IDataLoader<TCollection, TData>
        where TCollection : IStorageCollection<TData>, new()
        where TData : class, IStorage
    {
        private readonly string _path;
        private readonly string _group;
        private TCollection _data;

        public DataLoader(string path, string group)
        {
            _path = path;
            _group = group;
        }

        public bool IsLoaded { get; private set; }

        public IStorageCollection<TData> Data => _data;

        /// <summary>
        /// The collection itself, when it is enumerable (a StorageDictionary is).
        /// </summary>
        public IEnumerable LoadedData => _data as IEnumerable;

        public IStorageCollection<TData> Load(StorageFormat format, StorageLocationType location)
        {
            IsLoaded = false;

            var serializer = DataSerializationManager.Instance.GetSerializer(format);

            if (!serializer.Exists(_path, _group, location, false))
            {
                throw new FileNotFoundException(
                    $"No {format} data for '{_path}' in '{_group}' at {location}: '{serializer.GetPath(_path, _group, location)}'");
            }

            var data = serializer.Deserialize<TCollection>(_path, _group, location);

            if (data == null)
            {
                throw new InvalidDataException(
                    $"The {format} data at '{serializer.GetPath(_path, _group, location)}' held no {typeof(TCollection).Name}");
            }

            _data = data;
            IsLoaded = true;
            return _data;
        }

        IStorageCollection ILoader.Load(StorageFormat format, StorageLocationType location)
        {
            return Load(format, location);
        }

        public object LoadObject(StorageFormat format, StorageLocationType location)
        {
            return Load(format, location);
        }
    }
}
