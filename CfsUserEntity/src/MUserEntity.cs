using System;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Table;
using Microsoft.WindowsAzure.Storage.Auth;

namespace CfsUserEntity
{
    /// <summary>
    /// User account row. AccountLock, StaffFlag and AdLinkFlag are int flags. TwoFactorAuthFlag is
    /// 1 for in use and 0 for not in use. ImportDate is nullable so users not imported can leave it
    /// empty.
    /// </summary>
    public class MUserEntity : TableEntity
    {
        /// <summary>
        /// 企業IDを取得または設定します。
        /// </summary>
        /// <value>企業ID。</value>
        public string CompanyCode { get; set; }

        /// <summary>
        /// ユーザーIDを取得または設定します。
        /// </summary>
        /// <value>ユーザーID。</value>
        public string UserId { get; set; }

        /// <summary>
        /// パスワードを取得または設定します。
        /// </summary>
        /// <value>パスワード。</value>
        public string Password { get; set; }

        /// <summary>
        /// ユーザー名を取得または設定します。
        /// </summary> 
        /// <value>ユーザー名。</value>
        public string UserName { get; set; }

        /// <summary>
        /// アカウント有効期限を取得または設定します。
        /// </summary>
        /// <value>アカウント有効期限。</value>
        public DateTime AccountExpireDate { get; set; }

        /// <summary>
        /// パスワード有効期限を取得または設定します。
        /// </summary>
        /// <value>パスワード有効期限。</value>
        public DateTime PasswordExpireDate { get; set; }

        /// <summary>
        /// 所属備考を取得または設定します。
        /// </summary>
        /// <value>所属備考。</value>
        public string Section { get; set; }

        /// <summary>
        /// 契約社員フラグを取得または設定します。
        /// </summary>
        /// <value>契約社員フラグ。</value>
        public int StaffFlag { get; set; }

        /// <summary>
        /// 電話番号０１を取得または設定します。
        /// </summary>
        /// <value>電話番号０１。</value>
        public string Tel01 { get; set; }

        /// <summary>
        /// 電話番号０２を取得または設定します。
        /// </summary>
        /// <value>電話番号０２。</value>
        public string Tel02 { get; set; }

        /// <summary>
        /// Emailを取得または設定します。
        /// </summary>
        /// <value>Email。</value>
        public string Email { get; set; }

        /// <summary>
        /// 備考０１を取得または設定します。
        /// </summary>
        /// <value>備考０１。</value>
        public string Note01 { get; set; }

        /// <summary>
        /// 備考０２を取得または設定します。
        /// </summary>
        /// <value>備考０２。</value>
        public string Note02 { get; set; }

        /// <summary>
        /// 備考０３を取得または設定します。
        /// </summary>
        /// <value>備考０３。</value>
        public string Note03 { get; set; }

        /// <summary>
        /// ロックフラグを取得または設定します。
        /// </summary>
        /// <value>ロックフラグ。</value>
        public int AccountLock { get; set; }

        /// <summary>
        /// パスワード変更日を取得または設定します。
        /// </summary>
        /// <value>パスワード変更日。</value>
        public DateTime PasswordChangeDate { get; set; }

        /// <summary>
        /// ＡＤ連携フラグを取得または設定します。
        /// </summary>
        /// <value>ＡＤ連携フラグ。</value>
        public int AdLinkFlag { get; set; }

        /// <summary>
        /// ドメインを取得または設定します。
        /// </summary>
        /// <value>ドメイン。</value>
        public string Domain { get; set; }

        /// <summary>
        /// 取込日時を取得または設定します。
        /// </summary>
        /// <value>取込日時。</value>
        public DateTime? ImportDate { get; set; }

        /// <summary>
        /// 2段階認証を利用するかどうか
        /// 1:利用する 0:利用しない
        /// </summary>
        /// <value>2段階認証を利用するかどうか。</value>
        public int TwoFactorAuthFlag { get; set; }

        /// <summary>
        /// 現在のユーザーの2段階認証のシークレットキーを取得または設定します。
        /// </summary>
        /// <value>2段階認証のシークレットキー。</value>
        public string TwoFactorSecret { get; set; }
    }
}
