/*
 * Contracts for storage settings and for objects that persist through save data. IDataStore holds
 * a format, location and subdirectory. ISerialisable adds an instance ID to persistent
 * event-system handlers. Its generic form saves into and loads from a typed save data object and
 * returns a bool result.
 */
using System.Collections.Generic;
using PRIBEVAN;
using PRIBEVAN.Storage;
using Model;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Partner
{
    public interface IDataStore
    {
        StorageFormat Format { get; set; }
        StorageLocationType Location { get; set; }
        string Subdirectory { get; set; }
    }

    public interface ILabelled
    {
        IEnumerable<string> Labels { get; }
    }

    public interface ISerialisable : IPersistant, IEventSystemHandler
    {
        string PersistantInstanceID { get; set; } 
    }

    public interface ISerialisable<TSaveData> : ISerialisable
        where TSaveData : class, ISaveData
    {
        bool Save(TSaveData obj);
        /// <summary>
        /// saveFileDataVersion is passed with the data so loading can depend on the save file's
        /// version.
        /// </summary>
        bool Load(TSaveData obj, int saveFileDataVersion);
    }
}
