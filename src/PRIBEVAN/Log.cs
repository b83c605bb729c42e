/*
 * A static logging front end over UnityEngine.Debug. It prefixes messages with an optional
 * timestamp and an upper-cased category, filters info and warning calls through a verbosity flag
 * mask, and can collapse repeated messages by id. Methods marked Conditional are dropped at the
 * call site unless the calling code defines DEVELOPMENT_BUILD or UNITY_EDITOR, or UNITY_EDITOR
 * alone for the Editor and Break helpers. Warn, Error and InfoRelease stay in every build. A
 * lazily created private instance hooks Application.logMessageReceived so that logged exceptions
 * are passed to Remote.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

namespace PRIBEVAN
{
    /*
    *  @class      Log
    *  @description  Console Log wrapper intended for debugging purposes
    */

    public class Log
    {
        /// <summary>
        /// These strings match the symbols named in the Conditional attributes below.
        /// </summary>
        public const string BETA = "BETA";
        public const string DEVELOPMENT_BUILD = "DEVELOPMENT_BUILD";
        public const string UNITY_EDITOR = "UNITY_EDITOR";
        public const string Property = "Property";

        /// <summary>
        /// Used for the one extra line emitted the second time an id reaches WarnOnce or ErrorOnce.
        /// Id "save" with message "Disk full" gives "[Multiple: save] Disk full".
        /// </summary>
        public static readonly string MultipleCallsFormat = "[Multiple: {0}] {1}";
        private static bool UseTimestampPrefix = true;
        private static bool WillBreakOnException = false;
        /// <summary>
        /// Mask of the levels allowed through. Nothing in this class assigns it, so it stays INFO.
        /// </summary>
        private static LogVerbosity _logVerbosityLevelFilter = LogVerbosity.INFO;
        public enum Category
        {
            GAME,
            ACHIEVEMENT,
            AI,
            BILLING,
            BUNDLE,
            CAMERA,
            EDITOR,
            GOAL,
            MULTIPLAYER,
            NETWORK,
            PLUGIN,
            RULES,
            STATE,
            SCENE,
            SCENESERVICE,
            STORAGE,
            TRIGGERABLE,
            UI
        }

        /// <summary>
        /// Flag values: INFO = 1, DEBUG = 2, TRACE = 4, TESTING = 3, ALL = 7.
        /// </summary>
        [System.Flags]
        public enum LogVerbosity
        {
            NONE        = 0,
            INFO        = 1 << 0,
            DEBUG       = 1 << 1,
            TRACE       = 1 << 2,
            TESTING     = INFO | DEBUG,
            ALL         = INFO | DEBUG | TRACE
        }

        public enum RemoteMessageType
        {
            Log,
            Warn,
            Error,
            Exception
        }

        public static bool UseTimeStamp
        {
            get { return UseTimestampPrefix; }
            set { UseTimestampPrefix = value; }
        }

        public static bool BreakOnException
        {
            get { return WillBreakOnException; }
            set { WillBreakOnException = value; }
        }

        private static bool IsVerbosityLevelMet(LogVerbosity verbosity)
        {
            // This is an "if this flag is set" check
            return ((verbosity & _logVerbosityLevelFilter) == verbosity);
        }

        public static void ResetLog()
        {
            // Creates the instance on first use. Otherwise it re-runs OnInitialise, which zeroes
            // the time-slice counter and re-hooks the exception handler; the once-per-id counters
            // are left untouched.
            Instance.OnInitialise();
        }

        private static string GetTimeStampPrefix()
        {
            // An elapsed time of 12.34567 seconds gives "12.3457 ". With timestamps off the prefix
            // is empty.
            return UseTimestampPrefix ? Time.realtimeSinceStartup.ToString(".0000") + " " : string.Empty;
        }

        private static string GetPrefix(string category)
        {
            // Category "ui" at 12.34567 seconds gives "12.3457 UI: ". A null category throws from
            // ToUpper.
            return GetTimeStampPrefix() + category.ToUpper() + ": ";
        }

        /// <summary>
        /// Per-id occurrence counts for the Once variants. They live for the whole process, and
        /// nothing in this class clears them.
        /// </summary>
        private static Dictionary<string, int> LogOnceIDCounts = new Dictionary<string, int>();
        private static Dictionary<string, int> WarnOnceIDCounts = new Dictionary<string, int>();
        private static Dictionary<string, int> ErrorOnceIDCounts = new Dictionary<string, int>();

        private static Dictionary<string, string> _visualLogs;

        public static Dictionary<string, string> VisualLogs
        {
            // Created on first access, so callers never see null.
            get { return _visualLogs ?? (_visualLogs = new Dictionary<string, string>()); }
        }

        private static LogVerbosity VerifiedVerbosity(LogVerbosity verbosity)
        {
            // If no flags are set, we assume that the debug level
            if (verbosity == LogVerbosity.NONE || verbosity == LogVerbosity.ALL)
            {
                return LogVerbosity.DEBUG;
            }

            return verbosity;
        }

        /*
        * @function         Visual
        * Creates a unique entry, overrides previous key entries.
        * @example          Good for displaying changing variables.
        * Log.Visual("AuthToken", AppHelper.Instance.Player.authToken);
        */

        [Conditional("DEVELOPMENT_BUILD")]
        [Conditional("UNITY_EDITOR")]
        public static void Visual(string key, string message)
        {
            // Only stores the pair; nothing is written to the Unity console here.
            VisualLogs.AddOrUpdate(key, message);
        }

        [Conditional("DEVELOPMENT_BUILD")]
        [Conditional("UNITY_EDITOR")]
        public static void Info(string message, Object context = null)
        {
            Info(Category.GAME.ToString(), message, context);
        }

        /*
        * @function     Info Release
        * @description
        * This is a harmful log that is executed always. That means there should never be too many.
        * The Log Verbosity helps reduce the amount of spam in the editor.
        * @example
        * Log.Info("Category", "This is an informative message.");
        * Log.Info("Category", "This is an informative message.", context);
        */

        public static void InfoRelease(LogVerbosity verbosity, string category, string message,  Object context = null)
        {
            // Not Conditional, so this runs in release builds too. It is still filtered: with the
            // filter at INFO, only INFO requests print.
            verbosity = VerifiedVerbosity(verbosity);

            if (IsVerbosityLevelMet(verbosity))
            {
                UnityEngine.Debug.Log(GetPrefix(category) + message, context);
            }
        }

        [Conditional("DEVELOPMENT_BUILD")]
        [Conditional("UNITY_EDITOR")]
        public static void Info(LogVerbosity verbosity, string message, Object context = null)
        {
            Info(Category.GAME.ToString(), message, context);
        }

        [Conditional("DEVELOPMENT_BUILD")]
        [Conditional("UNITY_EDITOR")]
        public static void Info(string category, string message, Object context = null)
        {
        }

        [Conditional("DEVELOPMENT_BUILD")]
        [Conditional("UNITY_EDITOR")]
        public static void Info(LogVerbosity verbosity, string category, string message, Object context = null)
        {
            // Same filtering as InfoRelease, but calls exist only in development or editor builds.
            verbosity = VerifiedVerbosity(verbosity);

            if (IsVerbosityLevelMet(verbosity))
            {
                UnityEngine.Debug.Log(GetPrefix(category) + message, context);
            }
        }

        /*
        * Log.Info("Category", true, "This is an informative message.");
        * Log.Info("Category", false, "This is an informative message, containing some object details.");
        */

        [Conditional("DEVELOPMENT_BUILD")]
        [Conditional("UNITY_EDITOR")]
        public static void InfoIf(string category, bool condition, string message, Object context = null)
        {
        }

        [Conditional("DEVELOPMENT_BUILD")]
        [Conditional("UNITY_EDITOR")]
        public static void InfoOnce(LogVerbosity verbosity, string category, string message, Object context = null)
        {
        }

        [Conditional("DEVELOPMENT_BUILD")]
        [Conditional("UNITY_EDITOR")]
        public static void InfoOnce(string category, string message, Object context = null)
        {
        }

        /*
        * @function         InfoOnce
        * @description      Useful when displaying something that wouldn't be too spammy
        * if it were shown once, like the start of a coroutine.
        * @example
        * Log.Info("Category", "This is an informative message.");
        * Log.Info("Category", "This is an informative message, containing some object details.", context);
        */

        [Conditional("DEVELOPMENT_BUILD")]
        [Conditional("UNITY_EDITOR")]
        public static void InfoOnce(string category, string id, string message, Object context = null)
        {
        }

        [Conditional("DEVELOPMENT_BUILD")]
        [Conditional("UNITY_EDITOR")]
        public static void InfoOnce(LogVerbosity verbosity, string category, string id, string message, Object context = null)
        {
            verbosity = VerifiedVerbosity(verbosity);

            // Filtered calls return before touching the counter, so they never count toward an id.
            if (IsVerbosityLevelMet(verbosity))
            {
                // The first call for an id prints. Later calls only raise the count, with no extra
                // line, unlike WarnOnce and ErrorOnce.
                if (!LogOnceIDCounts.ContainsKey(id))
                {
                    LogOnceIDCounts.Add(id, 1);
                    UnityEngine.Debug.Log(GetPrefix(category) + message, context);
                }
                else
                {
                    int occurences = LogOnceIDCounts[id];
                    LogOnceIDCounts[id] = occurences + 1;
                }
            }
        }

        public static void Warn(string message, Object context = null)
        {
            var c = Category.GAME.ToString();
            Warn(LogVerbosity.DEBUG, GetPrefix(c) + message, context);
        }

        /// <summary>
        /// Exists only in editor builds; the plain Warn overloads remain in every build.
        /// </summary>
        [Conditional("UNITY_EDITOR")]
        public static void WarnEditor(string message, Object context = null)
        {
            string c = Category.GAME.ToString();
            Warn(LogVerbosity.DEBUG, GetPrefix(c) + message, context);
        }

        public static void Warn(LogVerbosity verbosity, string message, Object context = null)
        {
            string c = Category.GAME.ToString();
            Warn(verbosity, GetPrefix(c), message, context);
        }

        [Conditional("UNITY_EDITOR")]
        public static void WarnEditor(LogVerbosity verbosity, string message, Object context = null)
        {
            var c = Category.GAME.ToString();
            Warn(verbosity, GetPrefix(c), message, context);
        }

        public static void Warn(string category, string message, Object context = null)
        {
            // Defaults to DEBUG. With the filter at INFO, 2 & 1 = 0, so WarnInternal rejects it.
            Warn(LogVerbosity.DEBUG, category, message, context);
        }

        [Conditional("UNITY_EDITOR")]
        public static void WarnEditor(string category, string message, Object context = null)
        {
            Warn(LogVerbosity.DEBUG, category, message, context);
        }

        public static void Warn(LogVerbosity verbosity, string category, string message, Object context = null)
        {
            WarnInternal(verbosity, category, message, context);
        }

        [Conditional("UNITY_EDITOR")]
        public static void WarnEditor(LogVerbosity verbosity, string category, string message, Object context = null)
        {
            WarnInternal(verbosity, category, message, context);
        }

        /// <summary>
        /// Every Warn and WarnEditor overload ends here: normalise the level, test it against the
        /// filter, then call LogWarning with the prefix.
        /// </summary>
        private static void WarnInternal(LogVerbosity verbosity, string category, string message, Object context = null)
        {
            verbosity = VerifiedVerbosity(verbosity);

            if (IsVerbosityLevelMet(verbosity))
            {
                UnityEngine.Debug.LogWarning(GetPrefix(category) + message, context);
            }
        }

        /*
        * @function         WarnNullRef(obj
        * @description      Full message "Null Ref obj.", outputs a warning on a null reference
        * to an object.
        */

        [Conditional("DEVELOPMENT_BUILD")]
        [Conditional("UNITY_EDITOR")]
        public static void WarnNullRef(string category, string parameter, Object context = null)
        {
            // Parameter "target" produces "Null Ref target.".
            Warn(LogVerbosity.DEBUG, category, "Null Ref " + parameter + ".", context);
        }

        [Conditional("DEVELOPMENT_BUILD")]
        [Conditional("UNITY_EDITOR")]
        public static void WarnNullRef(LogVerbosity verbosity, string category, string parameter, Object context = null)
        {
            Warn(verbosity, category, "Null Ref " + parameter + ".", context);
        }

        [Conditional("DEVELOPMENT_BUILD")]
        [Conditional("UNITY_EDITOR")]
        public static void WarnIfNullRef(string category, Object referenceObj, Object context = null)
        {
            // Unity's overloaded == also treats destroyed objects as null, so a destroyed
            // reference triggers the warning too.
            if (referenceObj == null)
            {
                Warn(LogVerbosity.DEBUG, category, "Null Ref.", context);
            }
        }

        [Conditional("DEVELOPMENT_BUILD")]
        [Conditional("UNITY_EDITOR")]
        public static void WarnIfNullRef(LogVerbosity verbosity, string category, Object referenceObj, Object context = null)
        {
            if (referenceObj == null)
            {
                Warn(verbosity, category, "Null Ref.", context);
            }
        }

        [Conditional("DEVELOPMENT_BUILD")]
        [Conditional("UNITY_EDITOR")]
        public static void WarnIf(string category, bool condition, string message, Object context = null)
        {
            if (condition)
                Warn(LogVerbosity.DEBUG, category, message, context);
        }

        [Conditional("DEVELOPMENT_BUILD")]
        [Conditional("UNITY_EDITOR")]
        public static void WarnIf(LogVerbosity verbosity, string category, bool condition, string message, Object context = null)
        {
            if (condition)
                Warn(verbosity, category, message, context);
        }

        [Conditional("DEVELOPMENT_BUILD")]
        [Conditional("UNITY_EDITOR")]
        public static void WarnOnce(string category, string message, Object context = null)
        {
        }

        [Conditional("DEVELOPMENT_BUILD")]
        [Conditional("UNITY_EDITOR")]
        public static void WarnOnce(LogVerbosity verbosity, string category, string message, Object context = null)
        {
        }

        /*
        * @function     WarnOnce
        * @description  Duplicate message warnings or errors are a non issue, so OnlyOnce
        * is added for convenience.
        */

        [Conditional("DEVELOPMENT_BUILD")]
        [Conditional("UNITY_EDITOR")]
        public static void WarnOnce(string category, string id, string message, Object context = null)
        {
        }

        [Conditional("DEVELOPMENT_BUILD")]
        [Conditional("UNITY_EDITOR")]
        public static void WarnOnce(LogVerbosity verbosity, string category, string id, string message, Object context = null)
        {
            // Filtering comes first, so suppressed calls leave the counter alone.
            verbosity = VerifiedVerbosity(verbosity);

            if (!IsVerbosityLevelMet(verbosity))
            {
                return;
            }

            // Look for first occurence of IDs - should be unique
            if (!WarnOnceIDCounts.ContainsKey(id))
            {
                // Sequence for one id: the first call prints the message and sets the count to 1.
                WarnOnceIDCounts.Add(id, 1);

                // Unique Warnings Only Once
                if (IsVerbosityLevelMet(verbosity))
                {
                    Warn(verbosity, category, message, context);
                }

                return;
            }
            else
            {
                // The second call prints one "[Multiple: id] message" line and raises the count to
                // 2. The third call and later only raise the count.
                if (WarnOnceIDCounts[id] == 1)
                {
                    Warn(verbosity, category, string.Format(MultipleCallsFormat, id, message), context);
                }

                WarnOnceIDCounts[id]++;
            }
        }

        public static void Remote(RemoteMessageType type, string message, object obj = null)
        {
        }

        public static void Remote(RemoteMessageType type, params KeyValuePair<string, object>[] keypairs)
        {
        }

        public string _lastException;

        public static void Error(string message, Object context = null)
        {
            Error(GetPrefix(System.Enum.GetName(typeof(Category), Category.GAME)), message, context);
        }

        public static void Error(string category, string message, Object context = null)
        {
            // Calls LogError directly: there is no verbosity check and no Conditional attribute,
            // so errors appear in every build.
            UnityEngine.Debug.LogError(GetPrefix(category) + message, context);
        }

        public static void ErrorNullRef(string category, string parameter, Object context = null)
        {
            Error(category, "Null Ref " + parameter + ".", context);
        }

        // Logs an error if referenceObj is null
        public static void ErrorIfNullRef(string category, Object referenceObj, Object context = null)
        {
            if (referenceObj == null)
            {
                // As with WarnIfNullRef, a destroyed Unity object also compares equal to null.
                Error(category, "Null Ref.", context);
            }
        }

        public static void ErrorIf(string category, bool condition, string message, Object context = null)
        {
            if (condition)
                Error(category, message, context);
        }

        public static void ErrorOnce(string category, string message, Object context = null)
        {
            // Derives the id from the hash of category plus message, so a repeated pair shares one
            // counter within a run. String hashes are not guaranteed to match across runs.
            ErrorOnce(category, (category + message).GetHashCode().ToString(), message, null);
        }

        public static void ErrorOnce(string category, string id, string message, Object context = null)
        {
            // Look for first occurence of IDs - should be unique
            if (!ErrorOnceIDCounts.ContainsKey(id))
            {
                // First call of "Error Once".
                ErrorOnceIDCounts.Add(id, 1);
                Error(category, message, context);
            }
            else
            {
                // Same pattern as WarnOnce: the first call prints, the second prints the
                // "[Multiple: …]" line once, and later calls only count.
                if (ErrorOnceIDCounts[id] == 1)
                {
                    Error(category, string.Format(Log.MultipleCallsFormat, id, message), context);
                }

                ErrorOnceIDCounts[id]++;
            }
        }

        [Conditional("DEVELOPMENT_BUILD")]
        public static void Assert(bool isConditionTrue, string category, string message, Object context = null)
        {
        }

        [Conditional("UNITY_EDITOR")]
        public static void Break(string category, string message, Object context = null)
        {
            Warn("Application", "Breaking... " + message, context);
            // Debug.Break pauses the editor's play mode; the warning above is logged first.
            UnityEngine.Debug.Break();
        }

        [Conditional("UNITY_EDITOR")]
        public static void BreakIf(bool isConditionTrue, string category, string message, Object context = null)
        {
            if (isConditionTrue)
            {
                Warn("Application", "Breaking... " + message, context);
                UnityEngine.Debug.Break();
            }
        }

        private static Log _instance;

        /// <summary>
        /// Created and initialised once, on first access through ResetLog.
        /// </summary>
        private static Log Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Log();
                    _instance.OnInitialise();
                }

                return _instance;
            }
        }

        private const int _timeSliceInterval = 100;
        private static int _timeSince;

        private void OnTimeSlice()
        {

        }

        private void OnPlaymodeChanged()
        {
            OnInitialise();
        }

        private void OnInitialise()
        {
            _timeSince = 0;

            // Removing before adding keeps exactly one subscription, even when OnInitialise runs
            // again through ResetLog or OnPlaymodeChanged.
            Application.logMessageReceived -= ExceptionHandler;
            Application.logMessageReceived += ExceptionHandler;
        }

        private void ExceptionHandler(string logString, string stackTrace, LogType type)
        {
            // Only entries of type Exception are forwarded. The stack trace is passed as Remote's
            // object argument.
            if (type != LogType.Exception) return;

            Remote(RemoteMessageType.Exception, logString, stackTrace);
        }

        private void UpdateHandler()
        {
            _timeSince++;

            // Because the test is "greater than 100", OnTimeSlice fires on every 101st call: the
            // counter reaches 101, fires, and resets to 0.
            if (_timeSince > _timeSliceInterval)
            {
                _timeSince = 0;
                OnTimeSlice();
            }
        }
    }
}
