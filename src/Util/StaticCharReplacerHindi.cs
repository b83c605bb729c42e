using System.Text;

namespace Util
{
    /// <summary>
    /// Puts Hindi text in the order a text renderer without Indic shaping draws it: the short i
    /// vowel sign (ि), written after its consonant cluster, is drawn before it.
    /// </summary>
    public static class StaticCharReplacerHindi
    {
        const char ShortI = '\u093F';
        const char Virama = '\u094D';
        const char Nukta = '\u093C';

        public static string GetCorrectHindiText(string text)
        {
            if (string.IsNullOrEmpty(text) || text.IndexOf(ShortI) < 0)
            {
                return text;
            }

            var result = new StringBuilder(text);
            for (int i = 0; i < result.Length; i++)
            {
                if (result[i] != ShortI)
                {
                    continue;
                }

                int start = ClusterStart(result, i - 1);
                if (start < 0)
                {
                    continue;
                }

                result.Remove(i, 1);
                result.Insert(start, ShortI);
            }
            return result.ToString();
        }

        /// <summary>
        /// The first letter of the consonant cluster that ends at index end, or -1 when there is
        /// none: consonants joined by the virama, each with an optional nukta.
        /// </summary>
        static int ClusterStart(StringBuilder text, int end)
        {
            int i = end;
            if (i >= 0 && text[i] == Nukta)
            {
                i--;
            }
            if (i < 0 || !IsConsonant(text[i]))
            {
                return -1;
            }

            while (i >= 2 && text[i - 1] == Virama && IsConsonant(text[i - 2]))
            {
                i -= 2;
            }
            return i;
        }

        static bool IsConsonant(char c)
        {
            return (c >= '\u0915' && c <= '\u0939') || (c >= '\u0958' && c <= '\u095F');
        }
    }
}
