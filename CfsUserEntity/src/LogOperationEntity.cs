/*
 * Represents one operation log row in Azure Table Storage. It records who acted (company, user,
 * session, user name, MAC and IP address) and what was done (an integer operation code, error code
 * and login state). It also records where the operation happened (cabinet, drawer and sub-drawer
 * codes) and which folder and file paths were involved, including a destination folder and file
 * path. The storage library maps each public get/set property to a column of the same name when
 * the row is written or read. ToString is the only behaviour, and it flattens the keys and every
 * declared property into an aligned, multi-line text block.
 */
using System;
using System.Text;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Table;
using Microsoft.WindowsAzure.Storage.Auth;

namespace CfsUserEntity
{
    /// <summary>
    /// Deriving from TableEntity supplies PartitionKey, RowKey, Timestamp and ETag. No constructor
    /// is declared, so the library's generic query methods use the implicit parameterless one to
    /// materialise rows.
    /// </summary>
    public class LogOperationEntity : TableEntity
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
        /// LogOperationEntityを文字列に変換する
        /// </summary>
        /// <returns>各プロパティの値を並べた文字列。</returns>
        public override string ToString()
        {
            // A StringBuilder collects the 23 appended lines into one buffer instead of building a
            // new string at every step.
            StringBuilder sb = new StringBuilder();
            // The two bare AppendLine calls make the result begin with two line breaks, so the
            // first field starts on its own line after any text the caller places in front of it.
            sb.AppendLine();
            sb.AppendLine();
            // Each label is padded with dots to the same width before " : ", which lines the
            // values up in one column. A null string property, such as an unset FilePath, prints
            // as an empty value because string.Format renders null arguments as empty text.
            sb.AppendLine(string.Format("PartitionKey............... : {0}", this.PartitionKey));
            sb.AppendLine(string.Format("RowKey..................... : {0}", this.RowKey));
            sb.AppendLine(string.Format("CompanyCode................ : {0}", this.CompanyCode));
            sb.AppendLine(string.Format("UserId..................... : {0}", this.UserId));
            sb.AppendLine(string.Format("SessionId.................. : {0}", this.SessionId));
            // OperationCode, OperationTime and ErrorCode print as plain integers, with no lookup
            // of what a code means.
            sb.AppendLine(string.Format("OperationCode.............. : {0}", this.OperationCode));
            sb.AppendLine(string.Format("OperationTime.............. : {0}", this.OperationTime));
            sb.AppendLine(string.Format("CabinetCode................ : {0}", this.CabinetCode));
            sb.AppendLine(string.Format("DrawerCode................. : {0}", this.DrawerCode));
            sb.AppendLine(string.Format("SubDrawerCode.............. : {0}", this.SubDrawerCode));
            sb.AppendLine(string.Format("DirectoryPath.............. : {0}", this.DirectoryPath));
            sb.AppendLine(string.Format("FilePath................... : {0}", this.FilePath));
            sb.AppendLine(string.Format("FileName................... : {0}", this.FileName));
            sb.AppendLine(string.Format("ToDirectoryPath............ : {0}", this.ToDirectoryPath));
            sb.AppendLine(string.Format("ToFilePath................. : {0}", this.ToFilePath));
            // A bool formats as True or False.
            sb.AppendLine(string.Format("LoginStatus................ : {0}", this.LoginStatus));
            sb.AppendLine(string.Format("ErrorCode.................. : {0}", this.ErrorCode));
            sb.AppendLine(string.Format("MacAddress................. : {0}", this.MacAddress));
            sb.AppendLine(string.Format("IpAddress.................. : {0}", this.IpAddress));
            sb.AppendLine(string.Format("UserName................... : {0}", this.UserName));
            // The DateTime is formatted with the current culture's default date and time pattern,
            // so the text differs between machines. An unset value prints as the first day of year
            // 1, e.g. 1/1/0001 12:00:00 AM under en-US.
            sb.AppendLine(string.Format("LogTimestamp............... : {0}", this.LogTimestamp));
            // Because every line is added with AppendLine, the result ends with a line break. The
            // inherited Timestamp and ETag are not included.
            return sb.ToString();
        }
    }
}
