/*
 * Hashes passwords with PBKDF2-SHA256 and a fresh random salt, storing salt and key as Base64
 * joined by a semicolon; Verify splits that string, re-derives a key with the same salt and
 * settings, and compares in constant time.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace BackupMonitor.Data.Utils
{
    public class PasswordHasher : IPasswordHasher
    {
        private const int SaltSize = 16;
        private const int KeySize = 32;
        private const int Iterations = 10000;
        private const char Delimiter = ';';
        private static readonly HashAlgorithmName HashAlgorithmName = HashAlgorithmName.SHA256;

        public string Hash(string password)
        {
            var salt = RandomNumberGenerator.GetBytes(SaltSize);
            var hash = Rfc2898DeriveBytes.Pbkdf2(password, salt, Iterations, HashAlgorithmName, KeySize);
            // Output is salt;hash, with 24 Base64 characters for the 16-byte salt and 44 for the
            // 32-byte key.
            return string.Join(Delimiter, Convert.ToBase64String(salt), Convert.ToBase64String(hash));
        }

        public bool Verify(string passwordHash, string inputPassword)
        {
            var elements = passwordHash.Split(Delimiter);
            var salt = Convert.FromBase64String(elements[0]);
            var hash = Convert.FromBase64String(elements[1]);

            // Iterations, algorithm and key size must match those used in Hash, or even a correct
            // password derives a different key.
            var hashInput = Rfc2898DeriveBytes.Pbkdf2(inputPassword, salt, Iterations, HashAlgorithmName, KeySize);
            return CryptographicOperations.FixedTimeEquals(hash, hashInput);
        }
    }
}
