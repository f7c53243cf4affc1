/*
 * Returns strings by integer id from a fixed table of 13 masked entries and caches each result.
 * The static constructor builds the key once from the executing assembly's public key token.
 * GetPrimaryString maps the id to a table slot, returns the cached string when there is one, and
 * otherwise unmasks the entry character by character with the key and stores it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Timers;
using System.Reflection;
using ImageGear.ART;
using ImageGear.Core;
using System.Security.Permissions;

namespace CalloutHitTesting
{
    internal sealed class PrimaryStringTable
    {
        private static readonly char[] key;

        static PrimaryStringTable()
        {
            byte[] src = Assembly.GetExecutingAssembly().GetName().GetPublicKeyToken();
            int length = src.Length;
            PrimaryStringTable.key = new char[length];
            for (int i = 0; i < length; i++)
            {
                int index = i;
                // Each key character is the token byte XORed with itself shifted left by four
                // bits; a byte of 0x12 gives 0x12 ^ 0x120 = 0x132.
                PrimaryStringTable.key[index] = (char)(((ushort)(src[i] & 0xff)) ^ ((src[i] & 0xff) << 4));
            }
        }

        /// <summary>
        /// One slot per table entry, filled lazily on first request.
        /// </summary>
        private static string[] cache = new string[13];

        internal static string GetPrimaryString(int id)
        {
            // The id must XOR with the constant to an index in 0 to 12, or the cache lookup throws
            // IndexOutOfRangeException; an id of 0x4D115A95 gives index 7.
            int index = id ^ 0x4D115A92;
            string str;
            if ((str = cache[index]) != null)
                return str;

            string s;
            switch (index)
            {
                case 0: s = "\u0588\u018E\u0098\u0740"; break;
                case 1: s = "\u01AB\u00B6\u0766\u0586\u046B\u0110୑\u05AB\u019F\u0093\u0744\u05B0\u0475\u0131ୌ\u05AC\u0186\u0091\u0742\u05BA"; break;
                case 2: s = "\u011B୊\u05B1\u018A\u0091\u0751\u05A8\u0452\u013Dୗ\u05B6"; break;
                case 3: s = "୿\u05B9\u0182\u0092\u0744"; break;
                case 4: s = ""; break;
                case 5: s = "\u046A\u0101୬"; break;
                case 6: s = "\u00CF\u070B"; break;
                case 7: s = "\u075E\u05F9\u045B\u01E4"; break;
                case 8: s = "\u05A3\u01DF\u0082\u0705\u05B2\u0417\u0129"; break;
                case 9: s = ""; break;
                case 10: s = "\u011A"; break;
                case 11: s = ""; break;
                case 12: s = ""; break;
                default: s = null; break;
            }

            int length;
            char[] chArray2 = new char[length = s.Length];
            char[] calcKey = PrimaryStringTable.key;
            int nkey = calcKey.Length;
            for (int i = 0; i < length; i++)
            {
                // The key position starts at the id modulo the key length and steps one per
                // character, so the same id always unmasks to the same string.
                chArray2[i] = (char)(((ushort)(s[i])) ^ (calcKey[(i + id) % nkey]));
            }
            str = new string(chArray2);

            cache[index] = str;
            return str;
        }
    }
}
