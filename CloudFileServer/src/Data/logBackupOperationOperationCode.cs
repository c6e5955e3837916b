namespace CloudFileServer.Data
{
    /// <summary>
    /// バックアップ操作ログの操作コード
    /// </summary>
    public enum logBackupOperationOperationCode
    {
        /// <summary>ファイルアップロード</summary>
        UploadFile = 210,
        /// <summary>フォルダアップロード</summary>
        UploadFolder = 211,
        /// <summary>ファイルダウンロード</summary>
        DownloadFile,
        /// <summary>フォルダダウンロード</summary>
        DownloadFolder,
        /// <summary>ファイル参照ダウンロード</summary>
        DownloadFileToView,
        /// <summary>ファイル編集ダウンロード</summary>
        DownloadFileToEdit,
        /// <summary>ファイルコピー</summary>
        CopyFile,
        /// <summary>フォルダコピー</summary>
        CopyFolder,
        /// <summary>ファイル移動</summary>
        MoveFile,
        /// <summary>フォルダ移動</summary>
        MoveFolder,
        /// <summary>ファイル名変更</summary>
        ChangeFileName,
        /// <summary>フォルダ名変更</summary>
        ChangeFolderName,
        /// <summary>ファイル削除 ※論理削除</summary>
        LogicalDeleteFile,
        /// <summary>フォルダ削除　※論理削除</summary>
        LogicalDeleteFolder,
        /// <summary>ファイル復元</summary>
        RestoreFile,
        /// <summary>フォルダ復元</summary>
        RestoreFolder,
        /// <summary>ファイル削除  ※物理削除</summary>
        PhysicalDeleteFile,
        /// <summary>フォルダ削除　※物理削除</summary>
        PhysicalDeleteFolder,
        /// <summary>フォルダ作成</summary>
        CreateFolder,
        /// <summary>ファイルアップロード（編集後）</summary>
        UploadFileAfterEdit,

        /// <summary>バックアップログイン</summary>
        Login = 2511,
        /// <summary>バックアップログアウト</summary>
        Logout,
        /// <summary>バックアップ二要素認証</summary>
        TwoFactorAuthenticationSuccess,
    }
}
