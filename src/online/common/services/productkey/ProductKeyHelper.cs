using System;
using System.Security.Cryptography;
using System.Text;

namespace online.common.services.productkey
{
    /// <summary>
    /// Checks a product key before it goes to the server: it must be three or five groups of five
    /// base-32 characters (ProductKeyFormat), and its last group must be the signature of the
    /// groups before it, the HMAC-SHA256 of them under the given secret, written in base 32. The
    /// server decides whether a well-signed key is redeemable.
    /// </summary>
    public static class ProductKeyHelper
    {
        public enum ValidationResults
        {
            UnknownFormat,
            InvalidChecksum,
            Valid
        }

        const string Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";
        const int GroupLength = 5;

        static ProductKeyFormat GetFormat(string key)
        {
            string[] groups = (key ?? string.Empty).Split('-');
            foreach (string group in groups)
            {
                if (group.Length != GroupLength)
                {
                    return ProductKeyFormat.Undefined;
                }
                foreach (char c in group)
                {
                    if (Alphabet.IndexOf(c) < 0)
                    {
                        return ProductKeyFormat.Undefined;
                    }
                }
            }
            return groups.Length == 3 ? ProductKeyFormat.KeyFormat_3x5 : groups.Length == 5 ? ProductKeyFormat.KeyFormat_5x5 : ProductKeyFormat.Undefined;
        }

        public static ValidationResults IsKeySignatureValid(byte[] secretKey, string key)
        {
            if (GetFormat(key) == ProductKeyFormat.Undefined)
            {
                return ValidationResults.UnknownFormat;
            }
            int split = key.LastIndexOf('-');
            byte[] signature;
            using (HMACSHA256 hmac = new HMACSHA256(secretKey))
            {
                signature = hmac.ComputeHash(Encoding.ASCII.GetBytes(key.Substring(0, split)));
            }
            StringBuilder expected = new StringBuilder();
            for (int i = 0; i < GroupLength; i++)
            {
                expected.Append(Alphabet[signature[i] % Alphabet.Length]);
            }
            return expected.ToString() == key.Substring(split + 1) ? ValidationResults.Valid : ValidationResults.InvalidChecksum;
        }
    }
}
