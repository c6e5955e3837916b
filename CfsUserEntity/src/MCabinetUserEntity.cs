using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Table;
using Microsoft.WindowsAzure.Storage.Auth;

namespace CfsUserEntity
{
    /// <summary>
    /// Grants a user access to a cabinet, with a backup-access flag.
    /// </summary>
    public class MCabinetUserEntity : TableEntity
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
        /// ユーザーIDを取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>ユーザーID。</returns>
        public string UserId { get; set; }

        /// <summary>
        /// バックアップ権限フラグを取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>バックアップ権限。</returns>
        public bool BackupAccess { get; set; }

        /// <summary>
        /// MCabinetUserEntity 新しいインスタンスの初期化を行います。
        /// </summary>
        public MCabinetUserEntity() { }

        /// <summary>
        /// MCabinetUserEntity 新しいインスタンスの初期化を行います。
        /// </summary>
        /// <param name="partitionKey">パーティションキー</param>
        /// <param name="rowKey">ローキー</param>
        /// <param name="companyCode">企業コード</param>
        /// <param name="cabinetCode">キャビネットコード</param>
        /// <param name="userId">ユーザーＩＤ</param>
        /// <param name="backupAccess">バックアップ権限</param>
        public MCabinetUserEntity(string partitionKey, string rowKey, string companyCode, string cabinetCode, string userId, bool backupAccess)
        {
            // Keys are stored as passed, with no derivation from the company, cabinet or user
            // fields.
            this.PartitionKey = partitionKey;
            this.RowKey = rowKey;
            this.CompanyCode = companyCode;
            this.CabinetCode = cabinetCode;
            this.UserId = userId;
            this.BackupAccess = backupAccess;
        }
    }
}
