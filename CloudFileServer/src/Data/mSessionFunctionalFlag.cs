namespace CloudFileServer.Data
{
    /// <summary>
    /// mSessionFunctionalFlag
    /// </summary>
    public enum mSessionFunctionalFlag
    {
        /// <summary>
        /// Values are implicit, so User is 0 and Admin is 1; reordering changes stored values.
        /// </summary>
        User,     //ユーザ
        Admin,    //管理者
    }
}
