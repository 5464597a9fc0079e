/*
 * Encrypts and decrypts strings with TripleDES in ECB mode, keyed by the MD5 hash of the ASCII key
 * text, and carries the ciphertext as Base64. Encrypt and Decrypt log any exception and return
 * null. TryDecrypt repeats the decryption without logging, and IsBase64Encoded uses it with SALT
 * as a probe. DataDB relies on that probe to decide whether a connection-string password needs
 * decrypting.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using NLog;

namespace OrchidDALBase
{
    public static class EncryptionHelper
    {
        /// <summary>
        /// Key text used by DataDB and IsBase64Encoded for connection-string passwords.
        /// </summary>
        internal const string SALT = "<ENCRYPTION_SALT>";

        private static Logger _logger = LogManager.GetCurrentClassLogger();

        public static string Encrypt(this string strToEncrypt, string strKey)
        {
            try
            {
                var objDESCrypto = new TripleDESCryptoServiceProvider();
                var objHashMD5 = new MD5CryptoServiceProvider();
                byte[] byteHash, byteBuff;
                var strTempKey = strKey;
                // MD5 yields 16 bytes, which TripleDES accepts as its key; decrypting needs the
                // same key text.
                byteHash = objHashMD5.ComputeHash(Encoding.ASCII.GetBytes(strTempKey));
                objDESCrypto.Key = byteHash;
                objDESCrypto.Mode = CipherMode.ECB;
                // Encoding.ASCII turns each non-ASCII character into '?', so such text does not
                // round-trip.
                byteBuff = Encoding.ASCII.GetBytes(strToEncrypt);
                return Convert.ToBase64String(objDESCrypto.CreateEncryptor()
                    .TransformFinalBlock(byteBuff, 0, byteBuff.Length));
            }
            catch (Exception ex)
            {
                _logger.Fatal(ex);
                return null;
            }
        }

        public static string Decrypt(this string strEncrypted, string strKey)
        {
            try
            {
                var objDESCrypto = new TripleDESCryptoServiceProvider();
                var objHashMD5 = new MD5CryptoServiceProvider();
                byte[] byteHash, byteBuff;
                var strTempKey = strKey;
                byteHash = objHashMD5.ComputeHash(Encoding.ASCII.GetBytes(strTempKey));
                objDESCrypto.Key = byteHash;
                objDESCrypto.Mode = CipherMode.ECB;
                // Text that is not valid Base64, or that fails to decrypt under this key, throws
                // here and ends in the catch, returning null.
                byteBuff = Convert.FromBase64String(strEncrypted);
                var strDecrypted = Encoding.ASCII.GetString(objDESCrypto.CreateDecryptor()
                    .TransformFinalBlock(byteBuff, 0, byteBuff.Length));
                objDESCrypto = null;
                return strDecrypted;
            }
            catch (Exception ex)
            {
                _logger.Fatal(ex);
                return null;
            }
        }


        public static bool IsBase64Encoded(string str)
        {
            try
            {
                // True only when the string decrypts under SALT to non-empty text; null, empty
                // input and text that fails to decrypt all give false.
                return !string.IsNullOrEmpty(str.TryDecrypt(SALT));
            }
            catch (Exception)
            {
                return false;
            }
        }


        /// <summary>
        /// Same steps as Decrypt, but every exception is swallowed without logging, so probing
        /// arbitrary strings writes nothing to the log.
        /// </summary>
        public static string TryDecrypt(this string strEncrypted, string strKey)
        {
            try
            {
                var objDESCrypto = new TripleDESCryptoServiceProvider();
                var objHashMD5 = new MD5CryptoServiceProvider();
                byte[] byteHash, byteBuff;
                var strTempKey = strKey;
                byteHash = objHashMD5.ComputeHash(Encoding.ASCII.GetBytes(strTempKey));
                objDESCrypto.Key = byteHash;
                objDESCrypto.Mode = CipherMode.ECB;
                byteBuff = Convert.FromBase64String(strEncrypted);
                var strDecrypted = Encoding.ASCII.GetString(objDESCrypto.CreateDecryptor()
                    .TransformFinalBlock(byteBuff, 0, byteBuff.Length));
                objDESCrypto = null;
                return strDecrypted;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
