using System;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Table;
using Microsoft.WindowsAzure.Storage.Auth;

namespace CfsUserEntity
{
    /// <summary>
    /// Application log row. JST_timestamp is a separate column from the table's own Timestamp,
    /// which the service sets itself.
    /// </summary>
    public class LogApplicationEntity : TableEntity
    {
        /// <summary>
        /// 発生日時を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>発生日時。</returns>
        public DateTime JST_timestamp { get; set; }

        /// <summary>
        /// ２次分類を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>２次分類。</returns>
        public string Category { get; set; }

        /// <summary>
        /// ログ内容を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>ログ内容。</returns>
        public string Log { get; set; }
    }
}
