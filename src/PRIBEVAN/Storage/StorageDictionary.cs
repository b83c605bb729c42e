using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIBEVAN.Storage
{
    /// <summary>
    /// A rule collection keyed by rule name; it is written and read as one JSON object whose
    /// members are the rules. Processing steps are handed on to every entry.
    /// </summary>
    public class StorageDictionary<TData> : Dictionary<string, TData>, IStorageCollection<TData>
        where TData : class, IStorage
    {
        public string[] GetNames()
        {
            return Keys.ToArray();
        }

        /// <summary>
        /// Names in ordinal order, so the order does not depend on the culture.
        /// </summary>
        public string[] GetSortedKeys()
        {
            var keys = GetNames();
            Array.Sort(keys, StringComparer.Ordinal);
            return keys;
        }

        public TData[] GetValues()
        {
            return Values.ToArray();
        }

        /// <summary>
        /// The first entry in the order the collection was read (the file's order), or null when
        /// the collection is empty.
        /// </summary>
        public TData DefaultRule()
        {
            foreach (var pair in this)
            {
                return pair.Value;
            }
            return null;
        }

        public void PreProcess()
        {
            foreach (var entry in GetValues())
            {
                entry?.PreProcess();
            }
        }

        /// <summary>
        /// An entry read without a name takes its key as its name, so lookups by key and by Name
        /// agree.
        /// </summary>
        public void Process()
        {
            foreach (var pair in this.ToArray())
            {
                if (pair.Value == null)
                {
                    Log.Error("Rules", $"Rule '{pair.Key}' of {typeof(TData).Name} is empty");
                    continue;
                }

                if (string.IsNullOrEmpty(pair.Value.Name))
                {
                    pair.Value.Name = pair.Key;
                }

                pair.Value.Process();
            }
        }

        public void PostProcess()
        {
            foreach (var entry in GetValues())
            {
                entry?.PostProcess();
            }
        }
    }
}
