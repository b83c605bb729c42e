using System.Collections.Generic;

namespace Audio
{
    public static class AudioExtensions
    {
        /// <summary>
        /// Test is the dictionaries contains the same pairs of elements.
        /// Key types and Value types could possibly have a custom IEqualityComparer
        /// </summary>
        /// <returns><b>True</b> if all pairs are the same</returns>
        public static bool EqualsDeep<TKey, TValue>( this Dictionary<TKey, TValue> dict1, Dictionary<TKey, TValue> dict2 )
        {
            if (dict1 == dict2) return true;
            if ((dict1 == null) || (dict2 == null)) return false;
            if (dict1.Count != dict2.Count) return false;
     
            var valueComparer = EqualityComparer<TValue>.Default;
     
            foreach (KeyValuePair<TKey, TValue> kvp in dict1) {
                TValue value2;
                if (!dict2.TryGetValue(kvp.Key, out value2)) return false;
                if (!valueComparer.Equals(kvp.Value, value2)) return false;
            }
            return true;            
        }
        
        /// <summary>
        /// Test is the lists contain the same elements in the same order.
        /// Value types could possibly have a custom IEqualityComparer
        /// </summary>
        /// <returns><b>True</b> if all elements are the same</returns>
        public static bool EqualsDeep<TValue>( this List<TValue> list1, List<TValue> list2 )
        {
            if (list1 == list2) return true;
            if ((list1 == null) || (list2 == null)) return false;
            if (list1.Count != list2.Count) return false;
            
            var valueComparer = EqualityComparer<TValue>.Default;
     
            for ( int n = 0; n < list1.Count; n++ )
            {
                if ( !valueComparer.Equals( list1[ n ], list2 [ n ] ) )
                    return false;
            }
            return true;            
        }
    }
}
