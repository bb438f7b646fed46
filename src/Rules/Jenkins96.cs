using System.Text;

namespace Rules
{
    /// <summary>
    /// Bob Jenkins' 96-bit-mix hash of a name's UTF-8 bytes (initial value 0). Data records, item
    /// slots and character types are identified by the hash of their name, so it must give the same
    /// number for the same name everywhere.
    /// </summary>
    public static class Jenkins96
    {
        public static int GetHash(string name)
        {
            byte[] k = Encoding.UTF8.GetBytes(name);
            uint a = 0x9e3779b9;
            uint b = 0x9e3779b9;
            uint c = 0;
            int i = 0;
            int len = k.Length;
            while (len >= 12)
            {
                a += (uint)(k[i] | k[i + 1] << 8 | k[i + 2] << 16 | k[i + 3] << 24);
                b += (uint)(k[i + 4] | k[i + 5] << 8 | k[i + 6] << 16 | k[i + 7] << 24);
                c += (uint)(k[i + 8] | k[i + 9] << 8 | k[i + 10] << 16 | k[i + 11] << 24);
                Mix(ref a, ref b, ref c);
                i += 12;
                len -= 12;
            }

            c += (uint)k.Length;
            // The last byte of c is kept for the length, so the tail fills c from its second byte.
            switch (len)
            {
                case 11: c += (uint)k[i + 10] << 24; goto case 10;
                case 10: c += (uint)k[i + 9] << 16; goto case 9;
                case 9: c += (uint)k[i + 8] << 8; goto case 8;
                case 8: b += (uint)k[i + 7] << 24; goto case 7;
                case 7: b += (uint)k[i + 6] << 16; goto case 6;
                case 6: b += (uint)k[i + 5] << 8; goto case 5;
                case 5: b += k[i + 4]; goto case 4;
                case 4: a += (uint)k[i + 3] << 24; goto case 3;
                case 3: a += (uint)k[i + 2] << 16; goto case 2;
                case 2: a += (uint)k[i + 1] << 8; goto case 1;
                case 1: a += k[i]; break;
            }
            Mix(ref a, ref b, ref c);
            return (int)c;
        }

        private static void Mix(ref uint a, ref uint b, ref uint c)
        {
            a -= b; a -= c; a ^= (c >> 13);
            b -= c; b -= a; b ^= (a << 8);
            c -= a; c -= b; c ^= (b >> 13);
            a -= b; a -= c; a ^= (c >> 12);
            b -= c; b -= a; b ^= (a << 16);
            c -= a; c -= b; c ^= (b >> 5);
            a -= b; a -= c; a ^= (c >> 3);
            b -= c; b -= a; b ^= (a << 10);
            c -= a; c -= b; c ^= (b >> 15);
        }
    }
}
