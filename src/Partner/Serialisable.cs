using System;
using UnityEngine;

namespace Partner
{
    /// <summary>
    /// Utility class for dealing with instance serialisation
    /// </summary>
    public static class Serialisable
    {
        /// <summary>
        /// Only the first occurrence of this separator splits prefix from unique part, so prefixes
        /// must not contain it.
        /// </summary>
        public const string SeperatorChars = "_";

        /// <summary>
        /// Format that every instance persistent id should be in
        ///
        /// Format: {ReadablePrefix}_{GUID}
        /// </summary>
        public const string GUIDFormat = "{0}" + SeperatorChars + "{1}";

        /// <summary>
        /// Generates a new globally unique identifier (GUID) for
        /// some serialisableObj within some gameObject instance
        ///
        /// Preferably pass a unique ID in serialisableObj.PersistantInstanceID
        /// and otherwise pass whatever, since this API will generate a unique
        /// hierarchy-dependent ID.
        /// </summary>
        /// <param name="serialisableObj">Obj to generate guid for</param>
        /// <param name="owner">Owner of that object</param>
        /// <returns>A globally unique string</returns>
        public static string NewGUID(ISerialisable serialisableObj, MonoBehaviour owner)
        {
            // Only the readable prefix of an existing ID survives; its unique part is always
            // regenerated below.
            string id = serialisableObj.PersistantInstanceID;

            // A null ID throws inside IsGUID rather than falling through to generation.
            if (!IsGUID(id)) // Then we must generate one:
            {
                // Generate a unique ID that is hierarchy
                id = owner.gameObject.name + ":" + owner.GetType().Name;
            }
            
            return GetGUIDString(id);
        }

        /// <summary>
        /// Returns a valid Serialisable.GUIDFormat representing
        /// a serialisable unique id if passed a string concatenation of
        /// a format that does not match GUIDFormat, since the result will be:
        ///
        /// {readablePrefix}_{uniqueid}
        /// </summary>
        /// <param name="readablePrefix"></param>
        /// <returns></returns>
        private static string GetGUIDString(string readablePrefix)
        {
            // "Door_abc" is reduced to "Door" and then formatted again, giving "Door_" followed by
            // a fresh Guid. The recursion stops once the prefix has no separator.
            if (IsGUID(readablePrefix))
            {
                return GetGUIDString(readablePrefix.Substring(0, readablePrefix.IndexOf(SeperatorChars)));
            }

            return string.Format(GUIDFormat, readablePrefix, Guid.NewGuid());
        }

        /// <summary>
        /// Checks if some string format <paramref name="str"/> is
        /// a valid unique id based on <see cref="GUIDFormat"/>
        /// </summary>
        /// <param name="str">String to check format of</param>
        /// <returns>If possible GUID</returns>
        public static bool IsGUID(string str)
        {
            // "Door" is false, and "Door_" is false because nothing follows the separator.
            if (!str.Contains(SeperatorChars))
                return false;

            if (string.IsNullOrEmpty(str.Remove(0, str.IndexOf(SeperatorChars) + 1)))
                return false;

            return true;
        }
    }
}
