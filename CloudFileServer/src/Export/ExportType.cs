/*
 * Export output methods: plain files, or a zip with or without a password.
 */
namespace CloudFileServer.Export
{
    /// <summary>
    /// 出力方式
    /// </summary>
    public enum ExportType
    {
        Init = 0,
        File = 1,
        ZipNotPassword = 2,
        ZipAndPassword = 3,
    }
}
