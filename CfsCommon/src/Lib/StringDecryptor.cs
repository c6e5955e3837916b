/*
 * Reverses StringEncryptor.EncryptString by Base64-decoding the text and decrypting it with the
 * same AES settings.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace CfsCommon.Lib
{
    /// <summary>
    /// <see cref="StringEncryptor"/> で暗号化した文字列の復号
    /// </summary>
    public static class StringDecryptor
    {
        /// <summary>
        /// 文字列を復号する
        /// </summary>
        /// <param name="value">暗号文のBase64文字列</param>
        /// <returns>平文</returns>
        public static string DecryptString(string value)
        {
            byte[] encrypted = Convert.FromBase64String(value);
            // Reusing StringEncryptor.CreateAes means only ciphertext made by EncryptString
            // decrypts. Invalid Base64 throws FormatException, and text that does not unpad
            // correctly throws CryptographicException.
            using (Aes aes = StringEncryptor.CreateAes())
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(encrypted, 0, encrypted.Length));
            }
        }
    }
}
