/*
 * Defines the serialisable pair that links an internal audio label (Name) to a Fabric event name
 * (AudioEvent), plus a field attribute that marks Fabric event fields. Update derives the label
 * from the Fabric name by its suffix or prefix. Both values are stored in backing fields under
 * explicit JSON names, and the matching properties are excluded from JSON, so each value is
 * written once.
 */
using UnityEngine;
using System;
using Audio;
using PRIBEVAN.Storage;

namespace Fabric
{
    /// <summary>
    /// Field-only marker, allowed more than once per field. Deriving from PropertyAttribute lets an
    /// editor property drawer key on it.
    /// </summary>
    [System.AttributeUsageAttribute(System.AttributeTargets.Field, AllowMultiple = true)]
    public class FabricAudioEventAttribute : PropertyAttribute
    {
        public FabricAudioEventAttribute() : base() {}
    }

    [Serializable]
    public struct FabricAudioEventMapping : IAudioEventMapping, INamed
    {
        public FabricAudioEventMapping(string name, string audioEvent)
        {
            _name = name;
            _audioEvent = audioEvent;
        }

        /// <summary>
        /// XORs the two string hashes. Equal pairs hash alike, but swapping name and event gives
        /// the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            return _name.GetHashCode() ^ _audioEvent.GetHashCode();
        }
        
        /// <summary>
        /// Copies both values into this instance. Because this is a struct, the copy lands only in
        /// the variable it is called on.
        /// </summary>
        public void DeepCopy(IAudioEventMapping mapping)
        {
            Name = mapping.Name;
            AudioEvent = mapping.AudioEvent;
        }

        /// <summary>
        /// Derives the label from the Fabric event name. "BattleMusic" gives "Music/Battle",
        /// "WindAmbience" gives "Ambience/Wind", "SFX/Door" is kept as is, and "Step" gives
        /// "SFX/Step".
        /// </summary>
        public void Update(string defaultName)
        {
            // The suffix checks come before the "SFX/" prefix check, so "SFX/BattleMusic" becomes
            // "Music/SFX/Battle". "BattleMusic" cuts at LastIndexOf = 6, giving "Music/Battle".
            if (defaultName.EndsWith("Music"))
            {
                Name = "Music/" + defaultName.Substring(0, defaultName.LastIndexOf("Music"));
            }
            else if (defaultName.EndsWith("Ambience"))
            {
                Name = "Ambience/" + defaultName.Substring(0, defaultName.LastIndexOf("Ambience"));
            }
            else if (defaultName.StartsWith("SFX/"))
            {
                Name = defaultName;
            }
            else if (defaultName.EndsWith("SFX"))
            {
                Name = "SFX/" +  defaultName.Substring(0, defaultName.LastIndexOf("SFX"));
            }
            else
            {
                Name = "SFX/" + defaultName;
            }
            AudioEvent = defaultName;
        }

        /// <summary>
        /// Clears only the event name; Name is kept.
        /// </summary>
        public void Clear()
        {
            _audioEvent = null;
        }

        /// <summary>
        /// Public backing field, written to JSON as "Name". The Name property is JsonIgnore, so the
        /// value is not serialised twice.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("Name")]
        [SerializeField]
        public string _name;
        [Newtonsoft.Json.JsonIgnore]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        /// <summary>
        /// Private, but [SerializeField] lets Unity store it, and the JSON attribute names it
        /// "AudioEvent".
        /// </summary>
        [FabricAudioEvent]
        [Newtonsoft.Json.JsonProperty("AudioEvent")]
        [SerializeField]
        private string _audioEvent;

        [Newtonsoft.Json.JsonIgnore]
        public string AudioEvent
        {
            get
            {
                return _audioEvent;
            }
            // Only Update and DeepCopy assign this.
            private set
            {
                _audioEvent = value;
            }
        }

    }
}
