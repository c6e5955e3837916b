/*
 * Checks the shared crypto helpers. String encryption must round-trip and give the same output on
 * every call, and the SHA-512 and SHA-1 helpers must give fixed lowercase hex. The TOTP generator
 * must match a local one-time-code computation. The local Totp helper is first checked against a
 * known code at T = 59 and then serves as the reference for the generator.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using CfsCommon.Lib;
using Xunit;

namespace CloudFileServer.Tests
{
    public class CfsCommonTests
    {
        [Fact]
        public void EncryptStringIsDeterministicAndDecryptsBack()
        {
            var plain = "パスワード1";
            var encrypted = StringEncryptor.EncryptString(plain);

            Assert.NotEqual(plain, encrypted);
            // Encryption must be deterministic: a second call on the same text gives the identical
            // string.
            Assert.Equal(encrypted, StringEncryptor.EncryptString(plain));
            Assert.Equal(plain, StringDecryptor.DecryptString(encrypted));
        }

        [Fact]
        public void HashesAreLowercaseHexOfValueFollowedBySalt()
        {
            Assert.Equal("4b8738168e129eed6a0e871abc542662a88faf8c3a81b918b045923a4c6e2a61f6ec5bfc3379433fd2037c4d10b150e00b8c0ddccfa9b57751f31231183c3989",
                Hash.HashStringBySha512("パスワード1", "user01"));
            Assert.Equal("4968640c4e7cddb7dfd2d542d8847148744e8986",
                Hash.HashStringBySha1("C001CB01_3f2504e0-4f89-11d3-9a0c-0305e82c3301"));
        }

        // RFC 6238 の HOTP 計算（30秒刻み、HMAC-SHA1、下6桁）
        private static string Totp(byte[] key, long unixSeconds)
        {
            // Worked: T = 59 gives counter 59 / 30 = 1. GetBytes yields its 8 bytes in machine
            // order, and Reverse makes them big-endian on a little-endian machine, as the HMAC
            // input needs.
            var counter = BitConverter.GetBytes(unixSeconds / 30);
            Array.Reverse(counter);
            using (var hmac = new HMACSHA1(key))
            {
                var h = hmac.ComputeHash(counter);
                // The low 4 bits of the last byte choose where the 4-byte window starts. Masking
                // its first byte with 0x7f keeps the number positive, and D6 pads the remainder
                // with leading zeros to 6 digits.
                var offset = h[h.Length - 1] & 0x0f;
                var code = ((h[offset] & 0x7f) << 24) | (h[offset + 1] << 16) | (h[offset + 2] << 8) | h[offset + 3];
                return (code % 1000000).ToString("D6");
            }
        }

        [Fact]
        public void DecryptSecretKeyToGenerateTOTPGivesCurrentRfc6238Code()
        {
            var key = Encoding.ASCII.GetBytes("12345678901234567890");
            // RFC 6238 付録Bの SHA1 の値 94287082（T = 59）の下6桁
            Assert.Equal("287082", Totp(key, 59));

            // The test expects this encrypted secret to give the same codes as key does in the
            // local computation.
            var encryptedSecret = StringEncryptor.EncryptString("GEZDGNBVGY3TQOJQGEZDGNBVGY3TQOJQ");
            string expected, actual;
            long before, after;
            // Repeats until both clock readings fall in the same 30-second window, so that
            // expected and actual come from the same counter.
            do
            {
                before = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                actual = MultiFactorAuthenticator.DecryptSecretKeyToGenerateTOTP(encryptedSecret);
                after = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                expected = Totp(key, before);
            } while (before / 30 != after / 30);

            Assert.Equal(expected, actual);
        }
    }
}
