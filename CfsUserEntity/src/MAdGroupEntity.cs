/*
 * Describes one imported directory group as a Table Storage row: its code, display name, domain
 * and the moment it was imported, stored as a DateTime column.
 */
using System;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Table;
using Microsoft.WindowsAzure.Storage.Auth;

namespace CfsUserEntity
{
    /// <summary>
    /// Besides these four columns the row carries the inherited PartitionKey and RowKey, which the
    /// caller has to set before the row can be saved.
    /// </summary>
    public class MAdGroupEntity : TableEntity
    {
        /// <summary>
        /// グループコードを取得または設定します。
        /// </summary>
        /// <value>グループコード。</value>
        public string GroupCode { get; set; }

        /// <summary>
        /// グループ名称を取得または設定します。
        /// </summary>
        /// <value>グループ名称。</value>
        public string GroupName { get; set; }

        /// <summary>
        /// ドメインを取得または設定します。
        /// </summary>
        /// <value>ドメイン。</value>
        public string Domain { get; set; }

        /// <summary>
        /// 取込日時を取得または設定します。
        /// </summary>
        /// <value>取込日時。</value>
        public DateTime ImportDate { get; set; }
    }
}
