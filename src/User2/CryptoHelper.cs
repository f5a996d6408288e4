/*
 * AES-encrypts and decrypts strings with one key derived once when the class loads. Encrypt puts a
 * fresh random IV in front of the ciphertext and Base64-encodes both. Decrypt splits the first 16
 * bytes off as the IV, so it reads only text in Encrypt's format.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Velnerio.User2
{
    // Encrypts the trial key that audit_logs keeps, and decrypts it for the key check.
    public static class CryptoHelper
    {
        private static readonly byte[] Key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("Velnerio.audit_logs.key"));

        public static string Encrypt(string plainText)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                // A new IV on each call makes equal texts encrypt differently, so the IV must
                // travel with the ciphertext.
                aes.GenerateIV();
                using (var output = new MemoryStream())
                {
                    output.Write(aes.IV, 0, aes.IV.Length);
                    // Disposing the CryptoStream before ToArray flushes the final padded block
                    // into output.
                    using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] data = Encoding.UTF8.GetBytes(plainText);
                        crypto.Write(data, 0, data.Length);
                    }
                    return Convert.ToBase64String(output.ToArray());
                }
            }
        }

        public static string Decrypt(string cipherText)
        {
            byte[] data = Convert.FromBase64String(cipherText);
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                // 16 is the AES block size and the length of the IV that Encrypt wrote.
                aes.IV = data.Take(16).ToArray();
                using (var crypto = new CryptoStream(new MemoryStream(data, 16, data.Length - 16), aes.CreateDecryptor(), CryptoStreamMode.Read))
                using (var reader = new StreamReader(crypto, Encoding.UTF8))
                    return reader.ReadToEnd();
            }
        }
    }
}
