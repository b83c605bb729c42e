// Stand-in for RTLTMPro.FastStringBuilder (RTLTMPro's reusable character buffer; the library is
// not available here): a plain wrapper over a list of characters.
using System.Collections.Generic;

namespace RTLTMPro
{
    public class FastStringBuilder
    {
        readonly List<char> chars;

        public FastStringBuilder(int capacity) { chars = new List<char>(capacity); }

        public void Append(char ch) { chars.Add(ch); }
        public void Clear() { chars.Clear(); }
        public void Reverse() { chars.Reverse(); }
        public override string ToString() { return new string(chars.ToArray()); }
    }
}
