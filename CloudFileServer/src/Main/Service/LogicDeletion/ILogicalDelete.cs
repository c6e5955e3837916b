namespace CloudFileServer.Main.Service.LogicDeletion
{
    /// <summary>
    /// クラウド上のファイルを論理削除します。
    /// </summary>
    interface ILogicalDelete
    {
        /// <summary>
        /// ファイルを論理削除します。
        /// </summary>
        void Delete();
    }
}
