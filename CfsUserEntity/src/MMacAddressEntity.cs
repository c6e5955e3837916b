/*
 * Holds one MAC address string registered for a user within a company as a Table Storage row.
 */
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Table;
using Microsoft.WindowsAzure.Storage.Auth;

namespace CfsUserEntity
{
    /// <summary>
    /// The address is stored as plain text with no format check here, and several addresses for one
    /// user need distinct row keys.
    /// </summary>
    public class MMacAddressEntity : TableEntity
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
        /// <value>ユーザーID。</value>
        public string UserId { get; set; }

        /// <summary>
        /// MACアドレスを取得または設定します。
        /// </summary>
        /// <value>MACアドレス。</value>
        public string MacAddress { get; set; }
    }
}
