using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Audio
{
    /// <summary>
    /// Child scripts access configured audio events and write them to file
    /// to ensure sync between the runtime audio controller and editor audio definitions.
    ///
    /// <para>It is recommended to have a single instance of an exporter, this ensures you can
    /// access the list of audio events in one MonoScript and Unity will serialise it nicely.
    /// You can use AudioExporter.StaticLoad() if you prefer statically accessing data after
    /// setup in e.g. the editor.</para>
    /// </summary>
    /// <typeparam name="TMapping">The type of events this exporter works with</typeparam>
    public abstract class AudioExporter<TMapping> : MonoBehaviour 
        where TMapping : struct, IAudioEventMapping
    {
        public abstract List<TMapping> Data { get; protected set; }
        public abstract string[] OriginalEventList { get; }

        /// <summary>
        /// Builds the path to the module file that is exported to and loaded from
        /// </summary>
        public static string AudioEventNameModulePath => AudioModule.AudioFolder + "/" + AudioManager.Controller.MappingFilename;

        /// <summary>
        /// Gets and optionally initialises events from file, then
        /// maps the event names.
        /// </summary>
        /// <returns>Array of configured event names</returns>
        public string[] GetAudioEventNames()
        {
            var eventMapping = Data;

            // Returns an empty array, never null, when nothing is loaded. Names keep the order of
            // Data.
            if (eventMapping == null || eventMapping.Count == 0)
            {
                Debug.Log("Audio mappings have not been loaded yet");
                return new string[0];
            }
            
            var names = new List<string>();
            if (eventMapping == null)
                return names.ToArray();
            
            for (int n = 0; n < eventMapping.Count; n++)
            {
                names.Add(eventMapping[n].Name);
            }

            return names.ToArray();
        }

        /// <summary>
        /// map must not be the same list as Data, since Data is cleared before map is read. Each
        /// entry is copied through DeepCopy into a fresh mapping.
        /// </summary>
        public void RevertEventMap(List<TMapping> map)
        {
            // create copies of all the data into each respective entry.
            Data.Clear();
            foreach (var original in map)
            {
                var copy = AudioModule.CreateMapping<TMapping>();
                copy.DeepCopy(original);
                Data.Add( copy );
            }
            
            // Uses culture-sensitive string.CompareTo; a null Name on the left-hand item throws.
            Data.Sort(( mapping, mapping1 ) => mapping.Name.CompareTo(mapping1.Name));
        }

        /// <summary>
        /// Reads the same file as Load without needing an instance or touching any cache.
        /// </summary>
        public static List<TMapping> StaticLoad()
        {
            return AudioModule.LoadEventMappings<TMapping>(AudioEventNameModulePath);
        }
        
        /// <summary>
        /// Load the event mapping and store it in our cache. 
        /// </summary>
        /// <returns><b>True</b> if an function is configured, and we got at least 1 mapping</returns>
        public bool Load()
        {
            // On an empty result Data is left as it was, so a failed load keeps the previous
            // cache.
            var map = AudioModule.LoadEventMappings<TMapping>(AudioEventNameModulePath);
            if (map.Count == 0)
                return false;
            Data = map;
            return true;
        }

        /// <summary>
        /// Same read as Load but never assigns Data; returns false when the file gave no mappings.
        /// </summary>
        public bool TryReadFromFile(out List<TMapping> map)
        {
            map = AudioModule.LoadEventMappings<TMapping>(AudioEventNameModulePath);
            return map.Count != 0;
        }
        
        public void WriteFile(List<TMapping> map)
        {
        }
    }
}
