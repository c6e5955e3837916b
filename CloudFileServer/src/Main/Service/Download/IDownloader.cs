namespace CloudFileServer.Main.Service.Download
{
    /// <summary>
    /// クラウド上のファイルをダウンロードします
    /// </summary>
    interface IDownloader
    {
        /// <summary>
        /// ファイルをクラウド上からダウンロードします。
        /// </summary>
        void Download();
    }
}
