namespace CloudFileServer.Export
{
    /// <summary>
    /// 点検結果
    /// </summary>
    public enum CheckResult
    {
        /// <summary>
        /// OK is 0 and NG is 1 by declaration order.
        /// </summary>
        OK,
        NG,
    }
}
