// Stand-in for the "easy" encryption helper (easy.Crypto): AES-256-CBC, the key is the SHA-256
// of the key string, and a random IV is put in front of the cipher text.
using System;
using System.Security.Cryptography;
using System.Text;

namespace easy
{
    public static class Crypto
    {
        public static byte[] encrypt(string text, string key)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key ?? ""));
                aes.GenerateIV();
                byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text ?? ""), aes.IV);
                byte[] result = new byte[aes.IV.Length + cipher.Length];
                aes.IV.CopyTo(result, 0);
                cipher.CopyTo(result, aes.IV.Length);
                return result;
            }
        }

        // Returns null when the data can't be read with this key (the callers ignore the result
        // of their trial decrypt, so a wrong key must not throw).
        public static string decrypt(byte[] data, string key)
        {
            if (data == null || data.Length < 32 || data.Length % 16 != 0)
                return null;
            using (Aes aes = Aes.Create())
            {
                aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key ?? ""));
                try
                {
                    byte[] plain = aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16));
                    return Encoding.UTF8.GetString(plain);
                }
                catch (CryptographicException)
                {
                    return null;
                }
            }
        }
    }
}
