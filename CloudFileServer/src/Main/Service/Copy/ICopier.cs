namespace CloudFileServer.Main.Service.Copy
{
    /// <summary>
    /// クラウド上のファイルをコピーします
    /// </summary>
    interface ICopier
    {
        /// <summary>
        /// ファイルをコピーします
        /// </summary>
        void Copy();
    }
}
