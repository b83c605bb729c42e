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

        public static string GetString(string key, string defaultValue)
        {
            object v;
            if (key == null || !values.TryGetValue(key, out v) || v == null) return defaultValue;
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }
    }
}
