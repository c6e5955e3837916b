namespace CloudFileServer.Main.Service.Lock
{
    /// <summary>
    /// ファイルのロックを管理します。
    /// </summary>
    interface ILocker
    {
        /// <summary>
        /// ファイルのロック解除
        /// </summary>
        /// <param name="file">ファイル</param>
        void Unlock(Dto.FileDto file);

        /// <summary>
        /// ファイルのロック
        /// </summary>
        /// <param name="user">ログインユーザー</param>
        /// <param name="file">ファイル</param>
        /// <param name="lockType">ロックタイプ(ドラフト/公開)</param>
        void Lock(Dto.UserDto user, Dto.FileDto file, CloudFileServer.Data.LockType lockType);
    }
}
