namespace CloudFileServer.Main.Service.Deletion
{
    /// <summary>
    /// クラウド上のファイルを削除します
    /// </summary>
    interface IDelete
    {
        /// <summary>
        /// ファイルを削除します。
        /// </summary>
        void Remove();
    }
}
