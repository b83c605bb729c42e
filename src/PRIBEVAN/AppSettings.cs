/*
 * Stores preferences under keys prefixed with the company and app names, keeping those names in a
 * ScriptableObject asset. The asset is loaded through LoadOrGetCached, and its names are joined
 * once into a static prefix that every qualified key builds on. The generic get, set, has and
 * delete calls add that prefix to the key, choose a typed helper by TPref, and pass the result to
 * TAFileUtils.Instance. Bools are stored as ints, and doubles go through the float slot. Writes
 * are not persisted until Save is called.
 */
using System;
using System.Text;
using _jalbeRen.TACoreUtils.Core;
using _jalbeRen.TACoreUtils.FileUtils;
using UnityEngine;

namespace PRIBEVAN
{
    /// <summary>
    /// Editable settings asset. IsValid reports whether both names have been changed away from
    /// their placeholder constants.
    /// </summary>
    [Serializable]
    public class AppSettings : EditableScriptableObject<AppSettings>, IInitialiseWithArgs, IInitialise, IValid
    {
        /// <summary>
        /// These placeholders are what Reset writes and what IsValid compares against, so changing
        /// them changes which saved assets count as valid.
        /// </summary>
        private const string NoCompanyName = "Lantaro";
        private const string NoAppName = "MyChild";

        public string CompanyName;
        public string AppName;

        /// <summary>
        /// Unity calls Reset when the asset is created or reset in the editor. Initialise also
        /// calls it, so initialising always overwrites both names with the placeholders and logs
        /// the warning.
        /// </summary>
        void Reset()
        {
            CompanyName = NoCompanyName;
            AppName = NoAppName;

            Log.Warn("Settings", $"You need to set the Company and App name in the 'AppSettings' assets. Or your preferences will be incorrectly saved");
        }

        public bool Initialised { get; set; }

        public void Initialise(params object[] args)
        {
            Reset();

            Initialised = true;

            OnInitialise();
        }

        /// <summary>
        /// A null name differs from the constant and passes this check, so only the exact
        /// placeholder strings make the asset invalid.
        /// </summary>
        public bool IsValid()
        {
            return CompanyName != NoCompanyName && AppName != NoAppName;
        }

        public override void OnInitialise()
        {
        }

        /// <summary>
        /// Static cache for "Company.App". It is rebuilt only while it is null or empty, so
        /// renaming the asset afterwards does not change the prefix this getter returns.
        /// </summary>
        private static string _prefPrefix;

        public static string PrefPrefix
        {
            get
            {
                if (string.IsNullOrEmpty(_prefPrefix))
                {
                    var settings = AppSettings.LoadOrGetCached();
                    Log.ErrorIf("Settings", string.IsNullOrEmpty(settings.AppName), "App name is not set! If this is not a new App, contact a developer");
                    Log.ErrorIf("Settings", string.IsNullOrEmpty(settings.CompanyName), "Company name is not set! If this is not a new App, contact a developer");

                    // Both names null points to an asset whose fields were never populated. The
                    // cache is cleared and the load retried once, and the reloaded values are used
                    // even if they are still null.
                    if (settings.AppName == null && settings.CompanyName == null)
                    {
                        Log.Warn(Log.LogVerbosity.INFO, "Settings", "Scriptable object only contained default values and was not initialised correctly. Nulled?");
                        ClearCache();
                        settings = AppSettings.LoadOrGetCached();
                    }
                    // Example: CompanyName "Studio" and AppName "Game" give the prefix
                    // "Studio.Game".
                    var prefPrefix = new StringBuilder(settings.CompanyName);
                    prefPrefix.Append(".");
                    prefPrefix.Append(settings.AppName);
                    _prefPrefix = prefPrefix.ToString();
                }
                return _prefPrefix;
            }
        }

        /// <summary>
        /// Appends the caller's name to the cached prefix with a dot, so "Volume" becomes
        /// "Studio.Game.Volume". Calling this triggers the asset load on first use.
        /// </summary>
        public static string GetFullPrefName(string pref)
        {
            var fullPrefKey = new StringBuilder(PrefPrefix);

            fullPrefKey.Append(".");

            fullPrefKey.Append(pref);

            return fullPrefKey.ToString();
        }
        
        /// <summary>
        /// Reads the key exactly as given, with no prefix, choosing a typed helper by TPref and
        /// converting the result back through Convert.ChangeType. An empty name, or a type other
        /// than string, bool, int, float or double, returns default(TPref) rather than
        /// defaultValue.
        /// </summary>
        public static TPref GetUnqualifiedPlayerPref<TPref>(string pref, TPref defaultValue = default) where TPref : IConvertible
        {
            if (string.IsNullOrEmpty(pref))
            {
                Log.Error("AppSettings", "Preference name was null");
                return default;
            }

            if (typeof(TPref) == typeof(string))
            {
                return (TPref)Convert.ChangeType(GetPlayerStringPref(pref, (string)Convert.ChangeType(defaultValue, typeof(TPref))), typeof(TPref));
            }

            if (typeof(TPref) == typeof(bool))
            {
                return (TPref)Convert.ChangeType(GetPlayerBoolPref(pref, (bool)Convert.ChangeType(defaultValue, typeof(TPref))), typeof(TPref));
            }

            if (typeof(TPref) == typeof(int))
            {
                return (TPref)Convert.ChangeType(GetPlayerIntPref(pref, (int)Convert.ChangeType(defaultValue, typeof(TPref))), typeof(TPref));
            }

            if (typeof(TPref) == typeof(float))
            {
                return (TPref)Convert.ChangeType(GetPlayerFloatPref(pref, (float)Convert.ChangeType(defaultValue, typeof(TPref))), typeof(TPref));
            }

            if (typeof(TPref) == typeof(double))
            {
                // A double is read through the float slot, so the default is narrowed to float and
                // the result keeps only float precision.
                return (TPref)Convert.ChangeType(GetPlayerFloatPref(pref, (float)(double)Convert.ChangeType(defaultValue, typeof(TPref))), typeof(TPref));
            }

            Log.Error("AppSettings", $"Could not type-cast pref '{pref}' type was: '{typeof(TPref)}'. Supported types are string, int and bool");

            return default;        
        }

        /// <summary>
        /// Reads the prefixed key. With checkUnqualifiedFallback set and no prefixed key present,
        /// it reads the raw key instead, which lets values stored under unprefixed names still be
        /// found.
        /// </summary>
        public static TPref GetPlayerPref<TPref>(string pref, TPref defaultValue = default, bool checkUnqualifiedFallback = false) where TPref : IConvertible
        {
            if (string.IsNullOrEmpty(pref))
            {
                Log.Error("AppSettings", "Preference name was null");
                return default;
            }

            // HasPlayerKey is called here without its own fallback flag, so it tests only the
            // prefixed key.
            if (checkUnqualifiedFallback && !HasPlayerKey(pref))
            {
                return GetUnqualifiedPlayerPref(pref, defaultValue);
            }

            pref = GetFullPrefName(pref);

            return GetUnqualifiedPlayerPref(pref, defaultValue);
        }

        /// <summary>
        /// Always writes to the prefixed key, choosing the typed setter by TPref. Nothing here
        /// persists the value; Save must be called for that.
        /// </summary>
        public static void SetPlayerPref<TPref>(string pref, TPref value) where TPref : IConvertible
        {
            if (string.IsNullOrEmpty(pref))
            {
                Log.Error("AppSettings", "Preference name was null");
                return;
            }

            pref = GetFullPrefName(pref);

            if (typeof(TPref) == typeof(string))
            {
                SetPlayerStringPref(pref, (string)Convert.ChangeType(value, typeof(TPref)));
                return;
            }

            if (typeof(TPref) == typeof(bool))
            {
                SetPlayerBoolPref(pref, (bool)Convert.ChangeType(value, typeof(TPref)));
                return;
            }

            if (typeof(TPref) == typeof(int))
            {
                SetPlayerIntPref(pref, (int)Convert.ChangeType(value, typeof(TPref)));
                return;
            }

            if (typeof(TPref) == typeof(float))
            {
                SetPlayerFloatPref(pref, (float)Convert.ChangeType(value, typeof(TPref)));
                return;
            }

            if (typeof(TPref) == typeof(double))
            {
                // Doubles are narrowed to float before storage, matching the float read path in
                // GetUnqualifiedPlayerPref.
                SetPlayerFloatPref(pref, (float)(double)Convert.ChangeType(value, typeof(TPref)));
                return;
            }
            SetPlayerFloatPref(pref, (int)Convert.ChangeType(value, typeof(TPref)));

            Log.Error("AppSettings", $"Could not type-cast pref '{pref}' type was: '{typeof(TPref)}'. Supported types are string, int and bool");
        }
        
        private static bool HasUnqualifiedPlayerKey(string pref)
        {
            return TAFileUtils.Instance.HasKey(pref);
        }

        /// <summary>
        /// Tests the prefixed key first. Only when it is missing and checkUnqualifiedFallback is
        /// set does it test the raw key.
        /// </summary>
        public static bool HasPlayerKey(string pref, bool checkUnqualifiedFallback = false)
        {
            if (string.IsNullOrEmpty(pref))
            {
                Log.Error("AppSettings", "Preference name was null");
                return false;
            }

            var fullPref = GetFullPrefName(pref);
            var hasPlayerKey = false;

            
            hasPlayerKey = TAFileUtils.Instance.HasKey(fullPref);

            if (!hasPlayerKey && checkUnqualifiedFallback)
            {
                return HasUnqualifiedPlayerKey(pref);
            }

            return hasPlayerKey;
        }

        private static void DeleteUnqualifiedPlayerKey(string pref)
        {
            TAFileUtils.Instance.DeleteKey(pref);
        }

        /// <summary>
        /// Always deletes the prefixed key. With checkUnqualifiedFallback set it also deletes the
        /// raw key, whether or not the prefixed one existed.
        /// </summary>
        public static void DeletePlayerKey(string pref, bool checkUnqualifiedFallback = false)
        {
            if (string.IsNullOrEmpty(pref))
            {
                Log.Error("AppSettings", $"Preference name was null");
                return;
            }

            var fullPref = GetFullPrefName(pref);

            TAFileUtils.Instance.DeleteKey(fullPref);

            if (checkUnqualifiedFallback)
            {
                DeleteUnqualifiedPlayerKey(pref);
            }
        }

        /// <summary>
        /// The only call in this class that asks TAFileUtils to persist; none of the set or delete
        /// methods call it.
        /// </summary>
        public static void Save()
        {
            TAFileUtils.Instance.Save();
        }

        static string GetPlayerStringPref(string pref, string defaultValue)
        {
            return TAFileUtils.Instance.GetString(pref, defaultValue);
        }

        /// <summary>
        /// Bools are stored as 1 or 0. Only a stored 1 reads as true, so any other int under the
        /// key, such as 2, reads as false.
        /// </summary>
        static bool GetPlayerBoolPref(string pref, bool defaultValue)
        {
            return TAFileUtils.Instance.GetInt(pref, defaultValue ? 1 : 0) == 1 ? true : false;
        }

        static int GetPlayerIntPref(string pref, int defaultValue)
        {
            return TAFileUtils.Instance.GetInt(pref, defaultValue);
        }

        static float GetPlayerFloatPref(string pref, float defaultValue)
        {
            return TAFileUtils.Instance.GetFloat(pref, defaultValue);
        }

        static void SetPlayerStringPref(string pref, string value)
        {
            TAFileUtils.Instance.SetString(pref, value);
        }

        static void SetPlayerBoolPref(string pref, bool value)
        {
            TAFileUtils.Instance.SetInt(pref, value ? 1 : 0);
        }

        static void SetPlayerIntPref(string pref, int value)
        {
            TAFileUtils.Instance.SetInt(pref, value);
        }

        static void SetPlayerFloatPref(string pref, float value)
        {
            TAFileUtils.Instance.SetFloat(pref, value);
        }
    }
}
