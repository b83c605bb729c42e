/*
 * Keeps a JSON index of save keys in a single player pref and stores each save's data in its own
 * pref under its SaveEntry ID. The static load parses the index once, rebuilds the ID-to-entry
 * lookup through PreProcess, and caches the result until RefreshCache. Static add, delete and
 * prune calls change the cached instance and then rewrite the index through save(). Readers such
 * as HasSave consult only the index; LoadSave also checks the data pref.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using JsonPropertyAttribute = Newtonsoft.Json.JsonPropertyAttribute;
using PRIBEVAN;

namespace Partner
{
    /// <summary>
    /// The SaveManifest class takes care of managing save-files based on
    /// their SaveEntry format.
    /// 
    /// Manifest knows about all keys in player-prefs that are managed via
    /// its format of:
    /// 
    /// {GameName}/1_{SaveType}/{SaveName}
    /// </summary>
    public class SaveManifest
    {
        /// <summary>
        /// Name of the key holding the manifest
        /// </summary>
        public const string ManifestKeyName = "SaveManifest";

        /// <summary>
        /// Shared instance returned by every load() call until RefreshCache clears it.
        /// </summary>
        private static SaveManifest _cachedManifest;

        [JsonIgnore]
        public IEnumerable<string> Saves => saves;

        /// <summary>
        /// The only serialised state: the list of save IDs, written under "Saves".
        /// </summary>
        [JsonProperty("Saves")]
        List<string> saves { get; set; }

        /// <summary>
        /// ID-to-SaveEntry lookup rebuilt from saves by PreProcess. It is never serialised.
        /// </summary>
        [JsonIgnore]
        private Dictionary<string, SaveEntry> saveDetails { get; set; }

        /// <summary>
        /// Must run after deserialising and before any lookup. An ID that Parse rejects is stored
        /// with a null value, and a duplicate ID in saves throws on Add.
        /// </summary>
        private void PreProcess()
        {
            saveDetails = new Dictionary<string, SaveEntry>();

            if (saves == null )
                saves = new List<string>();

            if (saves.Count == 0)
                return;
            
            foreach (var entry in saves)
            {
                var parsedEntry = SaveEntry.Parse(entry);
                saveDetails.Add(entry, parsedEntry);
            }
        }

        public static string GetStringPref(string key)
        {
            if (PRIBEVAN.AppSettings.HasPlayerKey(key))
            {
                return PRIBEVAN.AppSettings.GetPlayerPref<string>(key);
            }

            PRIBEVAN.Log.Error("Save", "No string pref exists at: " + key);
            return string.Empty;
        }

        /// <summary>
        /// False when the key is missing; only a key that exists with an empty value counts.
        /// </summary>
        public static bool IsStringPrefNullOrEmpty(string key)
        {
            return PRIBEVAN.AppSettings.HasPlayerKey(key) && string.IsNullOrEmpty(PRIBEVAN.AppSettings.GetPlayerPref<string>(key));
        }

        public static void RefreshCache()
        {
            _cachedManifest = null;
        }

        public static bool HasSave(string name, SaveEntryType type)
        {
            var saveTest = SaveEntry.CreateID(name, type);

            return HasSave(saveTest);
        }

        /// <summary>
        /// Checks the index only; the data pref itself is not checked.
        /// </summary>
        public static bool HasSave(string id)
        {
            var man = load();
            var details = man.saveDetails;

            return details.ContainsKey(id);
        }

        public static bool LoadSave(string name, SaveEntryType type, out string save)
        {
            var loadId = SaveEntry.CreateID(name, type);
            return LoadSave(loadId, out save);
        }

        /// <summary>
        /// For an indexed ID with empty stored data, the method returns false with save set to
        /// null. An unindexed ID returns false with save set to an empty string.
        /// </summary>
        public static bool LoadSave(string id, out string save)
        {
            var man = load();
            var details = man.saveDetails;

            if (details.ContainsKey(id))
            {
                if (IsStringPrefNullOrEmpty(id))
                {
                    PRIBEVAN.Log.Error("Save", "There was no save at specified location: " + id);
                    save = null;
                    return false;
                }

                save = GetStringPref(id);

                return true;
            }

            save = string.Empty;
            return false;
        }

        /// <summary>
        /// If the stored JSON is empty, a fresh manifest is written and read back. If
        /// deserialisation fails, the error is logged and a default manifest is created,
        /// preprocessed and saved. The result is cached either way.
        /// </summary>
        private static SaveManifest load()
        {
            SaveManifest manifest = null;

            if (_cachedManifest != null)
            {
                manifest = _cachedManifest;
                return manifest;
            }

            var rawManifestJSON = PRIBEVAN.AppSettings.GetPlayerPref<string>("Lebensborn/" + ManifestKeyName);

            if (string.IsNullOrEmpty(rawManifestJSON))
            {
                // If it is invalid for whatever ungodly reason, we need to save a new manifest..
                var manifestToSave = new SaveManifest();
                manifestToSave.save();

                rawManifestJSON = PRIBEVAN.AppSettings.GetPlayerPref<string>("Lebensborn/" + ManifestKeyName);
            }

            try
            {
                manifest = SaveUtil.Deserialize<SaveManifest>(rawManifestJSON, PRIBEVAN.Storage.StorageFormat.Json);
                manifest.PreProcess();
            }
            catch (System.Exception e)
            {
                PRIBEVAN.Log.Error("Save",
                    "Failed to deserialise manifest: '" + rawManifestJSON + "'\n\nException was: " + e.Message + "\n\n" +
                    e.StackTrace);
            }

            if (manifest == null)
            {
                PRIBEVAN.Log.Error("Save",
                    "Manifest did not deserialise from: Lebensborn/SaveManifest creating default manifest...");

                manifest = new SaveManifest();
                manifest.PreProcess();
                manifest.save();
            }
            
            _cachedManifest = manifest;

            return manifest;
        }

        /// <summary>
        /// Writes the JSON under the prefixed manifest key and then flushes all prefs through
        /// AppSettings.Save.
        /// </summary>
        private void save()
        {
            var saveData = SaveUtil.Serialize<SaveManifest>(this, PRIBEVAN.Storage.StorageFormat.Json);

            PRIBEVAN.AppSettings.SetPlayerPref("Lebensborn/" + ManifestKeyName, saveData);
            PRIBEVAN.AppSettings.Save();
        }

        /// <summary>
        /// An existing ID is returned unchanged unless overrideExisting is true. The entry is
        /// stamped with the current GameVersion. The index, the data pref and the manifest are
        /// written in that order, and save() flushes them all.
        /// </summary>
        public static SaveEntry AddSave(string name, SaveEntryType type, string saveData, bool overrideExisting = false)
        {
            var man     = load();
            var newSave = new SaveEntry(name, type, PRIBEVAN.Game.GameVersion);

            if (man.saveDetails.ContainsKey(newSave.ID) && !overrideExisting)
            {
                PRIBEVAN.Log.Error("Save", "Could not create save '" + newSave.ID + "', since it already existed");

                return man.saveDetails[newSave.ID];
            }

            man.saveDetails.AddOrUpdate(newSave.ID, newSave);

            man.saves.AddOrUpdate(newSave.ID);
            
            PRIBEVAN.AppSettings.SetPlayerPref(newSave.ID, saveData);

            man.save();

            return newSave;
        }

        /// <summary>
        /// The manifest is rewritten even when nothing was deleted.
        /// </summary>
        public static bool DeleteSave(string name, SaveEntryType type, bool saveChanges)
        {
            var man = load();
            var entry = SaveEntry.CreateID(name, type);
            var status = man.DeleteSave(entry, saveChanges);
            man.save();

            return status;
        }

        /// <summary>
        /// Three outcomes give null: an unknown ID, a version other than the current GameVersion
        /// (the save is deleted), or an indexed ID with no data pref (the entry is dropped from
        /// saveDetails).
        /// </summary>
        private SaveEntry GetSave(string id)
        {
            if (!saveDetails.TryGetValue(id, out var foundSave))
            {
                PRIBEVAN.Log.Error("Save",
                    "Manifest did not contain: '" + id + "', but does contain: " +
                    string.Join(", ", saveDetails.Keys.ToArray()));

                return null;
            }

            // Check version:
            if (!foundSave.IsVersionCompatible())
            {
                PRIBEVAN.Log.Error("Save",
                    "Data was incompatible 'v" + saveDetails[id].Version + "', requires game data-model version '" +
                    PRIBEVAN.Game.GameVersion + "' ! Removing...");

                DeleteSave(id);

                return null;
            }

            var hasPlayerKey = PRIBEVAN.AppSettings.HasPlayerKey(id);
            var containsKey = saveDetails.TryGetValue(id, out foundSave);

            if (!hasPlayerKey && containsKey)
            {
                PRIBEVAN.Log.Error("Save", "Manifest contained entry '" + id +
                                                  "' but prefs did not contain it. Removing it");

                saveDetails.Remove(id);
                return null;
            }

            return foundSave;
        }

        public void DeleteAllSaves()
        {
            var saveKeys = saveDetails.Keys.ToArray();

            DeleteSaves(saveKeys);
        }

        /// <summary>
        /// Each deletion skips its own flush, and one AppSettings.Save runs at the end when
        /// SaveChanges is true.
        /// </summary>
        public void DeleteSaves(string[] saveKeys, bool SaveChanges = true)
        {
            for (int i = 0, count = saveKeys.Length; i < count; i++)
            {
                var saveKey = saveKeys[i];

                DeleteSave(saveKey, saveChanges: false);
            }

            if (SaveChanges)
                PRIBEVAN.AppSettings.Save();
        }

        /// <summary>
        /// Returns true only when the ID was indexed and its data pref existed. An indexed ID
        /// without a pref is still removed from both collections, yet returns false.
        /// </summary>
        public bool DeleteSave(string saveEntryID, bool saveChanges = true)
        {
            if (saveDetails.ContainsKey(saveEntryID))
            {
                saves.Remove(saveEntryID);
                saveDetails.Remove(saveEntryID);

                if (PRIBEVAN.AppSettings.HasPlayerKey(saveEntryID))
                {
                    PRIBEVAN.AppSettings.DeletePlayerKey(saveEntryID, true);

                    if (saveChanges)
                        PRIBEVAN.AppSettings.Save();

                    return true;
                }

                PRIBEVAN.Log.Error("Save",
                    "Failed to delete save '" + saveEntryID + "' since it did not exist in preferences");
            }
            else
            {
                PRIBEVAN.Log.Error("Save",
                    "No save exists with entry: " + saveEntryID + " valid entries follow:\n" +
                    string.Join("\n", saveDetails.Keys.ToArray()));
            }

            return false;
        }
        
        /// <summary>
        /// Conditional("UNITY_EDITOR") removes calls to this method from builds that do not define
        /// that symbol.
        /// </summary>
        [Conditional("UNITY_EDITOR")]
        public static void PruneOutdatedSaves()
        {
            var man   = load();
            // Iterates over a copy of the keys, because DeleteSave removes entries from
            // saveDetails during the loop.
            var saves = man.saveDetails.Keys.ToArray();

            for (int i = 0, count = saves.Length; i < count; i++)
            {
                var save      = saves[i];
                var saveEntry = man.saveDetails[save];

                // Only older versions are pruned; saves newer than GameVersion are kept.
                if (saveEntry.Version < PRIBEVAN.Game.GameVersion)
                {
                    PRIBEVAN.Log.Error("Save",
                        "Deleting outdated save of: " + saveEntry.ID + " version was behind current: " + PRIBEVAN.Game.GameVersion);
                    man.DeleteSave(saveEntry.ID, false);
                }
            }
            
            man.save();
        }

        [Conditional("UNITY_EDITOR")]
        public static void PrintManifest()
        {
            var man = load();

            var man2 = SaveUtil.Serialize<SaveManifest>(man, PRIBEVAN.Storage.StorageFormat.Json);
        }

        /// <summary>
        /// The "No autosaves" message fires when the manifest has no saves at all, not when it
        /// merely lacks autosaves.
        /// </summary>
        public static void PruneAutoSaves()
        {
            var man   = load();
            var saves = man.saveDetails.Keys.ToArray();

            if (saves.Length == 0)
                PRIBEVAN.Log.Error("Save", "No autosaves");

            for (int i = 0, count = saves.Length; i < count; i++)
            {
                var save      = saves[i];
                var saveEntry = man.saveDetails[save];

                if (saveEntry.Type == SaveEntryType.GameAutosave)
                    man.DeleteSave(saveEntry.ID, false);
            }
            
            man.save();
        }
        
        /// <summary>
        /// Deletes every ChapterSave entry without flushing on each one, and then rewrites the
        /// manifest once.
        /// </summary>
        public static void PruneChapterSaves()
        {
            var man   = load();
            var saves = man.saveDetails.Keys.ToArray();

            if (saves.Length == 0)
                PRIBEVAN.Log.Error("Save", "No chaptersaves");

            for (int i = 0, count = saves.Length; i < count; i++)
            {
                var save      = saves[i];
                var saveEntry = man.saveDetails[save];

                if (saveEntry.Type == SaveEntryType.ChapterSave)
                    man.DeleteSave(saveEntry.ID, false);
            }
            
            man.save();
        }
    }
}
