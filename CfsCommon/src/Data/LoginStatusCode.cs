namespace CfsCommon.Data
{
    /// <summary>
    /// ログイン結果の状態コード
    /// </summary>
    public enum LoginStatusCode
    {
        /// <summary>ログイン成功</summary>
        OK,
        /// <summary>パスワードが現在のパスワードポリシーに合わない</summary>
        InvalidPassword,
        /// <summary>パスワードの有効期限切れ</summary>
        PasswordExpired,
        /// <summary>パスワードの複雑さが必要</summary>
        RequirePasswordComplexity,
        /// <summary>パスワードの再利用不可</summary>
        PasswordReuseNotAllowed,
        /// <summary>IPアドレスフィルタリングによるログイン失敗</summary>
        LoginFailedByIpFiltering,
        /// <summary>MACアドレスフィルタリングによるログイン失敗</summary>
        LoginFailedByMacFiltering,
        /// <summary>ユーザIDの有効期限切れによるログイン失敗</summary>
        LoginFailedByExpiredUserId,
        /// <summary>二重ログインによるログイン失敗</summary>
        LoginFailedByDoubleLogin,
        /// <summary>IDロックによるログイン失敗</summary>
        LoginFailedByIdLock,
        /// <summary>IPアドレス及びMACアドレスフィルタリングによるログイン失敗</summary>
        LoginFailedByIpAndMacFiltering,
        /// <summary>IDまたはパスワードの誤りによるログイン失敗</summary>
        LoginFailedByIdOrPassword,
        /// <summary>メンテナンス中</summary>
        Maintaining,
        /// <summary>バックアップオプションが無効</summary>
        BackupOptionInvalid,
        /// <summary>バックアップが存在しない</summary>
        ThereIsNoBackup
    }
}
