namespace CloudFileServer.Main.Service.Crypto
{
    /// <summary>
    /// ファイルを復号化するインターフェイスです。
    /// </summary>
    interface IDecryptor
    {
        /// <summary>
        /// ファイルを復号化します。
        /// </summary>
        /// <param name="sourcePath">復号化したいファイル</param>
        /// <param name="targetPath">復号化後の出力先</param>
        /// <param name="password">復号化のパスワード</param>
        void Decrypt(string sourcePath, string targetPath, string password);
    }
}
