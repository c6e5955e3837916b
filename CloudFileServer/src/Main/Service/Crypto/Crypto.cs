/*
 * Decrypts password-protected data with Rijndael. Each public method derives the key and IV from
 * the password with Rfc2898DeriveBytes, using 1000 iterations and a fixed salt. It then pushes the
 * input through a write-mode decrypting CryptoStream in 10 MiB chunks. Decrypt goes from file to
 * file, DecryptStream returns the plaintext of a stream in a MemoryStream, and DecryptStream2 does
 * the stream step and then a file-to-file step. All methods record progress in the shared
 * ProgressData, with SubMax as the input length and SubValue as bytes read, and stop when Cancel
 * has set the flag. Access, I/O and argument errors are rethrown as CantAccessFileException, while
 * CryptographicException is logged and rethrown unchanged.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

using CloudFileServer.Lib;
using CloudFileServer.Lib.Logger;
using CloudFileServer.Lib.Progress;

namespace CloudFileServer.Main.Service.Crypto
{
    /// <summary>
    /// ファイル操作の際に開けない・・・など
    /// </summary>
    class CantAccessFileException : Exception
    {
        /// <summary>
        /// Carries a ready-to-show message; Decryptor throws it in place of
        /// UnauthorizedAccessException, IOException and ArgumentException, so callers catch one
        /// type for path and access problems.
        /// </summary>
        public CantAccessFileException(string message) : base(message) { }
    }

    /// <summary>
    /// アーカイブファイルを復号化するクラス
    /// </summary>
    class Decryptor : IDecryptor
    {
        /// <summary>
        /// Chunk size of 10485760 bytes, that is 10 × 1024 × 1024 = 10 MiB; each decrypt call
        /// allocates one buffer of this size per read loop.
        /// </summary>
        private const int BUFFER_SIZE = 10485760;
        private IObserver<ProgressData> observer;
        /// <summary>
        /// Progress target passed in by the caller; every method resets SubValue to 0, sets SubMax
        /// to the input length and moves SubValue to the read position after each chunk.
        /// </summary>
        private ProgressData progressData;
        /// <summary>
        /// Set by Cancel and never cleared, so once cancelled, every later call on this instance
        /// returns at its first chunk check.
        /// </summary>
        private bool isCanceled;

        public Decryptor(ProgressData progressData)
        {
            this.progressData = progressData;
        }

        /// <summary>
        /// Decrypts the file at sourcePath into targetPath, creating or truncating the target. On
        /// cancel it returns early, leaving a partly written target and skipping the final progress
        /// update.
        /// </summary>
        public void Decrypt(string sourcePath, string targetPath, string password)
        {
            this.progressData.SubValue = 0;
            this.Notify();

            // A new RijndaelManaged with its default sizes (256-bit key, 128-bit block, CBC mode);
            // the data must have been encrypted with the same password, salt, iteration count and
            // padding, or decryption fails with CryptographicException.
            RijndaelManaged rijndael = new RijndaelManaged();

            // The salt is the UTF-8 bytes of a fixed string, identical in all three methods;
            // Rfc2898DeriveBytes needs at least 8 bytes of salt.
            byte[] salt = System.Text.Encoding.UTF8.GetBytes("saltは必ず8バイト以上");
            Rfc2898DeriveBytes rfc2898 = new Rfc2898DeriveBytes(password, salt);

            // パスワードから共有キーと初期化ベクタを作るときの、ハッシュ生成の手順の反復処理回数を指定する 
            rfc2898.IterationCount = 1000;

            // Key and IV come from one derived byte sequence: first KeySize/8 = 32 bytes for the
            // key, then the next BlockSize/8 = 16 bytes for the IV, so swapping these two calls
            // gives different values.
            rijndael.Key = rfc2898.GetBytes(rijndael.KeySize / 8);
            rijndael.IV = rfc2898.GetBytes(rijndael.BlockSize / 8);
            // With PKCS7 the pad bytes are checked and stripped when the final block is flushed,
            // which is where a wrong password usually shows up as an error.
            rijndael.Padding = PaddingMode.PKCS7;

            try
            {
                //読み込むためのストリームを開く
                using (Stream source = new FileStream(sourcePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    //書き込むためのストリームを開く
                    using (Stream target = new FileStream(targetPath, FileMode.Create, FileAccess.Write, FileShare.Read))
                    {
                        //パスワードから共有キーを作る                    
                        using (ICryptoTransform decryptor = rijndael.CreateDecryptor())
                        {
                            // Ciphertext is written into this stream and plaintext comes out into
                            // target; leaving the using block flushes the last padded block before
                            // the file is closed.
                            using (Stream cryptoStream = new CryptoStream(target, decryptor, CryptoStreamMode.Write))
                            {
                                // Progress counts ciphertext bytes read; for example, a 25 MiB
                                // file takes three chunks, and SubValue moves to 10, 20 and then
                                // 25 MiB.
                                this.progressData.SubMax = source.Length ;
                                this.Notify();

                                //バッファを作る
                                byte[] buffer = new byte[Decryptor.BUFFER_SIZE];
                                int readBytes;
                                while ((readBytes = source.Read(buffer, 0, buffer.Length)) > 0)
                                {
                                    // キャンセルされていたら中断
                                    if (this.isCanceled) return;

                                    //書き込む
                                    cryptoStream.Write(buffer, 0, readBytes);

                                    this.progressData.SubValue = source.Position;
                                    this.Notify();
                                }
                            }
                        }
                    }
                }
            }
            catch (CryptographicException e)
            {
                // Padding or data errors are logged and rethrown as is rather than wrapped, so
                // callers see the original CryptographicException.
                Logger.SendErrorLog(e, "****復号化処理でエラー発生（処理中は無視している）****");
                throw;
            }
            catch (UnauthorizedAccessException e)
            {
                throw new CantAccessFileException(string.Format(Properties.Resources.MsgCantAccessFile, e.Message));
            }
            catch (IOException e)
            {
                throw new CantAccessFileException(string.Format(Properties.Resources.MsgCantAccessFile, e.Message));
            }
            catch (ArgumentException)
            {
                // For any ArgumentException raised in the try block, the message is formatted with
                // targetPath.
                throw new CantAccessFileException(string.Format(Properties.Resources.MsgInvalidDownloadPath, targetPath));
            }

            // Reached only when the loop finishes without cancel or exception, and fills the
            // progress bar.
            this.progressData.SubValue = this.progressData.SubMax;
            this.Notify();
        }

        /// <summary>
        /// Decrypts all of stream from position 0 into a new MemoryStream and returns it, or
        /// returns null when cancelled. The using block disposes the input stream on exit, and the
        /// returned stream is positioned at its end, so a reader must seek back first.
        /// </summary>
        public System.IO.MemoryStream DecryptStream(System.IO.Stream stream, string password)
        {
            System.IO.MemoryStream ms = null;

            this.progressData.SubValue = 0;
            this.Notify();

            RijndaelManaged rijndael = new RijndaelManaged();

            byte[] salt = System.Text.Encoding.UTF8.GetBytes("saltは必ず8バイト以上");
            Rfc2898DeriveBytes rfc2898 = new Rfc2898DeriveBytes(password, salt);

            // パスワードから共有キーと初期化ベクタを作るときの、ハッシュ生成の手順の反復処理回数を指定する 
            rfc2898.IterationCount = 1000;

            rijndael.Key = rfc2898.GetBytes(rijndael.KeySize / 8);
            rijndael.IV = rfc2898.GetBytes(rijndael.BlockSize / 8);
            rijndael.Padding = PaddingMode.PKCS7;

            try
            {
                ms = new System.IO.MemoryStream();

                using (Stream source = stream)
                {
                    using (ICryptoTransform decryptor = rijndael.CreateDecryptor())
                    {
                        // This CryptoStream is not disposed, which leaves ms open for the caller;
                        // the final block therefore has to be flushed by hand in the loop.
                        CryptoStream cryptoStream = new CryptoStream(ms, decryptor, CryptoStreamMode.Write);
                        
                        // キャンセルされていたら中断
                        if (this.isCanceled) return null;

                        this.progressData.SubMax = source.Length;
                        this.Notify();

                        //バッファを作る
                        byte[] buffer = new byte[Decryptor.BUFFER_SIZE];
                        int readBytes;

                        // Length and Seek both need a seekable stream; reading always starts at
                        // the beginning, whatever the stream's current position.
                        source.Seek(0, SeekOrigin.Begin);

                        while ((readBytes = source.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            // キャンセルされていたら中断
                            if (this.isCanceled) return null;

                            //書き込む
                            cryptoStream.Write(buffer, 0, readBytes);

                            // After the last chunk the final block is flushed explicitly, which
                            // strips the padding and writes the last plaintext block into ms. For
                            // an empty source the loop body never runs, so ms is returned empty.
                            if (source.Position >= source.Length) cryptoStream.FlushFinalBlock();

                            this.progressData.SubValue = source.Position;
                            this.Notify();
                        }
                    }
                }
            }
            catch (CryptographicException e)
            {
                Logger.SendErrorLog(e, "****復号化処理でエラー発生（処理中は無視している）****");
                throw;
            }
            catch (UnauthorizedAccessException e)
            {
                throw new CantAccessFileException(string.Format(Properties.Resources.MsgCantAccessFile, e.Message));
            }
            catch (System.IO.IOException e)
            {
                throw new CantAccessFileException(string.Format(Properties.Resources.MsgCantAccessFile, e.Message));
            }
            catch (ArgumentException)
            {
                // No path is known for a stream, so the message is formatted with an empty string.
                throw new CantAccessFileException(string.Format(Properties.Resources.MsgInvalidDownloadPath, string.Empty));
            }

            this.progressData.SubValue = this.progressData.SubMax;
            this.Notify();

            return ms;
        }

        /// <summary>
        /// Decrypts stream into a MemoryStream, which is returned, while a second transform
        /// decrypts the same chunks into Stream.Null. It then decrypts the file at sourcePath into
        /// targetPath as Decrypt does. It returns null when cancelled in either phase.
        /// </summary>
        public System.IO.Stream DecryptStream2(System.IO.Stream stream, string sourcePath, string targetPath, string password)
        {
            System.IO.Stream ms = null;

            this.progressData.SubValue = 0;
            this.Notify();

            RijndaelManaged rijndael = new RijndaelManaged();

            byte[] salt = System.Text.Encoding.UTF8.GetBytes("saltは必ず8バイト以上");
            Rfc2898DeriveBytes rfc2898 = new Rfc2898DeriveBytes(password, salt);

            // パスワードから共有キーと初期化ベクタを作るときの、ハッシュ生成の手順の反復処理回数を指定する 
            rfc2898.IterationCount = 1000;

            rijndael.Key = rfc2898.GetBytes(rijndael.KeySize / 8);
            rijndael.IV = rfc2898.GetBytes(rijndael.BlockSize / 8);
            rijndael.Padding = PaddingMode.PKCS7;

            try
            {
                ms = new System.IO.MemoryStream();

                // The stacked usings release the input stream, Stream.Null and both transforms
                // together when this block ends; ms stays open.
                using (Stream source = stream)
                using (Stream source2 = Stream.Null)
                using (ICryptoTransform streamDecryptor = rijndael.CreateDecryptor())
                using (ICryptoTransform streamDecryptor2 = rijndael.CreateDecryptor())
                {
                    CryptoStream cryptoStream = new CryptoStream(ms, streamDecryptor, CryptoStreamMode.Write);
                    // Output written to Stream.Null is discarded, so only the decrypting transform
                    // itself runs on this second copy.
                    CryptoStream cryptoStream2 = new CryptoStream(source2, streamDecryptor2, CryptoStreamMode.Write);
                    
                    this.progressData.SubMax = source.Length;
                    this.Notify();

                    //バッファを作る
                    byte[] buffer = new byte[Decryptor.BUFFER_SIZE];
                    int readBytes;

                    source.Seek(0, SeekOrigin.Begin);

                    while ((readBytes = source.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        // キャンセルされていたら中断
                        if (this.isCanceled) return null;

                        //書き込む
                        cryptoStream.Write(buffer, 0, readBytes);
                        cryptoStream2.Write(buffer, 0, readBytes);

                        // Both streams are finished together once the whole input has been read,
                        // so both see the final padded block.
                        if (source.Position >= source.Length)
                        {
                            cryptoStream.FlushFinalBlock();
                            cryptoStream2.FlushFinalBlock();
                        }

                        this.progressData.SubValue = source.Position;
                        this.Notify();
                    }
                }



                //読み込むためのストリームを開く
                using (Stream source = new FileStream(sourcePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    //書き込むためのストリームを開く
                    using (Stream target = new FileStream(targetPath, FileMode.Create, FileAccess.Write, FileShare.Read))
                    {
                        //パスワードから共有キーを作る                    
                        using (ICryptoTransform decryptor = rijndael.CreateDecryptor())
                        {
                            using (Stream cryptoStream = new CryptoStream(target, decryptor, CryptoStreamMode.Write))
                            {
                                // SubMax switches to the file's length without SubValue first
                                // returning to 0, so progress jumps from the stream phase's total
                                // to the first file chunk's position.
                                this.progressData.SubMax = source.Length;
                                this.Notify();

                                //バッファを作る
                                byte[] buffer = new byte[Decryptor.BUFFER_SIZE];
                                int readBytes;
                                while ((readBytes = source.Read(buffer, 0, buffer.Length)) > 0)
                                {
                                    // キャンセルされていたら中断
                                    if (this.isCanceled) return null;

                                    //書き込む
                                    cryptoStream.Write(buffer, 0, readBytes);

                                    this.progressData.SubValue = source.Position;
                                    this.Notify();
                                }
                            }
                        }
                    }
                }
            }
            catch (CryptographicException e)
            {
                Logger.SendErrorLog(e, "****復号化処理でエラー発生（処理中は無視している）****");
                throw;
            }
            catch (UnauthorizedAccessException e)
            {
                throw new CantAccessFileException(string.Format(Properties.Resources.MsgCantAccessFile, e.Message));
            }
            catch (System.IO.IOException e)
            {
                throw new CantAccessFileException(string.Format(Properties.Resources.MsgCantAccessFile, e.Message));
            }
            catch (ArgumentException)
            {
                throw new CantAccessFileException(string.Format(Properties.Resources.MsgInvalidDownloadPath, string.Empty));
            }

            this.progressData.SubValue = this.progressData.SubMax;
            this.Notify();

            // Holds the plaintext from the first phase, positioned at its end.
            return ms;


        }

        private void Notify()
        {
        }

        public IDisposable Subscribe(IObserver<ProgressData> observer)
        {
            this.observer = observer;

            return null;
        }

        /// <summary>
        /// Only sets the flag; a running loop sees it at its next chunk, so up to one more 10 MiB
        /// chunk may have been written before the method returns.
        /// </summary>
        public void Cancel()
        {
            this.isCanceled = true;
        }
    }
}
