/*
 * Turns a string into a lowercase hexadecimal digest. One method hashes the UTF-8 bytes of the
 * value with the salt appended using SHA-512, the other hashes the value alone using SHA-1, and
 * both pass the raw hash to ToHex for formatting.
 */
using System.Security.Cryptography;
using System.Text;

namespace CfsCommon.Lib
{
    /// <summary>
    /// 文字列のハッシュ値（小文字の16進文字列）
    /// </summary>
    public static class Hash
    {
        /// <summary>
        /// SHA-512でハッシュ化する（パスワードの保存用）
        /// </summary>
        /// <param name="value">ハッシュ化する文字列</param>
        /// <param name="salt">ソルト（ユーザIDなど）。value の後ろに連結してからハッシュ化する</param>
        /// <returns>UTF-8の value + salt のSHA-512（128文字の小文字16進）</returns>
        public static string HashStringBySha512(string value, string salt)
        {
            // Each call creates its own algorithm instance and disposes it afterwards, so nothing
            // is shared between calls.
            using (var sha512 = SHA512.Create())
            {
                // String concatenation treats a null salt as empty, so a null salt gives the same
                // result as hashing the value alone.
                return ToHex(sha512.ComputeHash(Encoding.UTF8.GetBytes(value + salt)));
            }
        }

        /// <summary>
        /// SHA-1でハッシュ化する（Blobコンテナ名に使える小文字の英数字になる）
        /// </summary>
        /// <param name="value">ハッシュ化する文字列</param>
        /// <returns>UTF-8の value のSHA-1（40文字の小文字16進）</returns>
        public static string HashStringBySha1(string value)
        {
            using (var sha1 = SHA1.Create())
            {
                return ToHex(sha1.ComputeHash(Encoding.UTF8.GetBytes(value)));
            }
        }

        /// <summary>
        /// Writes two lowercase digits per byte, for example 0x0A as "0a" and 255 as "ff". The
        /// builder is sized to exactly twice the byte count.
        /// </summary>
        private static string ToHex(byte[] hash)
        {
            var sb = new StringBuilder(hash.Length * 2);
            foreach (byte b in hash)
            {
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
