/*
 * Records a lock on a named table as a Table Storage row: when the lock was taken and how many
 * milliseconds it has been held, stored as a double.
 */
using System;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Table;
using Microsoft.WindowsAzure.Storage.Auth;

namespace CfsUserEntity
{
    /// <summary>
    /// The class only carries these values and computes nothing from LockTime or
    /// MilliSecondTimeSpan itself.
    /// </summary>
    public class MTableLockEntity : TableEntity
    {
        /// <summary>
        /// テーブル名を取得または設定します。
        /// </summary>
        /// <value>テーブル名を取得または設定します。</value>
        public string TableName { get; set; }

        /// <summary>
        /// ロック時間を取得または設定します。
        /// </summary>
        /// <value>ロック時間を取得または設定します。</value>
        public DateTime LockTime { get; set; }

        /// <summary>
        /// ロックし続けている時間を取得または設定します。
        /// </summary>
        /// <value>ロックし続けている時間を取得または設定します。</value>
        public double MilliSecondTimeSpan { get; set; }
    }
}
