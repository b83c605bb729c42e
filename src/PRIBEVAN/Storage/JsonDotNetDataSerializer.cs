using System;
using System.IO;
using System.Linq;
using JetBrains.Annotations;
using Newtonsoft.Json;
using UnityEngine;

namespace PRIBEVAN.Storage
{
    /// <summary>
    /// Json through Json.NET. A named item is group + "/" + name: a Resources path (read with
    /// Resources.Load, written under Application.dataPath/Resources), a player preference key, or
    /// a file under Application.persistentDataPath; files carry the ".json" extension.
    /// </summary>
    public class JsonDotNetDataSerializer : IDataSerializer
    {
        /// <summary>
        /// Entries held by an interface or base type carry "$type" (TypeNameHandling.Auto), so
        /// collections of interfaces read back as their concrete classes. Type values are written
        /// and read as type names. Non-public default constructors are used, as data classes keep
        /// them for deserialisation. Built from Json.NET alone: TypeAlias reads these settings.
        /// </summary>
        public static JsonSerializerSettings DefaultSettings { get; } = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor
        };

        private static readonly string Extension = RuleUtil.GetStorageFormatExtension(StorageFormat.Json);

        public string GetPath(string name, string @group, StorageLocationType destination)
        {
            var local = Join(@group, name);

            if (destination == StorageLocationType.PersistentPath)
            {
                return Path.Combine(Application.persistentDataPath, local) + Extension;
            }

            return local;
        }

        /// <summary>
        /// Whether the named item is there. Nothing here writes default data, so addDefaultData
        /// does not change the answer.
        /// </summary>
        public bool Exists(string name, string @group, StorageLocationType destination, bool addDefaultData = true)
        {
            return ReadText(name, @group, destination) != null;
        }

        public object Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj, DefaultSettings);
        }

        /// <summary>
        /// Returns the text written, or null when it could not be written.
        /// </summary>
        public object Serialize([NotNull] object obj, [NotNull] string name, [CanBeNull] string @group,
            StorageLocationType destination)
        {
            var text = JsonConvert.SerializeObject(obj, Formatting.Indented, DefaultSettings);
            var path = GetPath(name, @group, destination);

            try
            {
                switch (destination)
                {
                    case StorageLocationType.PlayerPref:
                        AppSettings.SetPlayerPref(path, text);
                        AppSettings.Save();
                        break;
                    case StorageLocationType.Resource:
                        WriteFile(Path.Combine(Application.dataPath, "Resources", path) + Extension, text);
                        break;
                    default:
                        WriteFile(path, text);
                        break;
                }
            }
            catch (Exception e)
            {
                Log.Error("Storage", $"Could not write '{path}' to {destination}: {e.Message}");
                return null;
            }

            return text;
        }

        public TData Deserialize<TData>(object obj)
        {
            return (TData)Deserialize(obj, typeof(TData));
        }

        public object Deserialize(object obj, Type type)
        {
            var text = obj as string ?? (obj as TextAsset)?.text;

            if (text == null)
            {
                Log.Error("Storage", $"Cannot read {type.Name} from {(obj == null ? "null" : obj.GetType().Name)}, Json text was expected");
                return null;
            }

            return JsonConvert.DeserializeObject(text, type, DefaultSettings);
        }

        public TData Deserialize<TData>([NotNull] string name, [CanBeNull] string @group, StorageLocationType source)
        {
            var result = Deserialize(typeof(TData), name, @group, source);
            return result == null ? default(TData) : (TData)result;
        }

        /// <summary>
        /// Logs and returns null when the named item is not there.
        /// </summary>
        public object Deserialize(Type type, [NotNull] string name, [CanBeNull] string @group,
            StorageLocationType source)
        {
            var text = ReadText(name, @group, source);

            if (text == null)
            {
                Log.Error("Storage", $"No {type.Name} at '{GetPath(name, @group, source)}' in {source}");
                return null;
            }

            return JsonConvert.DeserializeObject(text, type, DefaultSettings);
        }

        /// <summary>
        /// The stored text, or null when there is none.
        /// </summary>
        private string ReadText(string name, string @group, StorageLocationType source)
        {
            var path = GetPath(name, @group, source);

            switch (source)
            {
                case StorageLocationType.Resource:
                    return Resources.Load<TextAsset>(path)?.text;
                case StorageLocationType.PlayerPref:
                    return AppSettings.HasPlayerKey(path) ? AppSettings.GetPlayerPref<string>(path) : null;
                default:
                    return File.Exists(path) ? File.ReadAllText(path) : null;
            }
        }

        private static void WriteFile(string path, string text)
        {
            var folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            File.WriteAllText(path, text);
        }

        /// <summary>
        /// Joins the non-empty parts with single slashes and no leading slash, so "Acme/Game" +
        /// "/Sub" and "FrameworkRules/GoalRules" give "Acme/Game/Sub/FrameworkRules/GoalRules".
        /// </summary>
        private static string Join(params string[] parts)
        {
            return string.Join("/", parts
                .Select(p => (p ?? string.Empty).Trim('/', '\\'))
                .Where(p => p.Length > 0));
        }
    }
}
