namespace CloudFileServer.Data
{
    /// <summary>
    /// 管理機能ログのエラーコード
    /// </summary>
    public enum logManagementErrorCode
    {
        /// <summary>成功</summary>
        Succeed = 0,
        /// <summary>認証失敗</summary>
        FailedByAuthentication = 1,
        /// <summary>MACアドレス制限による失敗</summary>
        FailedByMacFiltering = 2,
        /// <summary>IPアドレス制限による失敗</summary>
        FailedByIpFiltering = 3,
        /// <summary>その他の失敗</summary>
        FailedByOther = 99,
    }
}
