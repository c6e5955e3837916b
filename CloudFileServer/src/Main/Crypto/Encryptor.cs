/*
 * Encrypts a file with Rijndael and PKCS7 padding, using a key and an IV that are both derived
 * from the password with PBKDF2 (Rfc2898DeriveBytes) and a fixed salt. The source is read in
 * chunks and each chunk is written through a CryptoStream into the target file. Progress goes into
 * the ProgressData passed to the constructor, and each change is pushed to the single observer.
 * Cancel sets a flag that the loop checks once per chunk, and a later Subscribe replaces any
 * earlier observer.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using CloudFileServer.Lib.Progress;

namespace CloudFileServer.Main.Crypto
{
    class Encryptor : IEncryptor, IObservable<ProgressData>, ICancelable
    {
        /// <summary>
        /// Each read takes up to 10,485,760 bytes, so a 25 MiB file is encrypted in three reads.
        /// </summary>
        private const int BUFFER_SIZE = 1024 * 1024 * 10;

        private IObserver<ProgressData> observer;
        private ProgressData progressData;
        private bool isCanceled;

        public Encryptor(ProgressData progress)
        {
            this.progressData = progress;
        }

        public void Encrypt(string sourcePath, string targetPath, string password)
        {
            progressData.SubValue = 0;
            Notify();

            // アルゴリズムの準備
            RijndaelManaged rijndael = new RijndaelManaged();

            // saltの準備
            byte[] salt = Encoding.UTF8.GetBytes("saltは必ず8バイト以上");

            // IVの作成、パスから鍵の作成の準備
            Rfc2898DeriveBytes d = new Rfc2898DeriveBytes(password, salt);

            // アルゴリズムに関数を設定
            d.IterationCount = 1000;
            // The key and the IV come from the same derived byte stream in order. With the default
            // 256-bit key and 128-bit block, the first 32 bytes become the key and the next 16
            // become the IV, so decryption must derive them in the same order.
            rijndael.Key = d.GetBytes(rijndael.KeySize / 8);
            rijndael.IV = d.GetBytes(rijndael.BlockSize / 8);
            rijndael.Padding = PaddingMode.PKCS7;

            using (Stream sourceStream = new FileStream(sourcePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (Stream targetStream = new FileStream(targetPath, FileMode.Create, FileAccess.Write, FileShare.Read))
            using (ICryptoTransform encryptor = rijndael.CreateEncryptor())
            using (Stream encryptStream = new CryptoStream(targetStream, encryptor, CryptoStreamMode.Write))
            {
                // sourceStreamのファイルを分割して順次暗号化し、encryptStreamに流し込んでいく
                progressData.SubMax = sourceStream.Length;
                Notify();

                byte[] buffer = new byte[BUFFER_SIZE];
                int readSize;
                while ((readSize = sourceStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    // The flag is checked after a read but before its write. Returning here lets
                    // the using blocks dispose the streams, so the target keeps only the chunks
                    // already written and the final progress notification is skipped.
                    if (isCanceled) return;

                    encryptStream.Write(buffer, 0, readSize);

                    // Position counts source bytes consumed, not encrypted bytes written, so
                    // SubValue ends equal to SubMax.
                    progressData.SubValue = sourceStream.Position;
                    Notify();
                }
            }

            // ファイルの暗号化終了
            progressData.SubValue = progressData.SubMax;
            Notify();
        }

        private void Notify()
        {
            // With no subscriber, progress values still change but nobody is notified.
            if (observer != null)
            {
                observer.OnNext(progressData);
            }
        }

        public IDisposable Subscribe(IObserver<ProgressData> observer)
        {
            this.observer = observer;

            return null;
        }

        public void Cancel()
        {
            this.isCanceled = true;
        }
    }
}
