using System;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Table;
using Microsoft.WindowsAzure.Storage.Auth;

namespace CfsUserEntity
{
    /// <summary>
    /// Management log row. It records who changed what through GroupCode, SystemChangeValue and
    /// TargetUserId, rather than file paths.
    /// </summary>
    public class LogManagementEntity : TableEntity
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
        /// システム変更値を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>システム変更値。</returns>
        public string SystemChangeValue { get; set; }

        /// <summary>
        /// 対象ユーザーIDを取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>対象ユーザーID。</returns>
        public string TargetUserId { get; set; }
    }
}
