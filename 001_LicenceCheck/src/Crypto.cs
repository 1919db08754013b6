/*
 * Encrypts and decrypts strings with AES in CBC mode, producing and accepting Base64 text. Both
 * public methods build the same 32-byte key by hashing the static key string with SHA-256, and
 * both use the same 16-byte IV, so output of EncryptString round-trips through DecryptString on
 * any instance. Text is ASCII-encoded before encryption and ASCII-decoded after, so characters
 * outside ASCII come back as '?'.
 */
using System;

namespace Licence_Check
{
    public sealed class Crypto
    {
        static string sKey = "<ENCRYPTION_KEY>";

        public Crypto()
        {

        }

        public string EncryptString(string data)
        {
            // A SHA-256 digest is 32 bytes, so assigning it as the key selects AES-256. The IV is
            // a new 16-byte array, which matches the AES block size that the IV setter requires.
            byte[] ehash1 = System.Security.Cryptography.SHA256.Create().ComputeHash(System.Text.Encoding.ASCII.GetBytes(sKey));
            byte[] iv = new byte[16];

            return AES_Encrypt(data, ehash1, iv);
        }

        public string DecryptString(string data)
        {
            byte[] ehash1 = System.Security.Cryptography.SHA256.Create().ComputeHash(System.Text.Encoding.ASCII.GetBytes(sKey));
            byte[] iv = new byte[16];

            return AES_Decrypt(data, ehash1, iv);
        }

        /// <summary>
        /// Ciphertext length is the input rounded up to the next whole 16-byte block under the
        /// default PKCS7 padding. For example, a 4-byte input gives 16 bytes of ciphertext and 24
        /// Base64 characters.
        /// </summary>
        private string AES_Encrypt(string plainText, byte[] key, byte[] iv)
        {
            System.Security.Cryptography.Aes aesAlg = System.Security.Cryptography.Aes.Create();
            aesAlg.Mode = System.Security.Cryptography.CipherMode.CBC;
            aesAlg.Key = key;
            aesAlg.IV = iv;

            // Create an encryptor to perform the stream transform.
            System.IO.MemoryStream msEncrypt = new System.IO.MemoryStream();
            System.Security.Cryptography.ICryptoTransform encryptor = aesAlg.CreateEncryptor();
            System.Security.Cryptography.CryptoStream csEncrypt = new System.Security.Cryptography.CryptoStream(msEncrypt, encryptor, System.Security.Cryptography.CryptoStreamMode.Write);
            byte[] ha1 = System.Text.Encoding.ASCII.GetBytes(plainText);
            csEncrypt.Write(ha1, 0, ha1.Length);
            // FlushFinalBlock pads and writes the last block into the memory stream; calling
            // ToArray before it would leave that block out.
            csEncrypt.FlushFinalBlock();

            byte[] ciphertext = msEncrypt.ToArray();

            msEncrypt.Close();
            csEncrypt.Close();

            return Convert.ToBase64String(ciphertext);
        }

        /// <summary>
        /// Decryption runs a write-mode CryptoStream into an empty memory stream. Malformed Base64
        /// throws FormatException, and a wrong key or altered data usually throws
        /// CryptographicException at FlushFinalBlock when the padding check fails. The finally
        /// block closes both streams, but the exception still reaches the caller, and the
        /// Validate_Licence methods catch it.
        /// </summary>
        private string AES_Decrypt(string cipherText, byte[] key, byte[] iv)
        {
            System.Security.Cryptography.Aes aesAlg = System.Security.Cryptography.Aes.Create();
            aesAlg.Mode = System.Security.Cryptography.CipherMode.CBC;
            aesAlg.Key = key;
            aesAlg.IV = iv;

            // Create a decrytor to perform the stream transform.
            System.IO.MemoryStream msDecrypt = new System.IO.MemoryStream();
            System.Security.Cryptography.ICryptoTransform decryptor = aesAlg.CreateDecryptor();
            System.Security.Cryptography.CryptoStream csDecrypt = new System.Security.Cryptography.CryptoStream(msDecrypt, decryptor, System.Security.Cryptography.CryptoStreamMode.Write);

            string plaintext = string.Empty;
            try
            {
                byte[] ha1 = Convert.FromBase64String(cipherText);
                csDecrypt.Write(ha1, 0, ha1.Length);
                csDecrypt.FlushFinalBlock();

                byte[] cleartext = msDecrypt.ToArray();

                plaintext = System.Text.Encoding.ASCII.GetString(cleartext, 0, cleartext.Length);
            }
            finally
            {
                msDecrypt.Close();
                csDecrypt.Close();
            }

            return plaintext;
        }
    }
}
