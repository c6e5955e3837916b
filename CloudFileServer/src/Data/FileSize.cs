/*
 * A plain pair of long sizes named New and Old, with no validation.
 */
namespace CloudFileServer.Data
{
    /// <summary>
    /// 差分アップロードのアクセスが必要な最低限の情報としてのファイルサイズ。
    /// </summary>
    public class FileSize
    {
        public long New { get; set; }
        public long Old { get; set; }
    }
}
