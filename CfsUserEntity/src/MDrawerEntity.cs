using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Table;
using Microsoft.WindowsAzure.Storage.Auth;

namespace CfsUserEntity
{
    /// <summary>
    /// ドロワー情報エンティティ
    /// </summary>
    public class MDrawerEntity : TableEntity
    {
        /// <summary>
        /// 企業IDを取得または設定します。
        /// </summary>
        /// <value>企業ID。</value>
        public string CompanyCode { get; set; }

        /// <summary>
        /// キャビネットコードを取得または設定します。
        /// </summary>
        /// <value>キャビネットコード。</value>
        public string CabinetCode { get; set; }

        /// <summary>
        /// ドロワーコードを取得または設定します。
        /// </summary>
        /// <value>ドロワーコード。</value>
        public string DrawerCode { get; set; }

        /// <summary>
        /// サブドロワーコードを取得または設定します。
        /// </summary>
        /// <value>サブドロワーコード。</value>
        public string SubDrawerCode { get; set; }

        /// <summary>
        /// コンテナ名を取得または設定します。
        /// </summary>
        /// <value>コンテナ名。</value>
        public string ContainerName { get; set; }

        /// <summary>
        /// ドロワー名称を取得または設定します。
        /// </summary>
        /// <value>ドロワー名称。</value>
        public string DrawerName { get; set; }

        /// <summary>
        /// サブドロワー名称を取得または設定します。
        /// </summary>
        /// <value>サブドロワー名称。</value>
        public string SubDrawerName { get; set; }
    }

}
