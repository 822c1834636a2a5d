// Stand-in for the platform's Hermes.shared.MaskData: masks a secret under a cover key before it is
// stored and unmasks it again with the same key. Here: AES-256 with a key hashed (SHA-256) from the cover
// key and a random IV, stored as base64 of IV + cipher text; for a database column after "CoveredData" (by which 007's
// OrgSecureData tells a masked value from one encrypted otherwise).
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Hermes.shared
{
    public static partial class MaskData
    {
        private static byte[] Key(string coverKey)
        {
            using (var sha = SHA256.Create())
                return sha.ComputeHash(Encoding.UTF8.GetBytes(coverKey ?? string.Empty));
        }

        /// <summary>The data masked under the cover key (base64 text).</summary>
        public static string HashAndMaskDataString(string data, string coverKey)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Key(coverKey);
                aes.GenerateIV();
                using (var output = new MemoryStream())
                {
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] plain = Encoding.UTF8.GetBytes(data ?? string.Empty);
                        crypto.Write(plain, 0, plain.Length);
                    }
                    return Convert.ToBase64String(output.ToArray());
                }
            }
        }

        private const string DbPrefix = "CoveredData";

        /// <summary>As HashAndMaskDataString, for a database column (after DbPrefix).</summary>
        public static string HashAndMaskDataStringForDb(string data, string coverKey)
        {
            return DbPrefix + HashAndMaskDataString(data, coverKey);
        }

        /// <summary>The data HashAndMaskDataStringForDb masked under the same cover key.</summary>
        public static string HashAndUnmaskDataStringForDb(string masked, string coverKey)
        {
            byte[] stored = Convert.FromBase64String(masked.StartsWith(DbPrefix, StringComparison.Ordinal) ? masked.Substring(DbPrefix.Length) : masked);
            using (var aes = Aes.Create())
            {
                aes.Key = Key(coverKey);
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(stored, iv, iv.Length);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                {
                    byte[] plain = decryptor.TransformFinalBlock(stored, iv.Length, stored.Length - iv.Length);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }
    }
}
