namespace CloudFileServer.Data
{
    //ロック種別
    // 他プログラムと連動するためこのenumを変更するのは、Cabinet Method側で用意しているenumを変更する必要がある。
    public enum LockType
    {
        /// <summary>ロック解除</summary>
        Unlock = -1,
        /// <summary>編集(新規ロード含む)</summary>
        Edit = 0,
        /// <summary>移動</summary>
        Move = 1,
        /// <summary>複製</summary>
        Copy = 2,
        /// <summary>削除</summary>
        Delete = 3,
        /// <summary>復元</summary>
        Restore = 4,
        /// <summary>削除ダストボックス</summary>
        DeleteInDustBox = 5,
        /// <summary>アップロード ※アップロードでのみロック処理使われます</summary>
        Upload = 6,
        /// <summary>名称変更</summary>
        Rename = 7,
        /// <summary>手動ロック</summary>
        Manual = 8,
    }
}
