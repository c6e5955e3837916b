using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Table;
using Microsoft.WindowsAzure.Storage.Auth;

namespace CfsUserEntity
{
    /// <summary>
    /// Membership of one user in one cabinet group.
    /// </summary>
    public class MCabinetGroupUserEntity : TableEntity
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
        /// ユーザーIDを取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>ユーザーID。</returns>
        public string UserId { get; set; }

        /// <summary>
        /// MCabinetGroupUserEntity 新しいインスタンスの初期化を行います。
        /// </summary>
        public MCabinetGroupUserEntity() { }

        /// <summary>
        /// MCabinetGroupUserEntity 新しいインスタンスの初期化を行います。
        /// </summary>
        /// <param name="partitionKey">パーティションキー</param>
        /// <param name="rowKey">ローキー</param>
        /// <param name="companyCode">企業コード</param>
        /// <param name="cabinetCode">キャビネットコード</param>
        /// <param name="groupCode">グループコード</param>
        /// <param name="userId">ユーザーＩＤ</param>
        public MCabinetGroupUserEntity(string partitionKey, string rowKey, string companyCode, string cabinetCode, string groupCode, string userId)
        {
            // Keys are stored as passed. Adding the same key pair twice fails on insert.
            this.PartitionKey = partitionKey;
            this.RowKey = rowKey;
            this.CompanyCode = companyCode;
            this.CabinetCode = cabinetCode;
            this.GroupCode = groupCode;
            this.UserId = userId;
        }
    }
}
