using System;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Table;
using Microsoft.WindowsAzure.Storage.Auth;

namespace CfsUserEntity
{
    /// <summary>
    /// One row per backup run. ProcessType and Status are stored as plain ints, so their meaning
    /// lives in the code that writes them. ScheduleId links the run to an MBackupScheduleEntity.
    /// </summary>
    public class LogBackupEntity : TableEntity
    {
        /// <summary>
        /// ストレージアカウントを取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>ストレージアカウント。</returns>
        public string AccountName { get; set; }

        /// <summary>
        /// バックアップ種類を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>バックアップ種類。</returns>
        public int ProcessType { get; set; }

        /// <summary>
        /// 状況を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>状況。</returns>
        public int Status { get; set; }

        /// <summary>
        /// バックアップ開始日時を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>バックアップ開始日時。</returns>
        public DateTime StartDateTime { get; set; }

        /// <summary>
        /// バックアップ終了日時を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>バックアップ終了日時。</returns>
        public DateTime EndDateTime { get; set; }

        /// <summary>
        /// バックアップ対象日時を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>バックアップ対象日時。</returns>
        public DateTime TargetDateTime { get; set; }

        /// <summary>
        /// スケジュールIDを取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>スケジュールID。</returns>
        public string ScheduleId { get; set; }
    }
}
