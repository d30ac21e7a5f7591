/*
 * AES in the default CBC mode with PKCS7 padding, where the text is the hex of the IV followed by
 * the cipher bytes. Encrypt writes upper-case hex with a fresh IV, and Decrypt splits the IV back
 * off. The one-argument Decrypt and Decrypt16 use configured keys taken as raw UTF-8 bytes of
 * exactly 32 or 16 bytes, while DeriveKey hashes any passphrase with SHA-256 into a 32-byte key
 * for the two-argument methods.
 */
#region Using Directives
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using FT.GenericBL;
#endregion

namespace FT.PG.ATOM
{
    // AES-CBC; the text is hex of the 16-byte IV followed by the cipher text.
    public static class AES
    {
        /// <summary>
        /// Throws on invalid UTF-8 instead of substituting, so plain bytes from a wrong key that
        /// still pass the padding check fail instead of coming back garbled.
        /// </summary>
        private static readonly Encoding encStrictUTF8 = new UTF8Encoding(false, true);

        public static string Decrypt(string strCipherText)
        {
            return Decrypt(strCipherText, KeyOfSize(ConfigManager.PG_AES256_KEY, 32));
        }

        public static string Decrypt16(string strCipherText)
        {
            return Decrypt(strCipherText, KeyOfSize(ConfigManager.PG_AES128_KEY, 16));
        }

        public static byte[] DeriveKey(string strKey)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return sha.ComputeHash(Encoding.UTF8.GetBytes(strKey));
            }
        }

        public static string Encrypt(string strPlainText, byte[] arrKey)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = arrKey;
                // A new random IV each call means the same text encrypts differently every time.
                aes.GenerateIV();
                byte[] arrPlain = Encoding.UTF8.GetBytes(strPlainText);
                byte[] arrCipher = aes.CreateEncryptor().TransformFinalBlock(arrPlain, 0, arrPlain.Length);
                // A 5-byte text pads to one 16-byte block, so the output is 16 IV bytes plus 16
                // cipher bytes, that is 64 hex characters.
                return String.Concat(aes.IV.Concat(arrCipher).Select(b => b.ToString("X2")));
            }
        }

        public static string Decrypt(string strCipherText, byte[] arrKey)
        {
            string strHex = strCipherText.Trim();
            // 64 hex characters is the IV plus one block, and a multiple of 32 means whole 16-byte
            // blocks.
            if (strHex.Length < 64 || strHex.Length % 32 != 0)
            {
                throw new CryptographicException("Not an AES cipher text.");
            }
            // A pair that isn't hex throws FormatException rather than CryptographicException.
            byte[] arrData = Enumerable.Range(0, strHex.Length / 2).Select(i => Convert.ToByte(strHex.Substring(i * 2, 2), 16)).ToArray();
            using (Aes aes = Aes.Create())
            {
                aes.Key = arrKey;
                aes.IV = arrData.Take(16).ToArray();
                // Data or a key that doesn't match usually fails here with a padding
                // CryptographicException.
                byte[] arrPlain = aes.CreateDecryptor().TransformFinalBlock(arrData, 16, arrData.Length - 16);
                return encStrictUTF8.GetString(arrPlain);
            }
        }

        private static byte[] KeyOfSize(string strKey, int intSize)
        {
            // The size counts UTF-8 bytes, so a character outside ASCII uses more than one of
            // them.
            byte[] arrKey = Encoding.UTF8.GetBytes(strKey);
            if (arrKey.Length != intSize)
            {
                throw new CryptographicException("The AES key must be " + intSize + " bytes.");
            }
            return arrKey;
        }
    }
}
