/*
 * Returns strings by integer id from a fixed table of 12 masked entries. The static constructor
 * derives the key once from the executing assembly's public key token. GetSecondaryString turns
 * the id into a table slot, serves the cached string when present, and otherwise XORs each stored
 * character with a key character and caches the result.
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
    internal sealed class SecondaryStringTable
    {
        private static readonly char[] key;

        static SecondaryStringTable()
        {
            byte[] src = Assembly.GetExecutingAssembly().GetName().GetPublicKeyToken();
            int length = src.Length;
            SecondaryStringTable.key = new char[length];
            for (int i = 0; i < length; i++)
            {
                int index = i;
                // Key characters are token bytes XORed with the same byte shifted left four bits;
                // 0x12 gives 0x132.
                SecondaryStringTable.key[index] = (char)(((ushort)(src[i] & 0xff)) ^ ((src[i] & 0xff) << 4));
            }
        }

        /// <summary>
        /// Twelve slots, one per entry, each filled on first request.
        /// </summary>
        private static string[] cache = new string[12];

        internal static string GetSecondaryString(int id)
        {
            // Only ids whose XOR with the constant lands in 0 to 11 are valid; anything else
            // throws IndexOutOfRangeException at the cache lookup.
            int index = id ^ 0x4D115A92;
            string str;
            // Empty entries still produce a non-null string, so they are cached like the others.
            if ((str = cache[index]) != null)
                return str;

            string s;
            switch (index)
            {
                case 0: s = ""; break;
                case 1: s = "\u01AE\u008D\u074C\u05A8\u044A"; break;
                case 2: s = "\u0115୪\u058C\u01BF\u009E\u0742\u05AC"; break;
                case 3: s = "୻\u05B0\u018E\u0091\u074B\u05AC\u044A\u0127"; break;
                case 4: s = "\u058B\u0454\u013Dୟ\u05B0\u019B\u0091\u0740\u05BA\u0455"; break;
                case 5: s = ""; break;
                case 6: s = "\u00CF"; break;
                case 7: s = "\u0705\u05E9"; break;
                case 8: s = ""; break;
                case 9: s = "\u0194\u00DF\u077D\u05E9\u041B\u0174"; break;
                case 10: s = ""; break;
                case 11: s = "ଘ\u05A5"; break;
                default: s = null; break;
            }

            int length;
            char[] chArray2 = new char[length = s.Length];
            char[] calcKey = SecondaryStringTable.key;
            int nkey = calcKey.Length;
            for (int i = 0; i < length; i++)
            {
                // Character i uses key[(i + id) % key length], so a given id always yields the
                // same output.
                chArray2[i] = (char)(((ushort)(s[i])) ^ (calcKey[(i + id) % nkey]));
            }
            str = new string(chArray2);

            cache[index] = str;
            return str;
        }
    }
}
