// Stand-in for RTLTMPro.RTLSupport (RTLTMPro's right-to-left text fixer; the library is not
// available here). FixRTL puts right-to-left text in visual order without glyph shaping: on each
// line holding Arabic or Hebrew letters, runs of right-to-left text read right to left while runs
// of digits and Latin text (with the spaces and marks between them) keep their left-to-right
// order; brackets outside those runs are mirrored. As in RTLTMPro, the builder receives that
// visual text back to front: reversing the builder (FastStringBuilder.Reverse), or drawing it with
// a text component's isRightToLeftText, gives the visual order, and the lines keep their order.
using System.Collections.Generic;
using System.Text;

namespace RTLTMPro
{
    public static class RTLSupport
    {
        enum Kind { Rtl, Ltr, Number, Neutral }

        /// <summary>Fills output with input fixed for right-to-left display (see the file comment).
        /// fixTextTags keeps rich-text tags such as &lt;b&gt; whole; preserveNumbers false turns
        /// 0-9 into Arabic-Indic digits (Persian ones when farsi is set).</summary>
        public static void FixRTL(string input, FastStringBuilder output, bool farsi = true, bool fixTextTags = true, bool preserveNumbers = false)
        {
            output.Clear();
            if (string.IsNullOrEmpty(input)) return;
            string[] lines = input.Split('\n');
            var visual = new StringBuilder(input.Length);
            for (int i = 0; i < lines.Length; i++)
            {
                if (i > 0) visual.Append('\n');
                string line = lines[i];
                string end = "";
                if (line.EndsWith("\r")) { end = "\r"; line = line.Substring(0, line.Length - 1); }
                visual.Append(VisualLine(line, fixTextTags, preserveNumbers, farsi)).Append(end);
            }
            for (int i = visual.Length - 1; i >= 0; i--) output.Append(visual[i]);
        }

        static string VisualLine(string line, bool fixTextTags, bool preserveNumbers, bool farsi)
        {
            List<string> tokens = Tokenize(line, fixTextTags);
            var kinds = new List<Kind>(tokens.Count);
            bool anyRtl = false;
            Kind lastStrong = Kind.Rtl;
            for (int i = 0; i < tokens.Count; i++)
            {
                if (!preserveNumbers && tokens[i].Length == 1 && tokens[i][0] >= '0' && tokens[i][0] <= '9')
                    tokens[i] = ((char)((farsi ? '\u06F0' : '\u0660') + (tokens[i][0] - '0'))).ToString();
                Kind k = KindOf(tokens[i]);
                // Digits after Latin text belong to it; after right-to-left text they form a number.
                if (k == Kind.Number && lastStrong == Kind.Ltr) k = Kind.Ltr;
                if (k == Kind.Ltr || k == Kind.Rtl) lastStrong = k;
                kinds.Add(k);
                if (k == Kind.Rtl) anyRtl = true;
            }
            if (!anyRtl) return string.Concat(tokens);

            // Tag pairs wholly in right-to-left context trade places, so that after the reversal
            // each opening tag still comes before its closing one.
            bool[] inRun = new bool[tokens.Count];
            var pieces = new List<string>();
            var pieceTokens = new List<int>();
            int n = 0;
            while (n < tokens.Count)
            {
                int last = n;
                if (kinds[n] == Kind.Ltr)
                {
                    // A Latin run reaches the last Latin token before the next right-to-left one.
                    for (int j = n + 1; j < tokens.Count && kinds[j] != Kind.Rtl; j++)
                        if (kinds[j] == Kind.Ltr) last = j;
                }
                else if (kinds[n] == Kind.Number)
                {
                    // A number keeps single separators between its digits (12.5, 1,000, 10:30).
                    while (last + 1 < tokens.Count && kinds[last + 1] == Kind.Number) last++;
                    while (last + 2 < tokens.Count && IsNumberSeparator(tokens[last + 1]) && kinds[last + 2] == Kind.Number)
                    {
                        last += 2;
                        while (last + 1 < tokens.Count && kinds[last + 1] == Kind.Number) last++;
                    }
                }
                if (kinds[n] == Kind.Ltr || kinds[n] == Kind.Number)
                    for (int j = n; j <= last; j++) inRun[j] = true;
                pieceTokens.Add(n);
                n = last + 1;
            }
            SwapTagPairs(tokens, inRun);
            for (int p = 0; p < pieceTokens.Count; p++)
            {
                int from = pieceTokens[p], to = p + 1 < pieceTokens.Count ? pieceTokens[p + 1] : tokens.Count;
                if (to - from == 1 && kinds[from] == Kind.Neutral) { pieces.Add(Mirror(tokens[from])); continue; }
                pieces.Add(string.Concat(tokens.GetRange(from, to - from)));
            }
            var sb = new StringBuilder(line.Length);
            for (int i = pieces.Count - 1; i >= 0; i--) sb.Append(pieces[i]);
            return sb.ToString();
        }

        static bool IsNumberSeparator(string token)
        {
            return token.Length == 1 && (token[0] == '.' || token[0] == ',' || token[0] == ':' || token[0] == '/' || token[0] == '\u066B' || token[0] == '\u066C');
        }

        static string TagName(string tag)
        {
            string body = tag.Substring(1, tag.Length - 2).TrimStart('/');
            int end = 0;
            while (end < body.Length && body[end] != '=' && body[end] != ' ') end++;
            return body.Substring(0, end).ToLowerInvariant();
        }

        static void SwapTagPairs(List<string> tokens, bool[] inRun)
        {
            var open = new List<int>();
            for (int i = 0; i < tokens.Count; i++)
            {
                string t = tokens[i];
                if (t.Length < 3 || t[0] != '<' || inRun[i]) continue;
                if (t[1] != '/') { if (!t.EndsWith("/>")) open.Add(i); continue; }
                string name = TagName(t);
                for (int k = open.Count - 1; k >= 0; k--)
                {
                    if (TagName(tokens[open[k]]) != name) continue;
                    int o = open[k];
                    open.RemoveRange(k, open.Count - k);
                    tokens[i] = tokens[o];
                    tokens[o] = t;
                    break;
                }
            }
        }

        static List<string> Tokenize(string line, bool fixTextTags)
        {
            var tokens = new List<string>();
            for (int i = 0; i < line.Length; i++)
            {
                if (fixTextTags && line[i] == '<')
                {
                    int close = line.IndexOf('>', i + 1);
                    int reopen = line.IndexOf('<', i + 1);
                    if (close > i + 1 && (reopen < 0 || reopen > close))
                    {
                        tokens.Add(line.Substring(i, close - i + 1));
                        i = close;
                        continue;
                    }
                }
                if (char.IsHighSurrogate(line[i]) && i + 1 < line.Length && char.IsLowSurrogate(line[i + 1]))
                {
                    tokens.Add(line.Substring(i, 2));
                    i++;
                    continue;
                }
                tokens.Add(line[i].ToString());
            }
            return tokens;
        }

        static Kind KindOf(string token)
        {
            if (token.Length > 1 && token[0] == '<') return Kind.Neutral;
            char c = token[0];
            if (char.IsDigit(c)) return Kind.Number;
            if (IsRtlLetter(c)) return Kind.Rtl;
            if (char.IsLetter(c) || char.IsSurrogate(c)) return Kind.Ltr;
            return Kind.Neutral;
        }

        static bool IsRtlLetter(char c)
        {
            return (c >= '\u0590' && c <= '\u08FF') || (c >= '\uFB1D' && c <= '\uFDFF') || (c >= '\uFE70' && c <= '\uFEFF');
        }

        static string Mirror(string token)
        {
            if (token.Length != 1) return token;
            switch (token[0])
            {
                case '(': return ")";
                case ')': return "(";
                case '[': return "]";
                case ']': return "[";
                case '{': return "}";
                case '}': return "{";
                case '«': return "»";
                case '»': return "«";
                default: return token;
            }
        }
    }
}
