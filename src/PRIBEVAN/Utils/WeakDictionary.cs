/*
 * Maps keys to values held only through WeakReference, so an entry does not keep its value alive.
 * Entries whose target has been collected are removed lazily: Count, NonNullableUnityObjectCount,
 * Contains, GetValue and GetValuesList purge the dead entries they meet. Keys, Remove, CopyTo and
 * enumeration work on the stored references as they are. The backing dictionary is created on
 * first use through ObjectReferences.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PRIBEVAN.Utils
{
    public class WeakDictionary<TKey, TValue> : ICollection, IEnumerable<KeyValuePair<TKey, System.WeakReference>> where TValue : class
    {
        protected Dictionary<TKey, System.WeakReference> _objectReferences;

        protected Dictionary<TKey, System.WeakReference> ObjectReferences
        {
            get { return this._objectReferences = this._objectReferences ?? new Dictionary<TKey, System.WeakReference>(); }
        }

        public TKey[] Keys
        {
            get { return ObjectReferences.Keys.ToArray(); }
        }

        public void ForcedClearMissingValues()
        {
            // Reading both counts first purges entries without a live UnityEngine.Object target
            // and then entries whose target was collected; the count values are thrown away.
            var discard = NonNullableUnityObjectCount;
            discard = Count;
        }

        public int NonNullableUnityObjectCount
        {
            get
            {
                if (ObjectReferences.Count == 0) return 0;
                var keys = Keys;
                // Keys is a copied array, so entries can be removed from the dictionary while
                // looping over it.
                for (int i = keys.Length - 1; i >= 0; i--)
                {
                    Object unused;
                    // Here Object is UnityEngine.Object, so entries pointing at non-Unity objects
                    // are dropped too, and only live Unity objects remain afterwards.
                    if (!IsAliveSafeNonNullUnityObject(ObjectReferences[keys[i]], out unused))
                    {
                        ObjectReferences.Remove(keys[i]);
                    }
                }
                return ObjectReferences.Count;
            }
        }

        public int Count
        {
            get
            {
                if (ObjectReferences.Count == 0) return 0;
                var keys = Keys;
                for (int i = keys.Length - 1; i >= 0; i--)
                {
                    object unused;
                    if (!IsAliveSafe(ObjectReferences[keys[i]], out unused))
                    {
                        ObjectReferences.Remove(keys[i]);
                    }
                }
                return ObjectReferences.Count;
            }
        }

        public bool IsSynchronized
        {
            get { return ((ICollection)ObjectReferences).IsSynchronized; }
        }

        public object SyncRoot
        {
            get { return ((ICollection)ObjectReferences).SyncRoot; }
        }

        public TValue First()
        {
            // GetValuesList walks the keys in reverse, so this returns the value of the live entry
            // reached last in key enumeration order, or null when none is left.
            var values = GetValuesList<TValue>();
            if (values.Count != 0) return values[0];
            return null;
        }

        public void Remove(TKey key)
        {
            var references = ObjectReferences;
            if (!references.ContainsKey(key)) return;

            references.Remove(key);
        }

        public bool Contains(TKey key)
        {
            var references = ObjectReferences;
            if (!references.ContainsKey(key)) return false;

            object unused;
            // A key whose value was collected counts as absent and is removed.
            if (!IsAliveSafe(references[key], out unused))
            {
                references.Remove(key);
                return false;
            }

            return true;
        }

        public bool Contains(TValue value)
        {
            var keys = Keys;
            for (int i = 0; i < keys.Length; i++)
            {
                var reference = ObjectReferences[keys[i]];
                object unused;
                if (IsAliveSafe(reference, out unused))
                {
                    // Values are compared by reference, and the scan stops at the first match, so
                    // dead entries after it stay in place.
                    if (value != reference.Target) continue;
                    return true;
                }

                ObjectReferences.Remove(keys[i]);
            }
            return false;
        }

        public void Add(TKey key, TValue value)
        {
            var references = ObjectReferences;
            if (!references.ContainsKey(key))
            {
                references.Add(key, new System.WeakReference(value));
            }
            else
            {
                // On a duplicate key the earlier reference is kept and an error is logged, even if
                // that reference's target has already been collected.
                Log.Error("Utils", "WeakDictionary already contained an entry for the key: " + key, value as Object);
            }
        }

        public void AddOrUpdate(TKey key, TValue value)
        {
            var references = ObjectReferences;
            if (!references.ContainsKey(key))
            {
                references.Add(key, new System.WeakReference(value));
            }
            else
            {
                references[key] = new System.WeakReference(value);
            }
        }

        public bool TryGetValue(TKey key, out TValue value, bool warnIfCollected = true)
        {
            value = GetValue(key, warnIfCollected);
            // A missing key and a key whose value was collected both give false and a null value.
            return (value != null);
        }

        public TValue GetValue(TKey key, bool warnIfCollected = true)
        {
            var references = ObjectReferences;
            if (references.ContainsKey(key))
            {
                var reference = references[key];
                object tempValue;
                if (IsAliveSafe(reference, out tempValue))
                {
                    return (TValue) reference.Target;
                }

                // make sure we clean up the collected entry
                references.Remove(key);
            }

            return null;
        }

        public IEnumerable GetValues()
        {
            return this.GetValuesList<TValue>();
        }

        public List<T> GetValuesList<T>() where T : class
        {
            var values = new List<T>();
            var references = ObjectReferences;
            if (references.Keys.Count == 0)
            {
                return values;
            }
            var keys = references.Keys.ToList();
            for (var i = keys.Count - 1; i >= 0; i--)
            {
                object unused;
                if (IsAliveSafe(references[keys[i]], out unused))
                {
                    // T must be a type the stored values can be cast to, or this cast throws
                    // InvalidCastException.
                    values.Add((T) references[keys[i]].Target);
                }
                else
                {
                    references.Remove(keys[i]);
                }
            }
            return values;
        }

        public void CopyTo(System.Array array, int index)
        {
            ((ICollection)ObjectReferences).CopyTo(array, index);
        }

        public IEnumerator<KeyValuePair<TKey, System.WeakReference>> GetEnumerator()
        {
            // Enumeration exposes the raw WeakReference pairs, including ones whose target has
            // been collected.
            return ObjectReferences.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private bool IsAliveSafe(System.WeakReference weakRef, out object localStrongRef)
        {
            // Store a strong reference locally to make sure the object isn't cleaned up while we're trying to check it
            localStrongRef = weakRef.Target;

            if (localStrongRef == null)
            {
                return false;
            }

            return true;
        }

        private bool IsAliveSafeNonNullUnityObject(System.WeakReference weakRef, out Object localStrongRef)
        {
            // A target whose ToString returns "null" is treated as dead even though the weak
            // reference still holds it.
            if (weakRef.Target != null && weakRef.Target.ToString() == "null")
            {
                localStrongRef = null;
                return false;
            }

            localStrongRef = weakRef.Target as Object;
            return localStrongRef != null;
        }
    }
}
