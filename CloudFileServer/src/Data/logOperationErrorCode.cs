namespace CloudFileServer.Data
{
    /// <summary>
    /// 操作ログのエラーコード
    /// </summary>
    public enum logOperationErrorCode
    {
        /// <summary>成功</summary>
        Succeed = 0,
        /// <summary>認証失敗</summary>
        FailedByAuthentication = 1,
        /// <summary>MACアドレス制限による失敗</summary>
        FailedByMacFiltering = 2,
        /// <summary>IPアドレス制限による失敗</summary>
        FailedByIpFiltering = 3,
        /// <summary>アカウントロックによる失敗</summary>
        FailedByAccountLock = 4,
        /// <summary>その他の失敗</summary>
        FailedByOther = 99,
    }
}
