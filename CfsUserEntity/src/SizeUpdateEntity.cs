/*
 * Holds one file-size change record for Azure Table storage: company, cabinet, drawer and
 * subdrawer codes, a file path, the size before and after, and a file count, plus a constructor
 * that copies another record.
 */
using Microsoft.WindowsAzure.Storage.Table;

/// <summary>
/// SizeUpdateTableのEntityクラス
/// </summary>
namespace CfsUserEntity
{
    public class SizeUpdateEntity : TableEntity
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
        /// ドロワーパス
        /// </summary>
        public string FilePath { get; set; }
        /// <summary>
        /// 増減前サイズ
        /// </summary>
        public long OldFileSize { get; set; }
        /// <summary>
        /// 増減後サイズ
        /// </summary>
        public long NewFileSize { get; set; }
        /// <summary>
        /// 使用済みファイル総数
        /// </summary>
        public int FileCount { get; set; }

        /// <summary>
        /// Table storage queries build entities through a parameterless constructor, so this one
        /// must stay when other constructors are added.
        /// </summary>
        public SizeUpdateEntity() { }

        /// <summary>
        /// Copies both keys and every declared property, while Timestamp and ETag keep their
        /// defaults; a null argument throws NullReferenceException.
        /// </summary>
        public SizeUpdateEntity(SizeUpdateEntity entity)
        {
            // Keeping the same PartitionKey and RowKey makes the copy address the same table row
            // as the source.
            this.PartitionKey = entity.PartitionKey;
            this.RowKey = entity.RowKey;
            this.CompanyCode = entity.CompanyCode;
            this.CabinetCode = entity.CabinetCode;
            this.DrawerCode = entity.DrawerCode;
            this.SubDrawerCode = entity.SubDrawerCode;
            this.FilePath = entity.FilePath;
            this.OldFileSize = entity.OldFileSize;
            this.NewFileSize = entity.NewFileSize;
            this.FileCount = entity.FileCount;
        }
    }
}
