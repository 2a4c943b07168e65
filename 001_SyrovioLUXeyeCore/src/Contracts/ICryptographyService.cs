/*
 * Offers an MD5 hash of text, a SHA-1 hash of bytes, and password-based encryption of bytes with
 * matching decryption.
 */
namespace Syrovio.LUXeye.Core.Contracts
{
    public interface ICryptographyService
    {
        string ComputeMD5(string input);

        byte[] Encrypt(byte[] dataToEncrypt, string encryptionPassword);

        byte[] Decrypt(byte[] encryptedData, string encryptionPassword);

        byte[] ComputeSha1(byte[] input);
    }
}
