namespace CloudFileServer.Main.Crypto
{
    /// <summary>
    /// ファイルを暗号化するインターフェイスです。
    /// </summary>
    interface IEncryptor
    {
        /// <summary>
        /// ファイルを暗号化します
        /// </summary>
        /// <param name="sourcePath">暗号化したいファイルのパス</param>
        /// <param name="targetPath">暗号化したファイルの出力先パス</param>
        /// <param name="password">暗号化のパスワード</param>
        void Encrypt(string sourcePath, string targetPath, string password);
    }
}
