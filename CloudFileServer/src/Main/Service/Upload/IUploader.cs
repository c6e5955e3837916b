namespace CloudFileServer.Main.Service.Upload
{
    /// <summary>
    /// クラウドにファイルをアップロードします
    /// </summary>
    interface IUploader
    {
        /// <summary>
        /// ファイルをアップロードします。
        /// </summary>
        void Upload();
    }
}
