/*
 * Converts an account ID to an eight-letter code and back. Hex digits 1 to 9 become the letters in
 * _codeChars, A to F stay as they are, and each 0 becomes a filler letter picked by a Random
 * seeded with the ID, so one ID always yields the same code.
 */
using System;
using System.Text;

namespace TorlaNex.MightAndMayhem.Client
{
    public static class FriendCodes
    {
        private static readonly string _zeroChars = "STUXYZ";
        private static readonly string _codeChars = "GHJKMNPQR";

        public static string Encode(int accountID)
        {
            Random rand = new Random(accountID);
            var sb = new StringBuilder();
            var idHex = accountID.ToString("X8");
            foreach (var ch in idHex)
            {
                // For example, 26 is "0000001A", which encodes as six filler letters, then G for
                // 1, then A.
                sb.Append(ch == '0' ? _zeroChars[rand.Next(0, _zeroChars.Length - 1)] : char.IsNumber(ch) ? _codeChars[(int.Parse(ch.ToString()) - 1)] : ch);
            }

            return sb.ToString();
        }

        public static int Decode(string code)
        {
            code = code.ToUpper();
            var sb = new StringBuilder();

            foreach (var ch in code)
            {
                // Characters outside _codeChars and A to F decode as 0, including every filler
                // letter, and this restores the zeros; an empty code makes int.Parse throw.
                sb.Append(_codeChars.Contains(ch.ToString()) ? (_codeChars.IndexOf(ch) + 1).ToString() : "ABCDEF".Contains(ch.ToString()) ? ch.ToString() : "0");
            }

            var d = int.Parse(sb.ToString(), System.Globalization.NumberStyles.HexNumber);
            return d;
        }
    }
}
