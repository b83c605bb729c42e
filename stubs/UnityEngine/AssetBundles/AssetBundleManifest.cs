// Stand-in for UnityEngine.AssetBundleManifest (the Unity engine is not available here): read
// from the manifest bundle's asset "AssetBundleManifest", a JSON object of bundles by name:
//   { "english": { "hash": "<32 hex digits>", "dependencies": ["fonts"] }, ... }
// (property names ignore case; an optional outer "AssetBundles" object holding that is accepted).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class AssetBundleManifest : Object
    {
        class Info { public Hash128 hash; public List<string> dependencies = new List<string>(); }

        readonly List<string> order = new List<string>();
        readonly Dictionary<string, Info> bundles = new Dictionary<string, Info>();

        AssetBundleManifest() { }

        internal static AssetBundleManifest FromJson(string json)
        {
            JObject root = JObject.Parse(json);
            JToken nested = root.GetValue("AssetBundles", StringComparison.OrdinalIgnoreCase);
            if (nested is JObject) root = (JObject)nested;
            var manifest = new AssetBundleManifest();
            foreach (JProperty p in root.Properties())
            {
                var info = new Info();
                var body = p.Value as JObject;
                if (body != null)
                {
                    JToken hash = body.GetValue("hash", StringComparison.OrdinalIgnoreCase);
                    if (hash != null && hash.Type == JTokenType.String) info.hash = Hash128.Parse((string)hash);
                    var deps = body.GetValue("dependencies", StringComparison.OrdinalIgnoreCase) as JArray;
                    if (deps != null) info.dependencies.AddRange(deps.Select(d => (string)d).Where(d => !string.IsNullOrEmpty(d)));
                }
                if (!manifest.bundles.ContainsKey(p.Name)) manifest.order.Add(p.Name);
                manifest.bundles[p.Name] = info;
            }
            return manifest;
        }

        public string[] GetAllAssetBundles() { return order.ToArray(); }

        /// <summary>The bundle's hash; the invalid all-zero hash for a bundle the manifest lacks.</summary>
        public Hash128 GetAssetBundleHash(string assetBundleName)
        {
            Info info;
            return assetBundleName != null && bundles.TryGetValue(assetBundleName, out info) ? info.hash : new Hash128();
        }

        public string[] GetDirectDependencies(string assetBundleName)
        {
            Info info;
            return assetBundleName != null && bundles.TryGetValue(assetBundleName, out info) ? info.dependencies.ToArray() : new string[0];
        }

        /// <summary>Direct and indirect dependencies, each once, deepest first.</summary>
        public string[] GetAllDependencies(string assetBundleName)
        {
            var result = new List<string>();
            var seen = new HashSet<string> { assetBundleName };
            Collect(assetBundleName, seen, result);
            return result.ToArray();
        }

        void Collect(string bundle, HashSet<string> seen, List<string> result)
        {
            foreach (string dep in GetDirectDependencies(bundle))
            {
                if (!seen.Add(dep)) continue;
                Collect(dep, seen, result);
                result.Add(dep);
            }
        }
    }
}
