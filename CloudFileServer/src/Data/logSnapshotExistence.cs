namespace CloudFileServer.Data
{
    /// <summary>
    /// スナップショットの有無
    /// </summary>
    public enum logSnapshotExistence
    {
        /// <summary>スナップショットなし</summary>
        not_exist = 0,
        /// <summary>スナップショットあり</summary>
        exist = 1,
    }
}
