using Microsoft.WindowsAzure.Storage.Table;

/// <summary>
/// CompanyTableのEntityクラス
/// </summary>
namespace CfsUserEntity
{
    /// <summary>
    /// Stored as one table row per entity; long UsedSize and int FileCount persist as Int64 and
    /// Int32 columns.
    /// </summary>
    public class SizeCompanyEntity : TableEntity
    {
        /// <summary>
        /// 企業コード
        /// </summary>
        public string CompanyCode { get; set; }
        /// <summary>
        /// 使用済み総量
        /// </summary>
        public long UsedSize { get; set; }
        /// <summary>
        /// 使用済みファイル総数
        /// </summary>
        public int FileCount { get; set; }
    }
}
