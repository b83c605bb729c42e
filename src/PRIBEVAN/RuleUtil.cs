/*
 * Static helpers for rules: fuzzy matching of a name against candidates by edit distance, choosing
 * an override over a template value, mapping a storage format to a file extension, and deriving a
 * rules filename from a type. FindClosestMatch is built on LevenshteinDistance, and the generic
 * GetRuleFilename forwards to the Type overload. No method keeps state between calls.
 */
using System;
using System.Diagnostics;
using PRIBEVAN.Storage;

namespace PRIBEVAN
{
    public class RuleUtil
    {
        public const string DummyPrefix = "Dummy";

        /// <summary>
        /// Calls to this method are compiled only when UNITY_EDITOR is defined. Elsewhere the call
        /// and the evaluation of its arguments are removed.
        /// </summary>
        [Conditional("UNITY_EDITOR")]
        public static void LogMissingRule<TRuleContainer, TRule>(string ruleName)
            where TRuleContainer : GameRules<TRuleContainer>, IRuleManager, new()
            where TRule : class, IStorage
        {
        }

        /// <summary>
        /// Returns the candidate with the smallest edit distance to source, or an empty string when
        /// there are no candidates.
        /// </summary>
        public static string FindClosestMatch(string source, string[] strings)
        {
            if (strings.Length == 0)
            {
                return string.Empty;
            }
            var distances = new System.Collections.Generic.List<int>();
            int minIndex = -1;
            int minDistance = 999999;
            for (int i = 0; i < strings.Length; i++)
            {
                int distance = LevenshteinDistance(strings[i], source);
                // Strict less-than keeps the first of equally close candidates. For example, "cat"
                // against {"cut", "bat"} gives distance 1 for both and returns "cut".
                if (distance < minDistance)
                {
                    minDistance = distance;
                    minIndex = i;
                }
            }

            return strings[minIndex];
        }

        /// <summary>
        /// Dynamic-programming edit distance. Cell [i, j] holds the fewest single-character
        /// insertions, deletions or substitutions that turn the first i characters of string1 into
        /// the first j of string2. "kitten" and "sitting" give 3.
        /// </summary>
        public static int LevenshteinDistance(string string1, string string2)
        {
            var n = string1.Length;
            var m = string2.Length;
            var matrix = new int[n + 1, m + 1];
            
            // An empty string is as far from the other string as that string's length, so these
            // returns skip the matrix entirely.
            if (n == 0)
                return m;

            if (m == 0)
                return n;

            // First column and first row: reaching or leaving an empty prefix costs one edit per
            // character.
            for (var i = 0; i <= n; matrix[i, 0] = i++) ;

            for (var j = 0; j <= m; matrix[0, j] = j++) ;

            for (var i = 1; i <= n; i++)
            {
                for (var j = 1; j <= m; j++)
                {
                    int cost = (string2[j - 1] == string1[i - 1]) ? 0 : 1;

                    // Takes the cheapest of deletion, insertion or substitution, where
                    // substitution is free when the characters match.
                    matrix[i, j] = Math.Min(
                        Math.Min(matrix[i - 1, j] + 1, matrix[i, j - 1] + 1),
                        matrix[i - 1, j - 1] + cost);
                }
            }
            
            return matrix[n, m];
        }

        /// <summary>
        /// The default of T stands for "not set". Param 0 with template 5 returns 5, and param 3
        /// returns 3, so a param deliberately equal to default can never override.
        /// </summary>
        public static T GetOverridenTemplateParameter<T>(T templateParam, T param) where T : struct, IEquatable<T>
        {
            return !param.Equals(default(T)) ? param : templateParam;
        }

        public static string GetStorageFormatExtension(StorageFormat format)
        {
            switch (format)
            {
                case StorageFormat.Json:    return ".json";
                case StorageFormat.Bson:    return ".bson";
                case StorageFormat.Xml:     return ".xml";
                case StorageFormat.Binary:  return ".bytes";
                // An unknown format logs an error but still yields a usable ".txt" extension.
                default:
                    Log.Error("Rule", $"Unrecognised storage format: {format.ToString()}");
                    return ".txt";
            }
        }

        public static string GetRuleFilename<TData>() where TData : class, IStorage
        {
            return GetRuleFilename(typeof(TData));
        }

        /// <summary>
        /// Builds a plural name from the unqualified type name. IGameRule becomes GameRules,
        /// PlayerBase becomes PlayerRules, and Weapon becomes WeaponRules. The two trims are
        /// exclusive: a name whose first character is 'I' keeps any "Base" suffix.
        /// </summary>
        public static string GetRuleFilename(Type type)
        {
            var typename    = type.GetUnqualifiedTypeName();
            // If it is an interface, remove the "I"
            if (typename[0] == 'I')
            {
                typename = typename.Remove(0, 1);
            }
            // Else if this is a base class, remove the "Base" from the end
            else if (typename.EndsWith("Base"))
            {
                typename = typename.Remove(typename.Length - "Base".Length, "Base".Length);
            }
            // Replace swaps every "Rule" in the name, not only the suffix.
            return typename.EndsWith("Rule") ? typename.Replace("Rule", "Rules") : typename + "Rules";
        }
    }
}
