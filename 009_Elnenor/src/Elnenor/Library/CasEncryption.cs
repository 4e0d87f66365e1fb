using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace Elnenor.Library
{
    /// <summary>
    /// Symmetric encryption of the library's own strings and files (stored passwords, the
    /// users file, project and settings files). AES with a key derived from a pass phrase; each
    /// encrypted value starts with its IV. Strings get an IV derived from the key, so that the same
    /// text always encrypts the same way: stored passwords are compared encrypted.
    /// </summary>
    public static class CasEncryption
    {
        /// <summary>
        /// The pass phrase used when none is given.
        /// </summary>
        public static string Key = "Elnenor.Library.CasEncryption";

        public static string EncryptString(string plainText)
        {
            if (plainText == null)
                return null;
            return Convert.ToBase64String(encrypt(Encoding.UTF8.GetBytes(plainText), Key, true));
        }

        /// <summary>
        /// Returns the text unchanged when it is not an encrypted value, so plain values stored
        /// before encryption still read.
        /// </summary>
        public static string DecryptString(string cipherText)
        {
            if (string.IsNullOrEmpty(cipherText))
                return cipherText;
            try
            {
                return Encoding.UTF8.GetString(decrypt(Convert.FromBase64String(cipherText), Key));
            }
            catch (FormatException)
            {
                return cipherText;
            }
            catch (CryptographicException)
            {
                return cipherText;
            }
        }

        public static void EncryptFile(string sourcePath, string targetPath, string key)
        {
            File.WriteAllBytes(targetPath, encrypt(File.ReadAllBytes(sourcePath), key));
        }

        public static void DecryptFile(string sourcePath, string targetPath, string key)
        {
            File.WriteAllBytes(targetPath, decrypt(File.ReadAllBytes(sourcePath), key));
        }

        public static bool EncryptXMLFile(XmlDocument document, string path)
        {
            try
            {
                File.WriteAllBytes(path, encrypt(Encoding.UTF8.GetBytes(document.OuterXml), Key));
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads an encrypted XML file; a file that is plain XML is read as it is.
        /// </summary>
        public static XmlDocument DecryptXMLFile(string path)
        {
            byte[] data = File.ReadAllBytes(path);
            XmlDocument document = new XmlDocument();
            string text;
            try
            {
                text = Encoding.UTF8.GetString(decrypt(data, Key));
            }
            catch (CryptographicException)
            {
                text = Encoding.UTF8.GetString(data);
            }
            document.LoadXml(text.TrimStart('\uFEFF'));
            return document;
        }

        private static byte[] encrypt(byte[] data, string key, bool fixedIV = false)
        {
            using (Aes aes = createAes(key))
            {
                if (fixedIV)
                {
                    using (MD5 md5 = MD5.Create())
                        aes.IV = md5.ComputeHash(aes.Key);
                }
                else
                    aes.GenerateIV();
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    byte[] cipher = encryptor.TransformFinalBlock(data, 0, data.Length);
                    byte[] result = new byte[aes.IV.Length + cipher.Length];
                    Buffer.BlockCopy(aes.IV, 0, result, 0, aes.IV.Length);
                    Buffer.BlockCopy(cipher, 0, result, aes.IV.Length, cipher.Length);
                    return result;
                }
            }
        }

        private static byte[] decrypt(byte[] data, string key)
        {
            using (Aes aes = createAes(key))
            {
                int ivLength = aes.BlockSize / 8;
                if (data.Length < ivLength * 2 || data.Length % ivLength != 0)
                    throw new CryptographicException("Not an encrypted value.");
                byte[] iv = new byte[ivLength];
                Buffer.BlockCopy(data, 0, iv, 0, ivLength);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    return decryptor.TransformFinalBlock(data, ivLength, data.Length - ivLength);
                }
            }
        }

        private static Aes createAes(string key)
        {
            Aes aes = Aes.Create();
            using (SHA256 sha = SHA256.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key ?? Key));
            }
            return aes;
        }
    }
}
