using System;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Table;
using Microsoft.WindowsAzure.Storage.Auth;

namespace CfsUserEntity
{
    /// <summary>
    /// Operation log row with backup-related columns. It has the same shape as LogOperationEntity,
    /// plus DustBoxFlag, DeleteTime and BackupStartDateTime. OperationTime is stored as an int, not
    /// a DateTime.
    /// </summary>
    public class LogBackupOperationEntity : TableEntity
    {
        /// <summary>
        /// 企業IDを取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>企業ID。</returns>
        public string CompanyCode { get; set; }

        /// <summary>
        /// ユーザーIDを取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>ユーザーID。</returns>
        public string UserId { get; set; }

        /// <summary>
        /// セッションIDを取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>セッションID。</returns>
        public string SessionId { get; set; }

        /// <summary>
        /// 操作コードを取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>操作コード。</returns>
        public int OperationCode { get; set; }

        /// <summary>
        /// 操作日時を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>操作日時。</returns>
        public int OperationTime { get; set; }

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
        /// フォルダーパスを取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>フォルダーパス。</returns>
        public string DirectoryPath { get; set; }

        /// <summary>
        /// ファイルパスを取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>ファイルパス。</returns>
        public string FilePath { get; set; }

        /// <summary>
        /// ファイル名を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>ファイル名。</returns>
        public string FileName { get; set; }

        /// <summary>
        /// 移動先フォルダーパスを取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>移動先フォルダーパス。</returns>
        public string ToDirectoryPath { get; set; }

        /// <summary>
        /// 移動先ファイルパスを取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>移動先ファイルパス。</returns>
        public string ToFilePath { get; set; }

        /// <summary>
        /// ログイン状態を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>ログイン状態。</returns>
        public bool LoginStatus { get; set; }

        /// <summary>
        /// エラーコードを取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>エラーコード。</returns>
        public int ErrorCode { get; set; }

        /// <summary>
        /// MACアドレスを取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>MACアドレス。</returns>
        public string MacAddress { get; set; }

        /// <summary>
        /// IPアドレスを取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>IPアドレス。</returns>
        public string IpAddress { get; set; }

        /// <summary>
        /// ユーザー名を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>ユーザー名。</returns>
        public string UserName { get; set; }

        /// <summary>
        /// ログタイムスタンプを取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>ログタイムスタンプ。</returns>
        public DateTime LogTimestamp { get; set; }

        /// <summary>
        /// ゴミ箱フラグを取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>ゴミ箱フラグ。</returns>
        public int DustBoxFlag { get; set; }

        /// <summary>
        /// ゴミ箱時間を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>ゴミ箱時間。</returns>
        public DateTime? DeleteTime { get; set; }

        /// <summary>
        /// バックアップ日時を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>バックアップ日時。</returns>
        public DateTime? BackupStartDateTime { get; set; }
    }
}
