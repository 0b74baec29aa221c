using System;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;

namespace Cryptographys
{
    /// <summary>
    /// Symmetric encryption of settings text (connection strings, passwords), as Base64 text.
    /// </summary>
    public class Cryptography
    {
        // The key the database configuration page encrypts the connection string with.
        const string ConnectionStringKey = "ENCRYPTION_KEY_PLACEHOLDER";

        /// <summary>
        /// Same text and key always give the same output, since the IV comes from the key.
        /// </summary>
        public static string Encrypt(string text, string key)
        {
            using (Aes aes = CreateCipher(key))
            {
                byte[] data = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length));
            }
        }

        public static string Decrypt(string text, string key)
        {
            using (Aes aes = CreateCipher(key))
            {
                // Text that is not Base64 throws FormatException. A wrong key usually throws on
                // the padding.
                byte[] data = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
            }
        }

        public static string GetDecryptedConnectionString()
        {
            ConnectionStringSettings setting = ConfigurationManager.ConnectionStrings["DBConnection"];
            // A missing or empty setting gives "" without decrypting; the tests use that empty
            // value to mean unconfigured.
            if (setting == null || setting.ConnectionString == string.Empty)
            {
                return string.Empty;
            }
            return Decrypt(setting.ConnectionString, ConnectionStringKey);
        }

        private static Aes CreateCipher(string key)
        {
            // SHA-256 gives a 32-byte AES-256 key and MD5 a 16-byte IV, one block, from any key
            // length.
            Aes aes = Aes.Create();
            byte[] keyBytes = Encoding.UTF8.GetBytes(key);
            using (SHA256 sha = SHA256.Create())
            {
                aes.Key = sha.ComputeHash(keyBytes);
            }
            using (MD5 md5 = MD5.Create())
            {
                aes.IV = md5.ComputeHash(keyBytes);
            }
            return aes;
        }
    }
}
