/*
 * Converts a 64-bit number to a hyphenated code and back. Encode writes sixteen hex digits, spells
 * 1 to 9 with _codeChars, keeps A to F, and swaps each 0 for a _zeroChars letter chosen by
 * position. Decode strips spaces and hyphens and reverses the mapping.
 */
using System;
using System.Text;

namespace TorlaNex.MightAndMayhem.Client
{
    public static class PromoCodes
    {
        private static readonly string _zeroChars = "STUXYZ";
        private static readonly string _codeChars = "GHJKMNPQR";

        public static string Encode(long numCode)
        {

            var sb = new StringBuilder();
            int hyphenTest = 0;
            int zeroCounter = 0;
            var idHex = numCode.ToString("X16");
            foreach (var ch in idHex)
            {
                sb.Append(ch == '0' ? _zeroChars[zeroCounter] : char.IsNumber(ch) ? _codeChars[(int.Parse(ch.ToString()) - 1)] : ch);
                // Hyphens follow the 4th, 8th and 12th characters but not the 16th, which gives
                // the form XXXX-XXXX-XXXX-XXXX.
                if (++hyphenTest < 16 && hyphenTest % 4 == 0)
                    sb.Append('-');
                // zeroCounter advances on every character, not only on zeros, and cycles through 0
                // to 5; the number 1 therefore encodes as STUX-YZST-UXYZ-STUG.
                if (++zeroCounter > 5)
                    zeroCounter = 0;
            }

            return sb.ToString();
        }

        public static long Decode(string code)
        {
            code = code.ToUpper().Replace(" ", "").Replace("-", "");
            var sb = new StringBuilder();

            foreach (var ch in code)
            {
                sb.Append(_codeChars.Contains(ch.ToString()) ? (_codeChars.IndexOf(ch) + 1).ToString() : "ABCDEF".Contains(ch.ToString()) ? ch.ToString() : "0");
            }

            var d = long.Parse(sb.ToString(), System.Globalization.NumberStyles.HexNumber);
            return d;
        }
    }
}
