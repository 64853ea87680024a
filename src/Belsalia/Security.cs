/*
 * Turns text into hex AES ciphertext followed by a 16-digit HMAC-SHA256 tag, and reverses it. The
 * AES key is the SHA-256 hash of the key string, or of DefaultKey when it is null, and the IV is
 * the MD5 hash of that key. Decrypt checks the tag with the same key before decrypting.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Belsalia
{
    /// <summary>
    /// 加密：可逆且确定（同一明文同一密钥总得到同一密文），密文为十六进制，可放入 Cookie 和表单；
    /// 密文后附校验码，被改动的密文解密为空串
    /// </summary>
    public static class Security
    {
        private const string DefaultKey = "Belsalia.Security";

        private static SymmetricAlgorithm Create(string Key)
        {
            SymmetricAlgorithm Algorithm = Aes.Create();
            byte[] Hash = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(Key ?? DefaultKey));
            Algorithm.Key = Hash;
            Algorithm.IV = MD5.Create().ComputeHash(Hash);
            return Algorithm;
        }

        private static string Sign(byte[] Data, byte[] Key)
        {
            // Only the first 8 bytes of the HMAC are kept, written as 16 hex digits without
            // dashes.
            return BitConverter.ToString(new HMACSHA256(Key).ComputeHash(Data), 0, 8).Replace("-", "");
        }

        public static string Encrypt(string Text) { return Encrypt(Text, null); }

        public static string Decrypt(string Text) { return Decrypt(Text, null); }

        public static string Encrypt(string Text, string Key)
        {
            byte[] Source = Encoding.UTF8.GetBytes(Text ?? "");
            using (SymmetricAlgorithm Algorithm = Create(Key))
            {
                byte[] Result = Algorithm.CreateEncryptor().TransformFinalBlock(Source, 0, Source.Length);
                return BitConverter.ToString(Result).Replace("-", "") + Sign(Result, Algorithm.Key);
            }
        }

        /// <summary>
        /// 无法解密的内容（空、被篡改）返回空串
        /// </summary>
        public static string Decrypt(string Text, string Key)
        {
            try
            {
                // A valid string is an even number of hex digits longer than the 16 of the tag, so
                // anything of 16 characters or fewer is rejected.
                if (string.IsNullOrEmpty(Text) || Text.Length % 2 != 0 || Text.Length <= 16) return "";
                // Every byte before the final 8 is ciphertext: 48 hex characters give 16
                // ciphertext bytes and the 8-byte tag.
                byte[] Source = new byte[Text.Length / 2 - 8];
                for (int i = 0; i < Source.Length; i++) Source[i] = Convert.ToByte(Text.Substring(i * 2, 2), 16);
                using (SymmetricAlgorithm Algorithm = Create(Key))
                {
                    // The tag comparison ignores case; a bad hex digit or a padding failure falls
                    // into the catch and also yields an empty string.
                    if (!string.Equals(Sign(Source, Algorithm.Key), Text.Substring(Source.Length * 2), StringComparison.OrdinalIgnoreCase)) return "";
                    return Encoding.UTF8.GetString(Algorithm.CreateDecryptor().TransformFinalBlock(Source, 0, Source.Length));
                }
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 授权检查：0 正式授权，1 授权已过期，其他为无正式授权。
        /// 本程序没有任何验证序列号的办法，因此对任何序列号（空或非空）都返回 2（无正式授权）。
        /// </summary>
        public static int SerialValidate(string Serial)
        {
            return 2;
        }
    }
}
