namespace CloudFileServer.Data
{
    /// <summary>
    /// 操作ログの操作コード
    /// </summary>
    public enum logOperationOperationCode
    {
        /// <summary>ファイルアップロード</summary>
        UploadFile = 10,
        /// <summary>フォルダアップロード</summary>
        UploadFolder = 11,
        /// <summary>ファイルダウンロード</summary>
        DownloadFile = 12,
        /// <summary>フォルダダウンロード</summary>
        DownloadFolder = 13,
        /// <summary>ファイル参照ダウンロード</summary>
        DownloadFileToView = 14,
        /// <summary>ファイル編集ダウンロード</summary>
        DownloadFileToEdit = 15,
        /// <summary>ファイルコピー</summary>
        CopyFile = 16,
        /// <summary>フォルダコピー</summary>
        CopyFolder = 17,
        /// <summary>ファイル移動</summary>
        MoveFile = 18,
        /// <summary>フォルダ移動</summary>
        MoveFolder = 19,
        /// <summary>ファイル名変更</summary>
        ChangeFileName = 20,
        /// <summary>フォルダ名変更</summary>
        ChangeFolderName = 21,
        /// <summary>ファイル削除 ※論理削除</summary>
        LogicalDeleteFile = 22,
        /// <summary>フォルダ削除 ※論理削除</summary>
        LogicalDeleteFolder = 23,
        /// <summary>ファイル復元</summary>
        RestoreFile = 24,
        /// <summary>フォルダ復元</summary>
        RestoreFolder = 25,
        /// <summary>ファイル削除 ※物理削除</summary>
        PhysicalDeleteFile = 26,
        /// <summary>フォルダ削除 ※物理削除</summary>
        PhysicalDeleteFolder = 27,
        /// <summary>フォルダ作成</summary>
        CreateFolder = 28,
        /// <summary>ファイルアップロード（編集後）</summary>
        UploadFileAfterEdit = 29,
        /// <summary>ログイン</summary>
        Login = 511,
        /// <summary>ログアウト</summary>
        Logout = 512,
        /// <summary>二要素認証成功</summary>
        TwoFactorAuthenticationSuccess = 513,
        /// <summary>二要素認証有効化</summary>
        TwoFactorAuthenticationEnable = 521,
        /// <summary>二要素認証無効化</summary>
        TwoFactorAuthenticationDisable = 522,
    }
}
