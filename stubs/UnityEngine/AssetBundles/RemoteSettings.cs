// Stand-in for UnityEngine.RemoteSettings (the Unity engine is not available here): there is no
// settings server; the host gives the values with SetStandInValues, and Updated is raised on the
// next frame, as when a fetch completes. Values are cleared when the world is reset.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();
        public static event UpdatedEventHandler Updated;

        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        static RemoteSettings() { UnityStandIn.WorldReset += () => values.Clear(); }

        /// <summary>Stand-in only: the values the settings server holds (replacing earlier ones);
        /// Updated is raised on the next frame.</summary>
        public static void SetStandInValues(IDictionary<string, object> newValues)
        {
            values.Clear();
            if (newValues != null) foreach (var pair in newValues) values[pair.Key] = pair.Value;
            var fetch = new AsyncOperation();
            fetch.completed += op => { if (Updated != null) Updated(); };
            UnityStandIn.AddOperation(fetch);
        }

        public static bool HasKey(string key) { return key != null && values.ContainsKey(key); }

        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            object v;
            if (key == null || !values.TryGetValue(key, out v) || v == null) return defaultValue;
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            object v;
            if (key == null || !values.TryGetValue(key, out v) || v == null) return defaultValue;
            try { return Convert.ToInt32(v, CultureInfo.InvariantCulture); } catch (Exception) { return defaultValue; }
        }

        public static bool GetBool(string key) { return GetBool(key, false); }
        public static bool GetBool(string key, bool defaultValue)
        {
            object v;
            if (key == null || !values.TryGetValue(key, out v) || v == null) return defaultValue;
            try { return Convert.ToBoolean(v, CultureInfo.InvariantCulture); } catch (Exception) { return defaultValue; }
        }
    }
}
