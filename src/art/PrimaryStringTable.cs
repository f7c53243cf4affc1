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
                PrimaryStringTable.key[index] = (char)(((ushort)(src[i] & 0xff)) ^ ((src[i] & 0xff) << 4));
            }
        }

        private static string[] cache = new string[13];

        internal static string GetPrimaryString(int id)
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
                case 5: s = "ശࣕ\u0de2"; break;
                case 6: s = "௦H"; break;
                case 7: s = "\u001Dલഇ࠰"; break;
                case 8: s = ""; break;
                case 9: s = ""; break;
                case 10: s = "࣎"; break;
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
                chArray2[i] = (char)(((ushort)(s[i])) ^ (calcKey[(i + id) % nkey]));
            }
            str = new string(chArray2);

            cache[index] = str;
            return str;
        }
    }
}
