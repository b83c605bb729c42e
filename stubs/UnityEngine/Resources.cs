// Stand-in for UnityEngine.Resources (the Unity engine is not available here): reads
// Application.dataPath + "/Resources/" + path plus an extension. A TextAsset comes from .json,
// .txt or .bytes; a ScriptableObject from .json, filled like JsonUtility.FromJsonOverwrite.
// Objects the host adds with AddStandInAsset (prefabs, sprites: there is no scene content) are
// returned by their path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly Dictionary<string, Object> hostAssets = new Dictionary<string, Object>();
        static readonly string[] TextExtensions = { ".json", ".txt", ".bytes", ".csv", ".xml", ".yarn", ".html", ".htm", ".yaml", ".fnt" };

        static Resources() { UnityStandIn.WorldReset += () => { cache.Clear(); hostAssets.Clear(); }; }

        /// <summary>Stand-in only: makes an object loadable at a Resources path, as a prefab or asset would be.</summary>
        public static void AddStandInAsset(string path, Object asset) { hostAssets[path] = asset; }

        static string Root { get { return Path.Combine(Application.dataPath, "Resources"); } }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            Object found;
            if (hostAssets.TryGetValue(path, out found) && found != null && systemTypeInstance.IsInstanceOfType(found)) return found;
            string key = systemTypeInstance.FullName + "|" + path;
            if (cache.TryGetValue(key, out found) && found != null) return found;
            found = LoadFile(Path.Combine(Root, path), systemTypeInstance);
            if (found != null) cache[key] = found;
            return found;
        }

        static Object LoadFile(string pathWithoutExtension, Type type)
        {
            string name = Path.GetFileName(pathWithoutExtension);
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                foreach (string ext in new[] { ".json", ".asset" })
                    if (File.Exists(pathWithoutExtension + ext))
                    {
                        ScriptableObject so = ScriptableObject.Create(type, File.ReadAllText(pathWithoutExtension + ext));
                        so.name = name;
                        return so;
                    }
                return null;
            }
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                foreach (string ext in TextExtensions)
                    if (File.Exists(pathWithoutExtension + ext))
                        return new TextAsset(name, File.ReadAllBytes(pathWithoutExtension + ext));
                return null;
            }
            if (type == typeof(Texture2D) || type == typeof(Texture) || type == typeof(Sprite))
            {
                foreach (string ext in new[] { ".png", ".jpg" })
                    if (File.Exists(pathWithoutExtension + ext))
                    {
                        // The texture is a blank 2×2 one named after the file and the image's
                        // pixels are never read, whereas Unity returns the imported image; a
                        // sprite made here always covers those 2×2 pixels.
                        var tex = new Texture2D(2, 2) { name = name };
                        if (type == typeof(Sprite)) return Sprite.Create(tex, new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f));
                        return tex;
                    }
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var found = new List<Object>();
            string folder = Path.Combine(Root, path);
            if (Directory.Exists(folder))
                foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                {
                    if (file.EndsWith(".meta")) continue;
                    string rel = Path.GetRelativePath(Root, file).Replace('\\', '/');
                    rel = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
                    Object o = Load(rel, systemTypeInstance);
                    if (o != null && !found.Contains(o)) found.Add(o);
                }
            string prefix = path.TrimEnd('/') + "/";
            foreach (var pair in hostAssets)
                if ((path.Length == 0 || pair.Key.StartsWith(prefix)) && systemTypeInstance.IsInstanceOfType(pair.Value) && !found.Contains(pair.Value)) found.Add(pair.Value);
            return found.ToArray();
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var request = new ResourceRequest();
            // The asset is loaded at once, before the request is queued, whereas Unity may finish
            // loading over later frames.
            request.asset = Load(path, type);
            UnityStandIn.AddOperation(request);
            return request;
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return Object.FindObjectsOfType<T>(true); }
        public static Object[] FindObjectsOfTypeAll(Type type) { return Object.FindObjectsOfType(type, true); }
        /// <summary>
        /// Does nothing, whereas Unity frees the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            UnityStandIn.AddOperation(op);
            return op;
        }
        /// <summary>
        /// Always null, whereas Unity returns the built-in asset at that path.
        /// </summary>
        public static T GetBuiltinResource<T>(string path) where T : Object { return null; }
    }
}
