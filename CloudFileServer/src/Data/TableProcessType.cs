namespace CloudFileServer.Data
{
    /// <summary>
    /// テーブルレコードが対象の処理を組み合わせ処理
    /// </summary>
    public enum TableProcessType
    {
        /// <summary>追加のみ</summary>
        Add = 0,
        /// <summary>更新のみ</summary>
        Update = 1,
        /// <summary>削除のみ</summary>
        Delete = 2,
        /// <summary>追加or更新</summary>
        AddOrUpdate = 3,
        /// <summary>テーブルロック情報作成</summary>
        AddToTableLock = 4,
    }
}
