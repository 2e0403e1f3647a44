using System;
using System.Security.Cryptography;
using System.Text;

namespace TelteVio
{
    /// <summary>
    /// Шифрование строк лицензии и дат запуска (AES-256-CBC + HMAC-SHA256).
    /// The cipher text is Base64 of IV (16 bytes) | AES data | HMAC of IV and data (32 bytes). The
    /// keys are derived in code with PBKDF2, so the same text encrypted twice gives two different
    /// cipher texts (random IV), and both decrypt. Decrypt throws CryptographicException on any
    /// text this class did not make.
    /// </summary>
    public static class EncryptionHelper
    {
        private const string Passphrase = "TelteVio.License.v1";
        private static readonly byte[] Salt = Encoding.UTF8.GetBytes("TelteVio-Registry-Salt");
        private const int Iterations = 10000;
        private const int IvSize = 16;
        private const int MacSize = 32;

        private static readonly byte[] AesKey;
        private static readonly byte[] MacKey;

        static EncryptionHelper()
        {
            using (var kdf = new Rfc2898DeriveBytes(Passphrase, Salt, Iterations))
            {
                AesKey = kdf.GetBytes(32);
                MacKey = kdf.GetBytes(32);
            }
        }

        public static string Encrypt(string plainText)
        {
            byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);

            using (var aes = Aes.Create())
            {
                aes.Key = AesKey;
                aes.GenerateIV();
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;

                byte[] cipherBytes;
                using (var encryptor = aes.CreateEncryptor())
                {
                    cipherBytes = encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length);
                }

                byte[] result = new byte[IvSize + cipherBytes.Length + MacSize];
                Buffer.BlockCopy(aes.IV, 0, result, 0, IvSize);
                Buffer.BlockCopy(cipherBytes, 0, result, IvSize, cipherBytes.Length);

                using (var hmac = new HMACSHA256(MacKey))
                {
                    byte[] mac = hmac.ComputeHash(result, 0, IvSize + cipherBytes.Length);
                    Buffer.BlockCopy(mac, 0, result, IvSize + cipherBytes.Length, MacSize);
                }

                return Convert.ToBase64String(result);
            }
        }

        public static string Decrypt(string cipherText)
        {
            byte[] data;
            try
            {
                data = Convert.FromBase64String(cipherText);
            }
            catch (FormatException)
            {
                throw new CryptographicException("Данные не являются зашифрованной строкой.");
            }

            // At least one AES block between IV and MAC.
            if (data.Length < IvSize + 16 + MacSize)
                throw new CryptographicException("Данные не являются зашифрованной строкой.");

            int cipherLength = data.Length - IvSize - MacSize;

            using (var hmac = new HMACSHA256(MacKey))
            {
                byte[] mac = hmac.ComputeHash(data, 0, IvSize + cipherLength);
                int diff = 0;
                for (int i = 0; i < MacSize; i++)
                {
                    diff |= mac[i] ^ data[IvSize + cipherLength + i];
                }
                if (diff != 0)
                    throw new CryptographicException("Контрольная сумма данных не совпадает.");
            }

            using (var aes = Aes.Create())
            {
                aes.Key = AesKey;
                byte[] iv = new byte[IvSize];
                Buffer.BlockCopy(data, 0, iv, 0, IvSize);
                aes.IV = iv;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;

                using (var decryptor = aes.CreateDecryptor())
                {
                    byte[] plainBytes = decryptor.TransformFinalBlock(data, IvSize, cipherLength);
                    return Encoding.UTF8.GetString(plainBytes);
                }
            }
        }
    }
}
