using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Table;
using Microsoft.WindowsAzure.Storage.Auth;

namespace CfsUserEntity
{
    /// <summary>
    /// Cabinet group row. GroupName is stored alongside the code.
    /// </summary>
    public class MCabinetGroupEntity : TableEntity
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
        /// グループ名称を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>グループ名称。</returns>
        public string GroupName { get; set; }

        /// <summary>
        /// MCabinetGroupEntity 新しいインスタンスの初期化を行います。
        /// </summary>
        public MCabinetGroupEntity() { }

        /// <summary>
        /// MCabinetGroupEntity 新しいインスタンスの初期化を行います。
        /// </summary>
        /// <param name="partitionKey">パーティションキー</param>
        /// <param name="rowKey">ローキー</param>
        /// <param name="companyCode">企業コード</param>
        /// <param name="cabinetCode">キャビネットコード</param>
        /// <param name="groupCode">グループコード</param>
        /// <param name="groupName">グループ名称</param>
        public MCabinetGroupEntity(string partitionKey, string rowKey, string companyCode, string cabinetCode, string groupCode, string groupName)
        {
            // Keys are stored as passed, with no derivation from the code fields.
            this.PartitionKey = partitionKey;
            this.RowKey = rowKey;
            this.CompanyCode = companyCode;
            this.CabinetCode = cabinetCode;
            this.GroupCode = groupCode;
            this.GroupName = groupName;
        }
    }
}
