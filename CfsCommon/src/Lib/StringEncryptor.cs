/*
 * Encrypts strings with AES and returns them as Base64. The key and IV are derived once, in the
 * static constructor. CreateAes builds the algorithm, and StringDecryptor uses the same method so
 * both directions share identical settings.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace CfsCommon.Lib
{
    /// <summary>
    /// 文字列の暗号化（パスワード、MACアドレス、接続文字列などの保存・送信用）
    /// </summary>
    public static class StringEncryptor
    {
        // 鍵とIVは固定のパスフレーズから作る。同じ平文は常に同じ暗号文になるので、
        // 保存済みの暗号文と新たに暗号化した値をそのまま比較できる。
        private static readonly byte[] key;
        /// <summary>
        /// Holds the 16 bytes of the derived stream that follow the 32 key bytes.
        /// </summary>
        private static readonly byte[] iv;

        static StringEncryptor()
        {
            // PBKDF2 with 1000 iterations over a fixed passphrase and salt. The two GetBytes calls
            // continue one output stream, so the key and IV are different bytes.
            using (var d = new Rfc2898DeriveBytes("CfsCommon.Lib.StringEncryptor", Encoding.UTF8.GetBytes("CfsCommon salt"), 1000))
            {
                key = d.GetBytes(32);
                iv = d.GetBytes(16);
            }
        }

        /// <summary>
        /// 暗号化・復号に使うアルゴリズム（AES-256、CBC、PKCS7）を作る
        /// </summary>
        internal static Aes CreateAes()
        {
            // Returns a new instance on each call, which the caller owns and disposes. Both shown
            // callers do this with using.
            Aes aes = Aes.Create();
            aes.Key = key;
            aes.IV = iv;
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            return aes;
        }

        /// <summary>
        /// 文字列を暗号化する
        /// </summary>
        /// <param name="value">平文（UTF-8として暗号化する）</param>
        /// <returns>暗号文のBase64文字列</returns>
        public static string EncryptString(string value)
        {
            byte[] plain = Encoding.UTF8.GetBytes(value);
            using (Aes aes = CreateAes())
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                // PKCS7 pads the output to a multiple of 16 bytes. A 5-byte plaintext becomes 16
                // bytes, or 24 Base64 characters; a 16-byte plaintext gains a full padding block
                // and becomes 32 bytes, or 44 characters.
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
            }
        }
    }
}
