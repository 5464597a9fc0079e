/*
 * Encrypts and decrypts strings. Encrypt and Decrypt feed fixed key and IV bytes into a private
 * AES-CBC pair that converts between UTF-8 text and Base64 ciphertext, so Decrypt reverses Encrypt
 * only while both build identical bytes. EncryptString is a separate TripleDES path keyed from a
 * caller's string. Every public method catches any exception, logs it with Session.UserName and
 * returns null.
 */
using NLog;
using System;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Text;

namespace DraroTra.Common
{
    public static class StringFunctions
    {
        /// <summary>
        /// Shared logger named AppLog, used by every catch block.
        /// </summary>
        static Logger _logger = LogManager.GetLogger("AppLog");
        public static string Encrypt(string text)
        {
            try
            {
                // Decrypt must build these same key and IV bytes, or its output will not match.
                byte[] key = Encoding.ASCII.GetBytes("REPLACE_WITH_32_BYTE_SECRET_KEY!");
                byte[] iv = Encoding.ASCII.GetBytes("REPLACE_WITH_IV!");

                string encryptedBase64 = EncryptStringToBytes_Aes(text, key, iv);

                return encryptedBase64;
            }
            catch (Exception ex)
            {
                _logger.Fatal("ImportWorker|" + Session.UserName + "|" + ex);
                _logger.Fatal("ImportWorker|" + Session.UserName + "|");
                // Any failure, including null or empty text, yields null rather than an exception.
                return null;
            }
        }
        public static string Decrypt(string strToDecrypt)
        {
            try
            {
                // Malformed Base64 throws FormatException here, and the catch turns it into null.
                byte[] toEncryptArray = Convert.FromBase64String(strToDecrypt);
                byte[] key = Encoding.ASCII.GetBytes("REPLACE_WITH_32_BYTE_SECRET_KEY!");
                byte[] iv = Encoding.ASCII.GetBytes("REPLACE_WITH_IV!");

                return DecryptStringFromBytes_Aes(toEncryptArray, key, iv);
            }
            catch (Exception ex)
            {
                _logger.Fatal("ImportWorker|" + Session.UserName + "|" + ex);
                _logger.Fatal("ImportWorker|" + Session.UserName + "|");
                return null;
            }
        }

        private static string EncryptStringToBytes_Aes(string plainText, byte[] Key, byte[] IV)
        {
            if (plainText == null || plainText.Length <= 0)
                throw new ArgumentNullException("Text to encrypt is null or empty");

            if (Key == null || Key.Length == 0)
                throw new ArgumentNullException("Key is null or empty");

            if (IV == null || IV.Length == 0)
                throw new ArgumentNullException("IV is null or empty");
            AesCryptoServiceProvider aesAlg = new AesCryptoServiceProvider();
            // CBC with the default PKCS7 padding rounds the output up to whole 16-byte blocks: 5
            // UTF-8 bytes give 16, and 16 bytes give 32.
            aesAlg.Mode = CipherMode.CBC;
            aesAlg.Key = Key;
            aesAlg.IV = IV;

            // UTF-8 here matches the decode step in DecryptStringFromBytes_Aes.
            byte[] inputBytes = Encoding.UTF8.GetBytes(plainText);
            byte[] encryptedBytes = aesAlg.CreateEncryptor().TransformFinalBlock(inputBytes, 0, inputBytes.Length);

            return Convert.ToBase64String(encryptedBytes);

        }
        private static string DecryptStringFromBytes_Aes(byte[] cipherText, byte[] Key, byte[] IV)
        {
            if (cipherText == null || cipherText.Length == 0)
            { throw new ArgumentNullException("Decryption text is null or empty"); }
            if (Key == null || Key.Length == 0)
            { throw new ArgumentNullException("Key is null or empty"); }
            if (IV == null || IV.Length == 0)
            { throw new ArgumentNullException("IV is null or empty"); }



            AesCryptoServiceProvider aesAlg = new AesCryptoServiceProvider();
            aesAlg.Key = Key;
            aesAlg.IV = IV;
            aesAlg.Mode = CipherMode.CBC;

            // Decrypts the whole buffer in one call and removes the padding; a wrong key or
            // altered data normally fails at this step.
            string strData = Encoding.UTF8.GetString(aesAlg.CreateDecryptor().TransformFinalBlock(cipherText, 0, cipherText.Length));
            return strData;
        }
        /// <summary>
        /// Extension method: the MD5 hash of the key string becomes a 16-byte TripleDES key, used
        /// in ECB mode, and the result is returned as Base64.
        /// </summary>
        public static string EncryptString(this string strToEncrypt, string strKey)
        {
            try
            {
                TripleDESCryptoServiceProvider objDESCrypto = new TripleDESCryptoServiceProvider();
                MD5CryptoServiceProvider objHashMD5 = new MD5CryptoServiceProvider();

                byte[] byteHash = objHashMD5.ComputeHash(ASCIIEncoding.ASCII.GetBytes(strKey));

                objDESCrypto.Key = byteHash;
                objDESCrypto.Mode = CipherMode.ECB;

                // ASCII encoding turns non-ASCII characters into '?' before encryption.
                byte[] byteBuff = ASCIIEncoding.ASCII.GetBytes(strToEncrypt);

                return Convert.ToBase64String(objDESCrypto.CreateEncryptor().TransformFinalBlock(byteBuff, 0, byteBuff.Length));
            }
            catch (Exception ex)
            {
                _logger.Error("ImportWorker|" + Session.UserName + "|" + ex);
                return null;
            }
        }
    }
}
