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
                TertiaryStringTable.key[index] = (char)(((ushort)(tokenBytes[i] & 0xff)) ^ ((tokenBytes[i] & 0xff) << 4));
            }
        }

        private static string[] cache = new string[12];

        internal static string GetTertiaryString(int id)
        {
            int index = id ^ 0x4D115A92;
            string str;
            if ((str = cache[index]) != null)
                return str;

            string s;
            switch (index)
            {
                case 0: s = "ڷୗ௶/૯ഛࣧී"; break;
                case 1: s = "୴ஃ2"; break;
                case 2: s = ""; break;
                case 3: s = "෦ژୟள"; break;
                case 4: s = ""; break;
                case 5: s = ""; break;
                case 6: s = "\u0B91\u0007૯ഗ࣡"; break;
                case 7: s = ""; break;
                case 8: s = "ۉ"; break;
                case 9: s = "ଝல"; break;
                case 10: s = "ࢠ"; break;
                case 11: s = ""; break;
                default: s = null; break;
            }

            int length;
            char[] chArray2 = new char[length = s.Length];
            char[] calcKey = TertiaryStringTable.key;
            int nkey = calcKey.Length;
            for (int i = 0; i < length; i++)
            {
                chArray2[i] = (char)(((ushort)(s[i])) ^ (calcKey[(i + id) % nkey]));
            }
            str = new string(chArray2);

            cache[index] = str;
            return str;
        }
    }
}
