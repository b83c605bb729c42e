/*
 * Describes one stored save and converts between it and its string key. The key has the form
 * prefix/1_Type/Name. CreateID builds a key from a name and a type, and Parse splits a key back
 * into an entry. Parse takes the version from the digit before the first '_', which CreateID
 * always writes as 1, not from the Version property. Any format error logs and returns null
 * instead of throwing.
 */
using System.Linq;
using Newtonsoft.Json;

namespace Partner
{
    
    /// <summary>
    /// Holds information about a save-entry
    /// </summary>
    public class SaveEntry
    {
        /// <summary>
        /// Name of the save-file, must be concatenated with some name specifier.
        /// </summary>
        public string Name { get; private set; }

        /// <summary> Type of save-file </summary>
        public SaveEntryType Type { get; private set; }

        /// <summary> Version of this save-file </summary>
        [JsonProperty("Version")] public int Version { get; private set; }

        /// <summary>
        /// Set to true by the constructor.
        /// </summary>
        public bool IsValid { get; private set; }

        /// <summary>
        /// Id of this save-file, should not collide with other ids.
        /// </summary>
        public string ID
        {
            // Formats Type through its enum ToString, whereas CreateID indexes the names array by
            // the enum's numeric value.
            get { return string.Format(IDFormat, "Lebensborn", Type, Name); }
        }

        public const string IDFormat = "{0}/1_{1}/{2}";
        
        public SaveEntry(string name, SaveEntryType type, int version)
        {
            Version = version;
            Name    = name;
            Type    = type;
            IsValid = true;
        }

        /// <summary>
        /// Enum names in declaration order, indexed by (int)type in CreateID.
        /// </summary>
        private static readonly string[] SaveEntryNames = System.Enum.GetNames(typeof(SaveEntryType));
        /// <summary>
        /// The version argument is not part of the key, so saves of every version share one key.
        /// </summary>
        public static string CreateID(string name, SaveEntryType type, int version)
        {
            return string.Format(IDFormat, "Lebensborn", SaveEntryNames[(int)type], name);
        }

        public static string CreateID(string name, SaveEntryType type)
        {
            return string.Format(IDFormat, "Lebensborn", SaveEntryNames[(int)type], name);
        }

        /// <summary>
        /// Example: "X/1_ChapterSave/slot1" splits into "X/1" and "ChapterSave/slot1". "1" parses
        /// as the version, "ChapterSave" as the type, and "slot1" as the name. Only the segment
        /// right after the type is kept, so a name containing '/' is truncated.
        /// </summary>
        public static SaveEntry Parse(string id)
        {
            try
            {
                // Split on the first '_' only, so any '_' in the name is kept.
                string[] parts = id.Split(new[] { '_' }, 2);
                string resourcePathHash = parts[0];
                string name = parts[1];

                // A prefix without '/', or with a non-numeric version, throws and is caught below.
                int version = int.Parse(resourcePathHash.Split('/')[1]);
                string [] lastParts = name.Split('/');
                var saveType = lastParts[0];
                SaveEntryType type;
                // An unknown type name is logged with the list of valid types and returns null
                // without throwing.
                if (!PRIBEVAN.Util.TryParseEnum<SaveEntryType>(saveType, out type))
                {
                    PRIBEVAN.Log.Error("Save", "Could not parse save type '" + saveType + "' from saveID '" + id + "', since the type did not exist. Valid types are: " + string.Join(", ", SaveEntryNames.ToArray()));
                    return null;
                }
                string nameAfterEntrySep = lastParts[1];
                
                return new SaveEntry(nameAfterEntrySep, type, version);
            }
            catch (System.Exception e)
            {
                PRIBEVAN.Log.Error("Save", "Failed to parse savefile ID: '" + id + "'. Invalid format caused exception:\n" + e);
                return null;
            }
        }

        /// <summary>
        /// Exact match only; both older and newer versions count as incompatible.
        /// </summary>
        public bool IsVersionCompatible(int version)
        {
            return Version == version;
        }

        public bool IsVersionCompatible()
        {
            return Version == PRIBEVAN.Game.GameVersion;
        }
    }
}
