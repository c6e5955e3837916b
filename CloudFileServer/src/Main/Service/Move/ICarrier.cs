namespace CloudFileServer.Main.Service.Move
{
    /// <summary>
    /// クラウド上のファイルを移動します。
    /// </summary>
    interface ICarrier
    {
        /// <summary>
        /// ファイルを移動します。
        /// </summary>
        void Move();
    }
}
