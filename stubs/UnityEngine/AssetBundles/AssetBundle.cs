// Stand-in for UnityEngine.AssetBundle (the Unity engine is not available here): a bundle is a
// zip of named assets. An entry is found by its path or its file name, with or without the
// extension, ignoring case; it loads as a TextAsset (name without extension, the entry's bytes),
// as the AssetBundleManifest (JSON, see AssetBundleManifest.cs) or as a ScriptableObject filled
// from its JSON. Entries ending in ".unity" are the bundle's scenes.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> loaded = new List<AssetBundle>();

        static AssetBundle() { UnityStandIn.WorldReset += () => loaded.Clear(); }

        readonly List<KeyValuePair<string, byte[]>> entries;
        readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        AssetBundle(string bundleName, List<KeyValuePair<string, byte[]>> entries)
        {
            name = bundleName ?? "";
            this.entries = entries;
        }

        /// <summary>Reads the zip's entries (directories left out); throws InvalidDataException
        /// when the bytes are not a zip.</summary>
        internal static List<KeyValuePair<string, byte[]>> ReadEntries(byte[] data)
        {
            var list = new List<KeyValuePair<string, byte[]>>();
            using (var zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
                foreach (ZipArchiveEntry e in zip.Entries)
                {
                    if (e.FullName.EndsWith("/")) continue;
                    using (var s = e.Open())
                    using (var m = new MemoryStream())
                    {
                        s.CopyTo(m);
                        list.Add(new KeyValuePair<string, byte[]>(e.FullName.Replace('\\', '/'), m.ToArray()));
                    }
                }
            return list;
        }

        /// <summary>Makes a loaded bundle from entries already read (on the main thread).</summary>
        internal static AssetBundle Create(string bundleName, List<KeyValuePair<string, byte[]>> entries)
        {
            var bundle = new AssetBundle(bundleName, entries);
            loaded.Add(bundle);
            UnityStandIn.RegisterLoose(bundle);
            return bundle;
        }

        static bool IsScene(string path) { return path.EndsWith(".unity", StringComparison.OrdinalIgnoreCase); }

        public string[] GetAllAssetNames()
        {
            return entries.Where(e => !IsScene(e.Key)).Select(e => e.Key.ToLowerInvariant()).ToArray();
        }

        public string[] GetAllScenePaths()
        {
            return entries.Where(e => IsScene(e.Key)).Select(e => e.Key).ToArray();
        }

        int Find(string assetName)
        {
            if (string.IsNullOrEmpty(assetName)) return -1;
            string wanted = assetName.Replace('\\', '/');
            for (int pass = 0; pass < 3; pass++)
                for (int i = 0; i < entries.Count; i++)
                {
                    string path = entries[i].Key;
                    if (IsScene(path)) continue;
                    string candidate = pass == 0 ? path : pass == 1 ? Path.GetFileName(path) : Path.GetFileNameWithoutExtension(path);
                    if (string.Equals(candidate, wanted, StringComparison.OrdinalIgnoreCase)) return i;
                }
            return -1;
        }

        public bool Contains(string name) { return Find(name) >= 0; }

        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }
        public Object LoadAsset(string name, Type type)
        {
            if (name == null) throw new ArgumentNullException("name");
            if (this == null) return null;
            int index = Find(name);
            return index < 0 ? null : Load(index, type);
        }

        Object Load(int index, Type type)
        {
            string path = entries[index].Key;
            byte[] data = entries[index].Value;
            string assetName = Path.GetFileNameWithoutExtension(path);
            Type made = type;
            if (type == typeof(Object))
                made = string.Equals(assetName, "AssetBundleManifest", StringComparison.OrdinalIgnoreCase) ? typeof(AssetBundleManifest) : typeof(TextAsset);
            string key = made.FullName + "|" + path;
            Object found;
            if (assets.TryGetValue(key, out found) && found != null) return found;
            found = null;
            if (made == typeof(TextAsset))
                found = new TextAsset(assetName, data);
            else if (made == typeof(AssetBundleManifest))
                found = AssetBundleManifest.FromJson(Encoding.UTF8.GetString(data));
            else if (typeof(ScriptableObject).IsAssignableFrom(made) && !made.IsAbstract)
                found = ScriptableObject.Create(made, Encoding.UTF8.GetString(data));
            if (found == null) return null;
            found.name = assetName;
            assets[key] = found;
            return found;
        }

        /// <summary>Unloads the bundle; with true, the assets loaded from it are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (Object o in assets.Values) if (o != null) DestroyImmediate(o);
            assets.Clear();
            loaded.Remove(this);
            DestroyNow();
        }
    }
}
