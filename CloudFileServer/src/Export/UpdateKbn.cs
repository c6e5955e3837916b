/*
 * These numbers are stored, so changing a value changes the meaning of saved rows.
 */
namespace CloudFileServer.Export
{
    /// <summary>
    /// 変更区分(cabinet_export_result.update_kbnに保存される)
    /// </summary>
    public enum UpdateKbn
    {
        NoChange = 0,
        Add = 1,
        Modify = 2,
        Delete = 3,
    }
}
