namespace CloudFileServer.Main.Service.Rename
{
    /// <summary>
    /// クラウド上のファイル名を変更します。
    /// </summary>
    interface INameChanger
    {
        /// <summary>
        /// ファイル名を変更します。
        /// </summary>
        void Rename();
    }
}
