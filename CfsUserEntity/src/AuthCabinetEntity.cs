using System;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Table;
using Microsoft.WindowsAzure.Storage.Auth;

namespace CfsUserEntity
{
    /// <summary>
    /// Azure table row that holds a user's access to one cabinet until ExpireDate. Each public
    /// read/write property is stored as a column of the same name, so renaming one stops existing
    /// rows from filling it.
    /// </summary>
    public class AuthCabinetEntity : TableEntity
    {
        /// <summary>
        /// 企業IDを取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>企業ID。</returns>
        public string CompanyCode { get; set; }

        /// <summary>
        /// キャビネットコードを取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>キャビネットコード。</returns>
        public string CabinetCode { get; set; }

        /// <summary>
        /// ユーザーIDを取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>ユーザーID。</returns>
        public string UserId { get; set; }

        /// <summary>
        /// 有効期限を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>有効期限。</returns>
        public DateTime ExpireDate { get; set; }
    }
}
