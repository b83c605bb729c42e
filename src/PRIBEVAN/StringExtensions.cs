/*
 * String helpers used as extension methods: camel-case splitting, searches that report a match
 * position through out parameters, a separator split with a built-in cap, and equality checks in
 * several comparison styles. Most methods return an empty string or false for null or empty input
 * instead of throwing, though the search and EqualsAny helpers call instance methods on the input
 * string directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PRIBEVAN
{
    public static class StringExtensions
    {
        #region Const

        public const string CarriageReturn = "\r\n";
        public const string NewLine = "\n";

        #endregion //Const

        #region Public

        /// <summary>
        /// Inserts the character before every uppercase letter after the first, unless that
        /// character is already right before it; "MyFileName" with '_' gives "My_File_Name", and
        /// "ABC" gives "A_B_C". The builder's capacity of twice the length covers the worst case.
        /// </summary>
        public static string AddCharacterBeforeCamel(this string text, char character)
        {
            if (string.IsNullOrEmpty(text))
                return String.Empty;

            StringBuilder sb = new StringBuilder(text.Length * 2);
            sb.Append(text[0]);
            for (int i = 1; i < text.Length; i++)
            {
                if (char.IsUpper(text[i])
                &&  text[i - 1] != character)
                {
                    sb.Append(character);
                }
                sb.Append(text[i]);
            }

            return sb.ToString();
        }

        public static bool TryGetIndexOf(
            this string chunk,
            string str,
            out int index,
            StringComparison comparison)
        {
            index = chunk.IndexOf(str, comparison);
            return index != -1;
        }
        
        public static bool TryGetIndexOfAny(
            this string chunk,
            IEnumerable<string> strings,
            out int index,
            out string match,
            StringComparison comparison)
        {
            index = IndexOfAny(chunk, strings, out match, comparison);
            return index != -1;
        }

        /// <summary>
        /// Returns the smallest index at which any candidate occurs, or -1 with match set to empty.
        /// On a tie the earlier candidate in the sequence is kept: for "abcd" with {"cd","bc","b"},
        /// "bc" is found at 1 and "b" at 1 does not replace it.
        /// </summary>
        public static int IndexOfAny(
            this string chunk,
            IEnumerable<string> strings,
            out string match,
            StringComparison comparison)
        {
            int index = -1;
            match = string.Empty;
            foreach (string str in strings)
            {
                int tempIndex = chunk.IndexOf(str, comparison);
                if (tempIndex == -1)
                    continue;

                // Found a hit, replace it if it's an earlier index
                if (index != -1 && tempIndex >= index)
                    continue;
                
                index = tempIndex;
                match = str;
            }

            return index;
        }

        public static bool TryGetStartWith(
            this string chunk,
            string str,
            out int endsAt,
            StringComparison comparison)
        {
            // On success endsAt is the prefix length, which is the index just past the prefix.
            if (chunk.StartsWith(str, comparison))
            {
                endsAt = str.Length;
                return true;
            }
            endsAt = -1;
            return false;
        }
            
        public static bool TryGetEndOfIndex(
            this string chunk,
            string str,
            out int endsAt,
            StringComparison comparison)
        {
            // endsAt becomes the position just past the first occurrence: "key=value" with "="
            // gives 3 + 1 = 4; on a miss it stays -1.
            endsAt = chunk.IndexOf(str, comparison);
            if (endsAt != -1)
                endsAt += str.Length;
            else
                return false;

            return true;
        }
        
        /// <summary>
        /// Splits on every occurrence and always appends the remaining text, so n separators give n
        /// + 1 chunks, empty ones included: "a,,b" on "," gives "a", "", "b". After 101 chunks the
        /// loop logs an error and stops, and whatever text is left becomes the last chunk.
        /// </summary>
        public static List<string> SplitSafe(this string text, string seperator)
        {
            List<string> textChunks = new List<string>();
            
            int infiniteLoopCheck = 0;
            while (text.Contains(seperator))
            {
                int seperatorStart = text.IndexOf(seperator);
                int seperatorEnds = seperatorStart + seperator.Length;
                string chunk = text.Substring(0, seperatorStart);
                text = text.Substring(seperatorEnds, text.Length - seperatorEnds);

                textChunks.Add(chunk);
                infiniteLoopCheck++;
                if (infiniteLoopCheck > 100)
                {
                    Log.Error("Indexing error. Infinite loop");
                    break;
                }
            }
            textChunks.Add(text);
            
            return textChunks;
        }

        /// <summary>
        /// Same rule as AddCharacterBeforeCamel with a space: "PlayerHealth" gives "Player Health".
        /// </summary>
        public static string AddSpacesBeforeCamel(this string text)
        {
            if (string.IsNullOrEmpty(text))
                return String.Empty;

            StringBuilder sb = new StringBuilder(text.Length * 2);
            sb.Append(text[0]);
            for (int i = 1; i < text.Length; i++)
            {
                if (char.IsUpper(text[i])
                &&  text[i - 1] != ' ')
                {
                    sb.Append(' ');
                }
                sb.Append(text[i]);
            }

            return sb.ToString();
        }

        public static string[] ToStringArray(this char[] chars)
        {
            // String.Split with no arguments splits on whitespace characters, so { 'a', ' ', 'b' }
            // gives "a" and "b".
            return new string(chars).Split();
        }

        public static string RemoveWhitespace(this string str)
        {
            if (string.IsNullOrEmpty(str))
                return string.Empty;

            // Only space characters are removed; tabs and newlines stay.
            return str.Replace(" ", "");
        }

        public static bool EqualsInvariant(this string str, string otherStr)
        {
            // Compares case-insensitively under the invariant culture, so "ABC" and "abc" are
            // equal.
            return string.Compare(str, otherStr, StringComparison.InvariantCultureIgnoreCase) == 0;
        }

        public static bool EqualsAnyInvariant(this string str, IEnumerable<string> otherStrs)
        {
            foreach (string otherStr in otherStrs)
            {
                if (EqualsInvariant(str, otherStr))
                    return true;
            }

            return false;
        }

        public static bool EqualsAny(this string str, IEnumerable<string> otherStrs, StringComparison comparison = StringComparison.CurrentCulture)
        {
            foreach (string otherStr in otherStrs)
            {
                if (str.Equals(otherStr, comparison))
                    return true;
            }

            return false;
        }
        
        /// <summary>
        /// Null and empty count as the same value, so null against "" is true. Otherwise both
        /// strings are lowercased with the invariant culture and then compared with the default
        /// culture-sensitive Compare.
        /// </summary>
        public static bool EqualsInvariantLower(this string str, string otherStr)
        {
            bool a = string.IsNullOrEmpty(str);
            bool b = string.IsNullOrEmpty(otherStr);

            if (a != b)
                return false;

            if (a && b)
                return true;
            
            if (!a)
                str = str.ToLowerInvariant();

            if (!b)
                otherStr = otherStr.ToLowerInvariant();

            return string.Compare(str, otherStr) == 0;
        }

        public static bool EqualsAnyInvariantLower(this string str, IEnumerable<string> otherStrs)
        {
            foreach (string otherStr in otherStrs)
            {
                if (EqualsInvariantLower(str, otherStr))
                    return true;
            }

            return false;
        }

        /// <summary>
        ///     Expands a [CamelCase] string so that each word starts with a capital letter.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string DeCamel(this string s)
        {
            // Trace of "myVariable_name": "my" is copied, 'V' gets a space before it, then '_'
            // followed by 'n' becomes " N" and the loop skips the 'n', giving "my Variable Name".
            // The first letter keeps its case. A space or underscore not followed by a lowercase
            // letter is dropped. At the very start, "_foo" becomes "foo" with no capital.
            if (string.IsNullOrEmpty(s))
                return string.Empty;

            var sb = new StringBuilder();
            for (var i = 0; i < s.Length; i++)
            {
                var c = s[i];
                if (c == ' ' || c == '_')
                {
                    // The index check keeps s[i + 1] in range when the separator is the last
                    // character.
                    if (i < s.Length - 1 && char.IsLower(s[i + 1]))
                    {
                        if (sb.Length != 0)
                        {
                            sb.Append(' ');
                            sb.Append(char.ToUpper(s[i + 1]));
                        }
                        else
                        {
                            sb.Append(s[i + 1]);
                        }

                        i++;
                    }
                }
                else if (char.IsUpper(c))
                {
                    if (sb.Length != 0)
                    {
                        sb.Append(' ');
                        sb.Append(c);
                    }
                    else
                    {
                        sb.Append(c);
                    }
                }
                else
                {
                    sb.Append(c);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        ///     Capitalizes the first letter of the string
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string Capitalize(this string s)
        {
            if (string.IsNullOrEmpty(s))
                return string.Empty;

            // Only the first character is changed, using the current culture's ToUpper.
            var chars = s.ToCharArray();
            chars[0] = char.ToUpper(chars[0]);
            return new string(chars);
        }

        /// <summary>
        ///     Checks if the character is in the string
        /// </summary>
        /// <param name="str"></param>
        /// <param name="character"></param>
        /// <returns></returns>
        public static bool Contains(this string str, char character)
        {
            return (str.IndexOf(character) != -1);
        }
        
        /// <summary>
        ///     Checks if the string contains any of the characters in the param argument. Unity: You can do this via
        ///     string.IndexOfAny
        /// </summary>
        /// <param name="str"></param>
        /// <param name="characters"></param>
        /// <returns></returns>
        public static bool ContainsAny(this string str, params char[] characters)
        {
            // A null or empty string gives false before IndexOfAny is called.
            if (string.IsNullOrEmpty(str))
                return false;

            return (str.IndexOfAny(characters) != -1);
        }

        #endregion //Public
    }
}
