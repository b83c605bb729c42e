using System;
using System.Collections.Generic;

namespace PRIBEVAN.Storage
{
    /// <summary>
    /// Hands out one serializer per storage format. Only Json has a serializer.
    /// </summary>
    public class DataSerializationManager
    {
        private static DataSerializationManager _instance;

        public static DataSerializationManager Instance => _instance ?? (_instance = new DataSerializationManager());

        private readonly Dictionary<StorageFormat, IDataSerializer> _serializers;

        private DataSerializationManager()
        {
            _serializers = new Dictionary<StorageFormat, IDataSerializer>
            {
                { StorageFormat.Json, new JsonDotNetDataSerializer() }
            };
        }

        /// <summary>
        /// Throws for a format that has no serializer.
        /// </summary>
        public IDataSerializer GetSerializer(StorageFormat format)
        {
            if (_serializers.TryGetValue(format, out var serializer))
            {
                return serializer;
            }

            Log.Error("Storage", $"There is no serializer for the format {format}");
            throw new NotSupportedException($"There is no serializer for the format {format}");
        }
    }
}
