using System.Collections.Generic;
using System.Linq;

namespace Angora.Extension
{
    /// <summary>
    /// Helpers for sequences.
    /// </summary>
    public static class EnumerableExtension
    {
        /// <summary>
        /// One item picked uniformly with UnityEngine.Random, or default when the sequence is empty.
        /// </summary>
        public static T RandomElement<T>(this IEnumerable<T> collection)
        {
            var items = collection as IList<T> ?? collection.ToList();
            if (items.Count == 0)
            {
                return default(T);
            }
            return items[UnityEngine.Random.Range(0, items.Count)];
        }
    }
}
