using System.Security.Cryptography;
using System.Text;
using BackupMonitor.Service.Interfaces;

namespace BackupMonitor.Service.Services
{
    /// <summary>
    /// AES with a key fixed in the service, so values stored by one run decrypt in the next. The
    /// stored form is base64 of the random IV followed by the cipher text; null and empty pass
    /// through unchanged.
    /// </summary>
    public class EncryptionService : IEncryptionService
    {
        private static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("BackupMonitor.Service"));

        public string Encrypt(string plainText)
        {
            if (string.IsNullOrEmpty(plainText)) return plainText;
            using var aes = Aes.Create();
            aes.Key = Key;
            var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV);
            return Convert.ToBase64String(aes.IV.Concat(cipher).ToArray());
        }

        public string Decrypt(string cipherText)
        {
            if (string.IsNullOrEmpty(cipherText)) return cipherText;
            var data = Convert.FromBase64String(cipherText);
            using var aes = Aes.Create();
            aes.Key = Key;
            return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16)));
        }
    }
}
