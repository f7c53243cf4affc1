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
                SecondaryStringTable.key[index] = (char)(((ushort)(src[i] & 0xff)) ^ ((src[i] & 0xff) << 4));
            }
        }

        private static string[] cache = new string[12];

        internal static string GetSecondaryString(int id)
        {
            int index = id ^ 0x4D115A92;
            string str;
            if ((str = cache[index]) != null)
                return str;

            string s;
            switch (index)
            {
                case 0: s = ""; break;
                case 1: s = ""; break;
                case 2: s = ""; break;
                case 3: s = ""; break;
                case 4: s = ""; break;
                case 5: s = ""; break;
                case 6: s = "௦"; break;
                case 7: s = "Fઢ"; break;
                case 8: s = ""; break;
                case 9: s = "ୃ௶>ઢേࢠ"; break;
                case 10: s = ""; break;
                case 11: s = "ඖڄ"; break;
                default: s = null; break;
            }

            int length;
            char[] chArray2 = new char[length = s.Length];
            char[] calcKey = SecondaryStringTable.key;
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
