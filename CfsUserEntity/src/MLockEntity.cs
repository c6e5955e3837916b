using System;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Table;
using Microsoft.WindowsAzure.Storage.Auth;

namespace CfsUserEntity
{
    /// <summary>
    /// ロック情報クラス
    /// </summary>
    public class MLockEntity : TableEntity
    {
        /// <summary>
        /// 企業IDを取得または設定します。
        /// </summary>
        /// <value>企業ID</value>
        public string CompanyCode { get; set; }

        /// <summary>
        /// キャビネットコードを取得または設定します。
        /// </summary>
        /// <value>キャビネットコード</value>
        public string CabinetCode { get; set; }

        /// <summary>
        /// ドロワーコードを取得または設定します。
        /// </summary>
        /// <value>ドロワーコード</value>
        public string DrawerCode { get; set; }

        /// <summary>
        /// サブドロワーコードを取得または設定します。
        /// </summary>
        /// <value>サブドロワーコード</value>
        public string SubDrawerCode { get; set; }

        /// <summary>
        /// コンテナ名を取得または設定します。
        /// </summary>
        /// <value>コンテナ名</value>
        public string ContainerName { get; set; }

        /// <summary>
        /// パスを取得または設定します。
        /// </summary>
        /// <value>パス</value>
        public string FilePath { get; set; }

        /// <summary>
        /// ユーザーＩＤを取得または設定します。
        /// </summary>
        /// <value>ユーザーＩＤ</value>
        public string UserId { get; set; }

        /// <summary>
        /// ロック時間を取得または設定します。
        /// </summary>
        /// <value>ロック時間</value>
        public DateTime LockTime { get; set; }

        /// <summary>
        /// ユーザー名を取得または設定します。
        /// </summary>
        /// <value>ユーザー名</value>
        public string UserName { get; set; }

        /// <summary>
        /// ロック種別を取得または設定します。
        /// </summary>
        /// <value>ロック種別</value>
        public int LockType { get; set; }

        /// <summary>
        /// ロックIDを取得または設定します。
        /// </summary>
        /// <value>ロックID</value>
        public string LockId { get; set; }
    }
}
