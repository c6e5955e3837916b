using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Table;
using Microsoft.WindowsAzure.Storage.Auth;

namespace CfsUserEntity
{
    /// <summary>
    /// Azure table row that grants one group or user read and/or write access to a drawer or
    /// sub-drawer. GroupType tells whether GroupCode is a CFS group or an AD group.
    /// </summary>
    public class AuthDrawerEntity : TableEntity
    {
        /// <summary>
        /// GroupType value for CFS groups. Keep it equal to what existing rows hold, because
        /// comparisons against stored data use this exact string.
        /// </summary>
        public const string GROUP_TYPE_CFS = "";
        /// <summary>
        /// GroupType value for AD groups. Changing it leaves rows already written with this value
        /// unmatched.
        /// </summary>
        public const string GROUP_TYPE_AD = "1";

        /// <summary>
        /// ドロワー権限名（グループ種別CFS）
        /// </summary>
        public static readonly string GROUP_TYPE_NAME_CFS = string.Empty;

        /// <summary>
        /// ドロワー権限名（グループ種別AD）
        /// </summary>
        public static readonly string GROUP_TYPE_NAME_AD = Resource.LabelYes;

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
        /// ドロワーコードを取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>ドロワーコード。</returns>
        public string DrawerCode { get; set; }

        /// <summary>
        /// サブドロワーコードを取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>サブドロワーコード。</returns>
        public string SubDrawerCode { get; set; }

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
        /// 読込権限を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>読込権限。</returns>
        public bool Read { get; set; }

        /// <summary>
        /// 書込権限を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>書込権限。</returns>
        public bool Write { get; set; }

        /// <summary>
        /// グループ種別を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>グループ種別。</returns>
        public string GroupType { get; set; }

        /// <summary>
        /// AuthDrawerEntity 新しいインスタンスの初期化を行います。
        /// </summary>
        public AuthDrawerEntity() { }

        /// <summary>
        /// AuthDrawerEntity 新しいインスタンスの初期化を行います。
        /// </summary>
        /// <param name="partitionKey">パーティションキー</param>
        /// <param name="rowKey">ロウキー</param>
        /// <param name="companyCode">企業コード</param>
        /// <param name="cabinetCode">キャビネットコード</param>
        /// <param name="drawerCode">ドロワーコード</param>
        /// <param name="subDrawerCode">サブドロワーコード</param>
        /// <param name="groupCode">グループコード</param>
        /// <param name="userId">ユーザーID</param>
        /// <param name="read">読み込み権限</param>
        /// <param name="write">書き込み権限</param>
        /// <param name="groupType">グループ種別</param>
        public AuthDrawerEntity(string partitionKey, string rowKey, string companyCode, string cabinetCode, string drawerCode, string subDrawerCode, string groupCode, string userId, bool read, bool write, string groupType)
        {
            // Both keys are taken as given, with nothing built or checked here. Callers must keep
            // PartitionKey and RowKey unique, since the table allows only one row per key pair.
            this.PartitionKey = partitionKey;
            this.RowKey = rowKey;
            this.CompanyCode = companyCode;
            this.CabinetCode = cabinetCode;
            this.DrawerCode = drawerCode;
            this.SubDrawerCode = subDrawerCode;
            this.GroupCode = groupCode;
            this.UserId = userId;
            this.Read = read;
            this.Write = write;
            this.GroupType = groupType;
        }
    }
}
