/*
 * Stores, per company and user, an integer setting for how MAC addresses are tied to that user, as
 * one Table Storage row.
 */
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Table;
using Microsoft.WindowsAzure.Storage.Auth;

namespace CfsUserEntity
{
    /// <summary>
    /// The class gives no meaning to the values of MacUserRelateFlag and only persists the integer.
    /// </summary>
    public class MUserMacFilterSettingsEntity : TableEntity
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
        /// MACアドレスとユーザーの紐づけ設定を取得または設定します。
        /// </summary>
        /// <value>MACアドレスとユーザーの紐づけ設定。</value>
        public int MacUserRelateFlag { get; set; }
    }
}
