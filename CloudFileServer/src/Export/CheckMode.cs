namespace CloudFileServer.Export
{
    /// <summary>
    /// 点検モード
    /// </summary>
    public enum CheckMode
    {
        /// <summary>
        /// Explicit values, so they may be persisted; keep numbers fixed.
        /// </summary>
        Diff = 0,
        Update = 1,
    }
}
