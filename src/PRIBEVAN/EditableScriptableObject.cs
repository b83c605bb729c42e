/*
 * Loads a ScriptableObject asset of type T from Resources and keeps it in a static cache keyed by
 * path, so later calls return the same instance. With no path given, the type's unqualified name
 * is used as the Resources path. A static field in a generic class exists once per closed type, so
 * classes with different T do not share cache entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;


namespace PRIBEVAN
{
    public class EditableScriptableObject<T> : ScriptableObject where T : ScriptableObject, IInitialise
    {
        private static Dictionary<string, ScriptableObject> _cache;
        protected static Dictionary<string, ScriptableObject> Cache
        {
            get
            {
                if (_cache == null)
                {
                    _cache = new Dictionary<string, ScriptableObject>();
                }
                return _cache;
            }
        }

        protected static void ClearCache()
        {
            Cache.Clear();
        }

        public virtual void OnInitialise()
        {
        }

        public static T LoadOrGetCached(string resourcePath = null)
        {
            string loadPath = resourcePath;

            if (string.IsNullOrEmpty(loadPath))
            {
                loadPath = TypeUtil.GetUnqualifiedTypeName<T>();
            }

            // A cached entry that compares equal to null, such as a destroyed asset, is skipped
            // and the asset is loaded again.
            if (Cache.ContainsKey(loadPath) && Cache[loadPath] != null)
            {
                return (T)Cache[loadPath];
            }

            T asset = Resources.Load<T>(loadPath);

            if (asset != null)
            {
                Cache.AddOrUpdate(loadPath, asset);
                return asset;
            }
            
            Log.Warn("ScriptableObject", "'" + loadPath + "' does not exist locally.");
            return null;
        }

        private static string GetAssetPath(string resourcePath)
        {
            return "Assets/Resources/" + resourcePath + ".asset";
        }
    }
}
