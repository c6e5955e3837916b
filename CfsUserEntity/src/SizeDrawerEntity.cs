using Microsoft.WindowsAzure.Storage.Table;

/// <summary>
/// DrawerTableのEntityクラス
/// </summary>
namespace CfsUserEntity
{
    /// <summary>
    /// Holds usage for a single drawer path, identified by company, cabinet, drawer and subdrawer
    /// codes. Its UsedSize and FileCount use the same types as the company totals.
    /// </summary>
    public class SizeDrawerEntity : TableEntity
    {
        /// <summary>
        /// 企業コード
        /// </summary>
        public string CompanyCode { get; set; }
        /// <summary>
        /// キャビネットコード
        /// </summary>
        public string CabinetCode { get; set; }
        /// <summary>
        /// ドロワーコード
        /// </summary>
        public string DrawerCode { get; set; }
        /// <summary>
        /// サブドロワーコード
        /// </summary>
        public string SubDrawerCode { get; set; }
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
