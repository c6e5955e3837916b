using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Table;
using Microsoft.WindowsAzure.Storage.Auth;

namespace CfsUserEntity
{
    /// <summary>
    /// Assigns an AD group to a cabinet, with a backup-access flag.
    /// </summary>
    public class MCabinetAdGroupEntity : TableEntity
    {
        /// <summary>
        /// 企業IDを取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>企業ID。</returns>
        public string CompanyCode { get; set; }

        /// <summary>
        /// キャビネットコードを取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>キャビネットコード。</returns>
        public string CabinetCode { get; set; }

        /// <summary>
        /// グループコードを取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>グループコード。</returns>
        public string GroupCode { get; set; }

        /// <summary>
        /// バックアップ権限フラグを取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>バックアップ権限。</returns>
        public bool BackupAccess { get; set; }

        /// <summary>
        /// MCabinetAdGroupEntity 新しいインスタンスの初期化を行います。
        /// </summary>
        public MCabinetAdGroupEntity() { }

        /// <summary>
        /// MCabinetAdGroupEntity 新しいインスタンスの初期化を行います。
        /// </summary>
        /// <param name="partitionKey">パーティションキー</param>
        /// <param name="rowKey">ローキー</param>
        /// <param name="companyCode">企業コード</param>
        /// <param name="cabinetCode">キャビネットコード</param>
        /// <param name="groupCode">グループコード</param>
        /// <param name="backupAccess">バックアップ権限</param>
        public MCabinetAdGroupEntity(string partitionKey, string rowKey, string companyCode, string cabinetCode, string groupCode, bool backupAccess)
        {
            // Both keys are taken as given. The table keeps only one row per PartitionKey and
            // RowKey pair.
            this.PartitionKey = partitionKey;
            this.RowKey = rowKey;
            this.CompanyCode = companyCode;
            this.CabinetCode = cabinetCode;
            this.GroupCode = groupCode;
            this.BackupAccess = backupAccess;
        }
    }
}
