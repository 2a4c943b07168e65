using System.IO;
using System.Security.Cryptography;
using System.Text;
using Syrovio.LUXeye.Core.Contracts;

namespace Syrovio.LUXeye.Core.Droid.Services
{
    /// <summary>
    /// Hashes, and AES encryption with a key made from a password. Encrypted data carries the
    /// salt and the IV in front of the cipher text; decrypting with a wrong password throws
    /// (CryptographicException) or, rarely, gives bytes that fail the caller's check.
    /// </summary>
    public class CryptographyService : ICryptographyService
    {
        private const int SaltSize = 16;
        private const int KeySize = 32;
        private const int Iterations = 10000;

        /// <summary>
        /// The MD5 of the UTF-8 text, as lower-case hex digits.
        /// </summary>
        public string ComputeMD5(string input)
        {
            var hash = MD5.HashData(Encoding.UTF8.GetBytes(input));
            var hex = new StringBuilder(hash.Length * 2);
            foreach (var b in hash)
            {
                hex.Append(b.ToString("x2"));
            }
            return hex.ToString();
        }

        /// <summary>
        /// 20 bytes.
        /// </summary>
        public byte[] ComputeSha1(byte[] input)
        {
            return SHA1.HashData(input);
        }

        public byte[] Encrypt(byte[] dataToEncrypt, string encryptionPassword)
        {
            var salt = RandomNumberGenerator.GetBytes(SaltSize);
            using (var aes = CreateAes(encryptionPassword, salt))
            {
                aes.GenerateIV();
                using (var output = new MemoryStream())
                {
                    output.Write(salt, 0, salt.Length);
                    output.Write(aes.IV, 0, aes.IV.Length);
                    var cipherText = aes.EncryptCbc(dataToEncrypt, aes.IV);
                    output.Write(cipherText, 0, cipherText.Length);
                    return output.ToArray();
                }
            }
        }

        public byte[] Decrypt(byte[] encryptedData, string encryptionPassword)
        {
            var blockSize = 16;
            if (encryptedData.Length < SaltSize + 2 * blockSize)
            {
                throw new CryptographicException("The data is too short to be encrypted data.");
            }

            var salt = encryptedData[..SaltSize];
            using (var aes = CreateAes(encryptionPassword, salt))
            {
                var iv = encryptedData[SaltSize..(SaltSize + blockSize)];
                return aes.DecryptCbc(encryptedData[(SaltSize + blockSize)..], iv);
            }
        }

        private static Aes CreateAes(string password, byte[] salt)
        {
            var aes = Aes.Create();
            aes.Key = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password), salt, Iterations, HashAlgorithmName.SHA256, KeySize);
            return aes;
        }
    }
}
