using System.Collections.Generic;

namespace PRIBEVAN
{
    /// <summary>
    /// A one-to-one map that can be read from either side. Each first value maps to exactly one
    /// second value and the other way round.
    /// </summary>
    public class BidirectionalDictionary<TFirst, TSecond>
    {
        private readonly Dictionary<TFirst, TSecond> _firstToSecond = new Dictionary<TFirst, TSecond>();
        private readonly Dictionary<TSecond, TFirst> _secondToFirst = new Dictionary<TSecond, TFirst>();

        /// <summary>
        /// The first values.
        /// </summary>
        public IEnumerable<TFirst> Keys
        {
            get { return _firstToSecond.Keys; }
        }

        /// <summary>
        /// The second values.
        /// </summary>
        public IEnumerable<TSecond> Values
        {
            get { return _firstToSecond.Values; }
        }

        public void Clear()
        {
            _firstToSecond.Clear();
            _secondToFirst.Clear();
        }

        /// <summary>
        /// Adds a pair; throws, adding nothing, when either value is already mapped.
        /// </summary>
        public void Add(TFirst first, TSecond second)
        {
            if (_firstToSecond.ContainsKey(first) || _secondToFirst.ContainsKey(second))
            {
                throw new System.ArgumentException("Duplicate entry in bidirectional dictionary: '" + first + "' / '" + second + "'");
            }

            _firstToSecond.Add(first, second);
            _secondToFirst.Add(second, first);
        }

        /// <summary>
        /// Maps first to second, dropping whatever either of them was mapped to before.
        /// </summary>
        public void AddOrUpdate(TFirst first, TSecond second)
        {
            TSecond oldSecond;
            if (_firstToSecond.TryGetValue(first, out oldSecond))
            {
                _secondToFirst.Remove(oldSecond);
            }

            TFirst oldFirst;
            if (_secondToFirst.TryGetValue(second, out oldFirst))
            {
                _firstToSecond.Remove(oldFirst);
            }

            _firstToSecond[first] = second;
            _secondToFirst[second] = first;
        }

        /// <summary>
        /// False for a missing or null first value.
        /// </summary>
        public bool TryGetByFirst(TFirst first, out TSecond second)
        {
            if (first == null)
            {
                second = default(TSecond);
                return false;
            }
            return _firstToSecond.TryGetValue(first, out second);
        }

        /// <summary>
        /// False for a missing or null second value.
        /// </summary>
        public bool TryGetBySecond(TSecond second, out TFirst first)
        {
            if (second == null)
            {
                first = default(TFirst);
                return false;
            }
            return _secondToFirst.TryGetValue(second, out first);
        }

        /// <summary>
        /// A new dictionary from first to second values.
        /// </summary>
        public Dictionary<TFirst, TSecond> GetCopy()
        {
            return new Dictionary<TFirst, TSecond>(_firstToSecond);
        }
    }
}
