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
    }
}
