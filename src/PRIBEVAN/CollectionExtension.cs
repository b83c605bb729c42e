using System;
using System.Collections.Generic;
using PRIBEVAN.Storage;
using UnityEngine;

namespace PRIBEVAN
{
    /// <summary>
    /// Helpers for collections, GameObject hierarchies and a few value types.
    /// </summary>
    public static class CollectionExtension
    {
        private const string LogCategory = "Collections";

        #region Collections

        /// <summary>
        /// True when the collection is null or holds no items (lists, arrays, dictionaries).
        /// </summary>
        public static bool IsNullOrEmpty<T>(this ICollection<T> collection)
        {
            return collection == null || collection.Count == 0;
        }

        /// <summary>
        /// True when the sequence is null or yields no items.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> collection)
        {
            if (collection == null)
            {
                return true;
            }

            using (var enumerator = collection.GetEnumerator())
            {
                return !enumerator.MoveNext();
            }
        }

        /// <summary>
        /// Adds the item only when the collection does not already contain it.
        /// </summary>
        public static void AddOrUpdate<T>(this ICollection<T> collection, T item)
        {
            if (!collection.Contains(item))
            {
                collection.Add(item);
            }
        }

        /// <summary>
        /// Sets the value for the key, adding the key when it is missing.
        /// </summary>
        public static void AddOrUpdate<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            dictionary[key] = value;
        }

        /// <summary>
        /// Returns the value for the key, first storing a new TValue when the key is missing.
        /// </summary>
        public static TValue GetOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key) where TValue : new()
        {
            TValue value;
            if (!dictionary.TryGetValue(key, out value))
            {
                value = new TValue();
                dictionary.Add(key, value);
            }
            return value;
        }

        /// <summary>
        /// The first item whose Name equals the given name, or default when there is none (logged
        /// as a warning when log is true).
        /// </summary>
        public static T FindNamed<T>(this IEnumerable<T> collection, string name, bool log = true) where T : INamed
        {
            if (collection != null)
            {
                foreach (var item in collection)
                {
                    if (item != null && string.Equals(item.Name, name, StringComparison.Ordinal))
                    {
                        return item;
                    }
                }
            }

            if (log)
            {
                Log.Warn(LogCategory, "Could not find an item named '" + name + "' in the collection of " + typeof(T).Name);
            }
            return default(T);
        }

        /// <summary>
        /// True when an item with the given name is present.
        /// </summary>
        public static bool ContainsNamed<T>(this IEnumerable<T> collection, string name) where T : INamed
        {
            if (collection == null)
            {
                return false;
            }

            foreach (var item in collection)
            {
                if (item != null && string.Equals(item.Name, name, StringComparison.Ordinal))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The first item whose Category equals the given category, or default when there is none
        /// (logged as a warning when log is true).
        /// </summary>
        public static T FindByCategory<T>(this IEnumerable<T> collection, string category, bool log = true) where T : ICategory
        {
            if (collection != null)
            {
                foreach (var item in collection)
                {
                    if (item != null && string.Equals(item.Category, category, StringComparison.Ordinal))
                    {
                        return item;
                    }
                }
            }

            if (log)
            {
                Log.Warn(LogCategory, "Could not find an item in the category '" + category + "' in the collection of " + typeof(T).Name);
            }
            return default(T);
        }

        /// <summary>
        /// The index of the first entry equal to the item (which may be typed as a base or an
        /// interface of the entries), or -1.
        /// </summary>
        public static int FindIndex<T>(this IList<T> list, object item)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (Equals(list[i], item))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// The first item that is an instance of the given type, or default.
        /// </summary>
        public static T FindFirstOfType<T>(this IEnumerable<T> collection, Type type)
        {
            if (collection == null)
            {
                return default(T);
            }

            foreach (var item in collection)
            {
                if (item != null && type.IsInstanceOfType(item))
                {
                    return item;
                }
            }
            return default(T);
        }

        /// <summary>
        /// True when the list is not null and the index is within its bounds.
        /// </summary>
        public static bool ExistsAt<T>(this IList<T> list, int index)
        {
            return list != null && index >= 0 && index < list.Count;
        }

        /// <summary>
        /// Each item's ToString, in order; null items give null.
        /// </summary>
        public static string[] ToStringArray<T>(this IEnumerable<T> collection)
        {
            var strings = new List<string>();
            foreach (var item in collection)
            {
                strings.Add(item == null ? null : item.ToString());
            }
            return strings.ToArray();
        }

        /// <summary>
        /// The first maxSize items of the array, or the array itself when it is not longer.
        /// </summary>
        public static T[] LimitSize<T>(this T[] array, int maxSize)
        {
            if (array == null || array.Length <= maxSize)
            {
                return array;
            }

            var limited = new T[maxSize];
            Array.Copy(array, limited, maxSize);
            return limited;
        }

        #endregion //Collections

        #region GameObject

        /// <summary>
        /// The object followed by its children, depth first. Without includeInactive only objects
        /// active in the hierarchy are returned; without recursive only direct children are.
        /// </summary>
        public static List<GameObject> GetSelfAndChildren(this GameObject gameObject, bool includeInactive = false, bool recursive = true)
        {
            var result = new List<GameObject>();
            if (includeInactive || gameObject.activeInHierarchy)
            {
                result.Add(gameObject);
            }
            AddChildren(gameObject, result, includeInactive, recursive);
            return result;
        }

        /// <summary>
        /// The direct children of the object, active or not.
        /// </summary>
        public static List<GameObject> GetChildren(this GameObject gameObject)
        {
            var result = new List<GameObject>();
            AddChildren(gameObject, result, true, false);
            return result;
        }

        /// <summary>
        /// The first T found on the direct children of the object (not on the object itself), or
        /// default.
        /// </summary>
        public static T GetComponentInDirectChildren<T>(this GameObject gameObject)
        {
            var transform = gameObject.transform;
            for (int i = 0; i < transform.childCount; i++)
            {
                var component = transform.GetChild(i).gameObject.GetComponent<T>();
                if (component != null)
                {
                    return component;
                }
            }
            return default(T);
        }

        /// <summary>
        /// Creates a new object with the given name as the last child of this one.
        /// </summary>
        public static GameObject AppendChild(this GameObject gameObject, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(gameObject.transform, false);
            return child;
        }

        private static void AddChildren(GameObject gameObject, List<GameObject> result, bool includeInactive, bool recursive)
        {
            var transform = gameObject.transform;
            for (int i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i).gameObject;
                if (!includeInactive && !child.activeInHierarchy)
                {
                    continue;
                }

                result.Add(child);
                if (recursive)
                {
                    AddChildren(child, result, includeInactive, true);
                }
            }
        }

        #endregion //GameObject

        #region Values

        /// <summary>
        /// The squared distance between the two points.
        /// </summary>
        public static float DistanceSquared(this Vector3 position, Vector3 other)
        {
            return (position - other).sqrMagnitude;
        }

        /// <summary>
        /// Adds the increment without going above the limit.
        /// </summary>
        public static float IncrementUntil(this float value, float increment, float limit)
        {
            return Math.Min(value + increment, limit);
        }

        /// <summary>
        /// Subtracts the decrement without going below the limit.
        /// </summary>
        public static float DecrementUntil(this float value, float decrement, float limit)
        {
            return Math.Max(value - decrement, limit);
        }

        #endregion //Values
    }
}
