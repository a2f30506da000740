// Stand-in for the platform's string encryption (Oblafen.Platform.Core.OblafenSystem.Crypto), not the real platform code.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Oblafen.Platform.Core.OblafenSystem.Crypto
{
    /// <summary>AES encryption of short strings (such as stored passwords) into Base64 text, with a random IV per call.</summary>
    public static class Crypto
    {
        private const string KeyPhrase = "Oblafen.Platform stand-in key";
        private static readonly byte[] KeySalt = Encoding.UTF8.GetBytes("Oblafen.Crypto.Salt");

        public static string EncryptString(string plainText)
        {
            using (Aes aes = CreateAes())
            {
                aes.GenerateIV();
                using (MemoryStream output = new MemoryStream())
                {
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (CryptoStream crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] plain = Encoding.UTF8.GetBytes(plainText ?? string.Empty);
                        crypto.Write(plain, 0, plain.Length);
                    }
                    return Convert.ToBase64String(output.ToArray());
                }
            }
        }

        public static string DecryptString(string cipherText)
        {
            byte[] data = Convert.FromBase64String(cipherText);
            using (Aes aes = CreateAes())
            {
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using (MemoryStream input = new MemoryStream(data, iv.Length, data.Length - iv.Length))
                using (CryptoStream crypto = new CryptoStream(input, aes.CreateDecryptor(), CryptoStreamMode.Read))
                using (StreamReader reader = new StreamReader(crypto, Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        private static Aes CreateAes()
        {
            Aes aes = Aes.Create();
            using (Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(KeyPhrase, KeySalt, 1000))
            {
                aes.Key = key.GetBytes(32);
            }
            return aes;
        }
    }
}
