/*
 * Outcome codes for an upload, with Default set to -1.
 */
namespace CloudFileServer.Data
{
    public enum UploadResult
    {
        Normal = 0, // 通常終了
        PartiallyAbnormal = 1, // 一部例外ケース終了
        Default = -1, // デフォルト
    }
}
