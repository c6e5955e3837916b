using System;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Table;
using Microsoft.WindowsAzure.Storage.Auth;

namespace CfsUserEntity
{
    /// <summary>
    /// Progress row for one download. DecryptProgress and DownloadProgress are 0 to 100. FolderName
    /// is a single folder name, not a path.
    /// </summary>
    public class MDownloadStatusEntity : TableEntity
    {
        /// <summary>
        /// 企業コードを取得または設定します。
        /// </summary>
        /// <value>企業コード</value>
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
        /// ドロワーコンテナ名を取得または設定します。
        /// </summary>
        /// <value>ドロワーコンテナ名</value>
        public string DrawerContainerName { get; set; }

        /// <summary>
        /// コンテナ名を取得または設定します。
        /// </summary>
        /// <value>コンテナ名</value>
        public string ContainerName { get; set; }

        /// <summary>
        /// フォルダ名を取得または設定します。
        /// フォルダパスではないので注意してください。
        /// </summary>
        /// <value>フォルダ名</value>
        public string FolderName { get; set; }

        /// <summary>
        /// ファイル名を取得または設定します。
        /// </summary>
        /// <value>ファイル名</value>
        public string FileName { get; set; }

        /// <summary>
        /// テンポラリファイルを取得または設定します。
        /// </summary>
        /// <value>テンポラリファイル</value>
        public string DownloadTmpFile{ get; set; }

        /// <summary>
        /// スナップショット日時を取得または設定します。
        /// </summary>
        /// <value>スナップショット日時</value>
        public Nullable<System.DateTime> SnapshotTime{ get; set; }

        /// <summary>
        /// ファイルの状態を取得または設定します。
        /// </summary>
        /// <value>ファイルの状態</value>
        public int Status { get; set; }

        /// <summary>
        /// 復号化の進捗状況を取得または設定します。
        /// 0以上100以下の値で表されます。
        /// </summary>
        /// <value>復号化の進捗状況</value>
        public int DecryptProgress { get; set; }

        /// <summary>
        /// ダウンロードの進捗状況を取得または設定します。
        /// 0以上100以下の値で表されます。
        /// </summary>
        /// <value>ダウンロードの進捗状況</value>
        public int DownloadProgress { get; set; }

        /// <summary>
        /// ダウンロードキャンセルフラグを取得または設定します。
        /// </summary>
        /// <value>ダウンロードキャンセルフラグ</value>
        public int CancelFlag { get; set; }

        /// <summary>
        /// エラーメッセージを取得または設定します。
        /// </summary>
        /// <value>エラーメッセージ</value>
        public string ErrorMessage { get; set; }
    }
}
