// Stand-in for UnityEngine.Hash128 (the Unity engine is not available here): a 128-bit value
// written as 32 hex digits; Parse and ToString round-trip, all zero is not valid.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Hash128 : IEquatable<Hash128>, IComparable<Hash128>
    {
        readonly ulong high;
        readonly ulong low;

        Hash128(ulong high, ulong low) { this.high = high; this.low = low; }

        public bool isValid { get { return high != 0 || low != 0; } }

        /// <summary>Reads up to 32 hex digits (fewer are padded with zeros on the right); anything
        /// that is not hex gives the invalid, all-zero hash.</summary>
        public static Hash128 Parse(string hashString)
        {
            if (string.IsNullOrEmpty(hashString)) return new Hash128();
            string hex = hashString.Trim();
            if (hex.Length > 32) hex = hex.Substring(0, 32);
            hex = hex.PadRight(32, '0');
            ulong high, low;
            if (!ulong.TryParse(hex.Substring(0, 16), System.Globalization.NumberStyles.AllowHexSpecifier, null, out high)
                || !ulong.TryParse(hex.Substring(16, 16), System.Globalization.NumberStyles.AllowHexSpecifier, null, out low))
                return new Hash128();
            return new Hash128(high, low);
        }

        public override string ToString() { return high.ToString("x16") + low.ToString("x16"); }

        public bool Equals(Hash128 other) { return high == other.high && low == other.low; }
        public override bool Equals(object obj) { return obj is Hash128 && Equals((Hash128)obj); }
        public override int GetHashCode() { return high.GetHashCode() ^ (low.GetHashCode() * 397); }
        public int CompareTo(Hash128 other)
        {
            int c = high.CompareTo(other.high);
            return c != 0 ? c : low.CompareTo(other.low);
        }
        public static bool operator ==(Hash128 a, Hash128 b) { return a.Equals(b); }
        public static bool operator !=(Hash128 a, Hash128 b) { return !a.Equals(b); }
    }
}
