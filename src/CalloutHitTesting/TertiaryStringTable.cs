/*
 * Returns strings by integer id from a fixed table of 12 masked entries, caching each on first
 * use. The static constructor builds the key from the executing assembly's public key token, and
 * GetTertiaryString uses it for every lookup. Each call maps the id to a slot by XOR with a
 * constant, returns the cached string if present, and otherwise unmasks the stored characters
 * against the key.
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
    internal sealed class TertiaryStringTable
    {
        private static readonly char[] key;

        static TertiaryStringTable()
        {
            byte[] tokenBytes = Assembly.GetExecutingAssembly().GetName().GetPublicKeyToken();
            int length = tokenBytes.Length;
            TertiaryStringTable.key = new char[length];
            for (int i = 0; i < length; i++)
            {
                int index = i;
                // Each key character is the token byte XORed with that byte shifted left by four
                // bits, so 0x12 yields 0x132.
                TertiaryStringTable.key[index] = (char)(((ushort)(tokenBytes[i] & 0xff)) ^ ((tokenBytes[i] & 0xff) << 4));
            }
        }

        /// <summary>
        /// Holds the unmasked strings for the twelve entries; a slot stays null until its id is
        /// first requested.
        /// </summary>
        private static string[] cache = new string[12];

        internal static string GetTertiaryString(int id)
        {
            // The XOR must give an index from 0 to 11; an id of 0x4D115A9D gives index 15, which
            // throws IndexOutOfRangeException at the cache lookup.
            int index = id ^ 0x4D115A92;
            string str;
            // Later calls for the same id return the stored string without unmasking again.
            if ((str = cache[index]) != null)
                return str;

            string s;
            switch (index)
            {
                case 0: s = "\u0596\u0180\u00DF\u076C\u05A4\u0447\u0133ଢ଼"; break;
                case 1: s = "\u01A3\u00AA\u0771"; break;
                case 2: s = "\u0117ୗ\u05B6\u019B\u008D\u0744\u05BA\u0452"; break;
                case 3: s = "୨\u05B9\u0188\u009A"; break;
                case 4: s = ""; break;
                case 5: s = ""; break;
                case 6: s = "\u00B8\u0744\u05A4\u044B\u0135"; break;
                case 7: s = "\u0771\u05A1\u0443\u0174ୈ\u05B7\u0186\u0091\u0751\u05E9\u044F\u0127ଘ\u05B6\u0180\u008B\u0705\u05A6\u0448\u0174୙\u05B6\u01CF\u009A\u0741\u05AE\u0443\u0174ୗ\u05BE\u01CF\u008B\u074D\u05AC\u0406\u0126ଢ଼\u05BB\u019B\u009E\u074B\u05AE\u044A\u0131ଖ"; break;
                case 8: s = "\u05E8"; break;
                case 9: s = "\u01CA\u009B"; break;
                case 10: s = "\u0174"; break;
                case 11: s = "ୃ\u05E8\u0192\u00DF\u075E\u05F8\u045B"; break;
                default: s = null; break;
            }

            int length;
            char[] chArray2 = new char[length = s.Length];
            char[] calcKey = TertiaryStringTable.key;
            int nkey = calcKey.Length;
            for (int i = 0; i < length; i++)
            {
                // The key index starts at the id modulo the key length and advances one per
                // character, wrapping around for strings longer than the key.
                chArray2[i] = (char)(((ushort)(s[i])) ^ (calcKey[(i + id) % nkey]));
            }
            str = new string(chArray2);

            cache[index] = str;
            return str;
        }
    }
}
