// Stand-in for UnityEngine.Caching (the Unity engine is not available here): the asset-bundle
// cache is a folder under Application.persistentDataPath, "UnityCache/<bundle name>/<hash>/__data".
// A name may be given as a URL: its last path part is the bundle name, as in Unity.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Caching
    {
        public static bool ready { get { return true; } }

        static string Root { get { return Path.Combine(Application.persistentDataPath, "UnityCache"); } }

        /// <summary>The bundle name a URL or a name stands for: its last path part, without query.</summary>
        internal static string BundleName(string urlOrName)
        {
            if (string.IsNullOrEmpty(urlOrName)) return "";
            string s = urlOrName;
            int cut = s.IndexOfAny(new[] { '?', '#' });
            if (cut >= 0) s = s.Substring(0, cut);
            s = s.TrimEnd('/');
            int slash = s.LastIndexOf('/');
            return slash >= 0 ? s.Substring(slash + 1) : s;
        }

        internal static string DataFile(string urlOrName, Hash128 hash)
        {
            return Path.Combine(Root, BundleName(urlOrName), hash.ToString(), "__data");
        }

        public static bool IsVersionCached(string url, Hash128 hash)
        {
            return hash.isValid && File.Exists(DataFile(url, hash));
        }
        public static bool IsVersionCached(CachedAssetBundle cachedBundle) { return IsVersionCached(cachedBundle.name, cachedBundle.hash); }

        public static bool ClearCache()
        {
            if (Directory.Exists(Root)) Directory.Delete(Root, true);
            return true;
        }

        public static bool ClearCachedVersion(string assetBundleName, Hash128 hash)
        {
            string folder = Path.GetDirectoryName(DataFile(assetBundleName, hash));
            if (!Directory.Exists(folder)) return false;
            Directory.Delete(folder, true);
            return true;
        }

        public static bool ClearOtherCachedVersions(string assetBundleName, Hash128 hash)
        {
            var versions = new List<Hash128>();
            GetCachedVersions(assetBundleName, versions);
            foreach (Hash128 v in versions)
                if (v != hash) ClearCachedVersion(assetBundleName, v);
            return true;
        }

        public static void GetCachedVersions(string assetBundleName, List<Hash128> outCachedVersions)
        {
            if (outCachedVersions == null) throw new ArgumentNullException("outCachedVersions");
            outCachedVersions.Clear();
            string folder = Path.Combine(Root, BundleName(assetBundleName));
            if (!Directory.Exists(folder)) return;
            foreach (string dir in Directory.GetDirectories(folder))
            {
                Hash128 h = Hash128.Parse(Path.GetFileName(dir));
                if (h.isValid && File.Exists(Path.Combine(dir, "__data"))) outCachedVersions.Add(h);
            }
        }
    }
}
