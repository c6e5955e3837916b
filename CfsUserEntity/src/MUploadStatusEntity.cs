using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Table;
using Microsoft.WindowsAzure.Storage.Auth;

namespace CfsUserEntity
{
    /// <summary>
    /// Progress row for one upload. UploadPath is relative to the drawer code.
    /// </summary>
    public class MUploadStatusEntity : TableEntity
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
        /// アップロード先のパスを取得または設定します。
        /// ドロワーコードからのパスです。
        /// </summary>
        /// <value>アップロード先のパス</value>
        public string UploadPath { get; set; }

        /// <summary>
        /// アップロード先のコンテナ名を取得または設定します。
        /// </summary>
        /// <value>アップロード先のコンテナ名</value>
        public string ContainerName { get; set; }

        /// <summary>
        /// ファイル名を取得または設定します。
        /// </summary>
        /// <value>ファイル名</value>
        public string FileName { get; set; }

        /// <summary>
        /// ファイルのアップロード状態を取得または設定します。
        /// </summary>
        /// <value>ファイルのアップロード状態</value>
        public int Status { get; set; }

        /// <summary>
        /// 暗号化の進捗率を取得または設定します。
        /// </summary>
        /// <value>暗号化の進捗率</value>
        public int EncryptProgress{ get; set; }

        /// <summary>
        /// アップロードの進捗率を取得または設定します。
        /// </summary>
        /// <value>アップロードの進捗率</value>
        public int UploadProgress { get; set; }

        /// <summary>
        /// アップロードのキャンセルフラグを取得または設定します。
        /// </summary>
        /// <value>アップロードのキャンセルフラグ</value>
        public int CancelFlag { get; set; }

        /// <summary>
        /// エラーメッセージを取得または設定します。
        /// </summary>
        /// <value>エラーメッセージ</value>
        public string ErrorMessage { get; set; }
    }
}
