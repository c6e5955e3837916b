namespace CloudFileServer.Main.Service.Restore
{
    /// <summary>
    /// クラウド上の削除済みファイルを復元します。
    /// </summary>
    interface IRestorer
    {
        /// <summary>
        /// ファイルを復元します。
        /// </summary>
        void Restore();
    }
}
