using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Table;
using Microsoft.WindowsAzure.Storage.Auth;

namespace CfsUserEntity
{
    /// <summary>
    /// Company master settings. Most switches are int flags rather than bools, so stored values
    /// other than 0 and 1 are possible and are read as they are.
    /// </summary>
    public class MCompanyEntity : TableEntity
    {
        /// <summary>
        /// 企業IDを取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>企業ID。</returns>
        public string CompanyCode { get; set; }

        /// <summary>
        /// 会社名を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>会社名。</returns>
        public string CompanyName { get; set; }

        /// <summary>
        /// 企業暗号キーを取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>企業暗号キー。</returns>
        public string CryptPassword { get; set; }

        /// <summary>
        /// 企業容量制限値を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>企業容量制限値。</returns>
        public int LimitSize { get; set; }

        /// <summary>
        /// ユーザー数制限値を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>ユーザー数制限値。</returns>
        public int LimitUser { get; set; }

        /// <summary>
        /// IPアドレスチェックフラグを取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>IPアドレスチェックフラグ。</returns>
        public int IpAddressFlag { get; set; }

        /// <summary>
        /// MACアドレスチェックフラグを取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>MACアドレスチェックフラグ。</returns>
        public int MacAddressFlag { get; set; }

        /// <summary>
        /// パスワード有効日数を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>パスワード有効日数。</returns>
        public int PasswordValidDay { get; set; }

        /// <summary>
        /// アプケーションログ保存日数を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>アプケーションログ保存日数。</returns>
        public int ProductionLogSaveDay { get; set; }

        /// <summary>
        /// 操作ログ保存日数を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>操作ログ保存日数。</returns>
        public int OperationLogSaveDay { get; set; }

        /// <summary>
        /// 管理ログ保存日数を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>管理ログ保存日数。</returns>
        public int ManagementLogSaveDay { get; set; }

        /// <summary>
        /// セッション利用時間を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>セッション利用時間。</returns>
        public int SessionTime { get; set; }

        /// <summary>
        /// アカウントロック許容回数を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>アカウントロック許容回数。</returns>
        public int AccountLockCount { get; set; }

        /// <summary>
        /// 携帯フラグを取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>携帯フラグ。</returns>
        public int MobileFlag { get; set; }

        /// <summary>
        /// スナップショットフラグを取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>スナップショットフラグ。</returns>
        public int SnapshotFlag { get; set; }

        /// <summary>
        /// 契約プランを取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>契約プラン。</returns>
        public int ContractType { get; set; }

        /// <summary>
        /// バックアップフラグを取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>バックアップフラグ。</returns>
        public int BackupFlag { get; set; }

        /// <summary>
        /// 保持するバックアップ世代数を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>保持するバックアップ世代数。</returns>
        public int BackupGenerationCount { get; set; }

        /// <summary>
        /// 携帯用のユーザー数制限を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>携帯用のユーザー数制限。</returns>
        public int MobileLimitUser { get; set; }

        /// <summary>
        /// 携帯用のIPアドレスチェックフラグを取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>携帯用のIPアドレスチェックフラグ。</returns>
        public int MobileIpAddressFlag { get; set; }

        /// <summary>
        /// 携帯用のユーザー情報チェックフラグを取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>携帯用のユーザー情報チェックフラグ。</returns>
        public int MobileUserFlag { get; set; }

        /// <summary>
        /// フィルター条件.
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>フィルター条件</returns>
        public int FilterCondition { get; set; }

        /// <summary>
        /// ユーザーMACアドレス認証フラグを取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>ユーザーMACアドレス認証フラグ。</returns>
        public int UserMacAddressFlag { get; set; }

        /// <summary>
        /// パスワードチェックパターンを取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>パスワードチェックパターン。</returns>
        public int PasswordCheckPattern { get; set; }

        /// <summary>
        /// スナップショット世代数を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>スナップショット世代数。</returns>
        public int SnapshotGenerationCount { get; set; }

        /// <summary>
        /// ゴミ箱保存日数を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>ゴミ箱保存日数。</returns>
        public int DustboxSaveDay { get; set; }

        /// <summary>
        /// ネットドライブフラグ;
        /// </summary>
        public int NetDriveFlag { get; set; }

        /// <summary>
        /// ネットドライブIPアドレス認証フラグ
        /// </summary>
        public int NetDriveIpAddressFlag { get; set; }

        /// <summary>
        /// パスワード有効期限切れメール通知先.
        /// </summary>
        /// <returns>パスワード有効期限切れメール通知先</returns>
        public string PwdExpirationMailContact { get; set; }

        /// <summary>
        /// 営業.
        /// </summary>
        public int SalesFlag { get; set; }
    }
}
