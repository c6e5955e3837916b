/*
 * Produces the current one-time code for a stored second-factor secret. The secret is decrypted
 * with StringDecryptor, Base32-decoded into key bytes, and passed to OtpNet.
 */
using OtpNet;

namespace CfsCommon.Lib
{
    /// <summary>
    /// 多要素認証のワンタイムパスワード
    /// </summary>
    public static class MultiFactorAuthenticator
    {
        /// <summary>
        /// 暗号化された秘密鍵を復号し、現在のTOTP（RFC 6238：30秒、6桁、HMAC-SHA1）を生成する
        /// </summary>
        /// <param name="encryptedSecretKey"><see cref="StringEncryptor"/> で暗号化したBase32の秘密鍵</param>
        /// <returns>現在の認証コード（6桁の数字）</returns>
        public static string DecryptSecretKeyToGenerateTOTP(string encryptedSecretKey)
        {
            byte[] secretKey = Base32Encoding.ToBytes(StringDecryptor.DecryptString(encryptedSecretKey));
            // The code is computed from this machine's clock, so it changes every 30 seconds.
            return new Totp(secretKey).ComputeTotp();
        }
    }
}
