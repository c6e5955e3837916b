using System;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Table;

namespace CfsUserEntity
{
    /// <summary>
    /// Backup schedule definition. Trigger is an int whose value decides which of the day-of-week,
    /// day-of-month or date fields applies. ScheduledDate is nullable so that rows without a fixed
    /// date can leave it empty.
    /// </summary>
    public class MBackupScheduleEntity : TableEntity
    {
        /// <summary>
        /// スケジュールIDを取得または設定します。
        /// </summary>
        /// <value>スケジュールID。</value>
        public string ScheduleId { get; set; }

        /// <summary>
        /// スケジュール名を取得または設定します。
        /// </summary>
        /// <value>スケジュール名。</value>
        public string ScheduleName { get; set; }

        /// <summary>
        /// スケジュール実行条件を取得または設定します。
        /// </summary>
        /// <value>スケジュール実行条件。</value>
        public int Trigger { get; set; }

        /// <summary>
        /// 実行時刻を取得または設定します。
        /// </summary>
        /// <value>実行時刻。</value>
        public DateTime ScheduledTimeOfDay { get; set; }

        /// <summary>
        /// 実行する曜日を取得または設定します。
        /// </summary>
        /// <value>実行する曜日。</value>
        public string ScheduledDayOfWeek { get; set; }

        /// <summary>
        /// 実行する月の日を取得または設定します。
        /// </summary>
        /// <value>実行する月の日。</value>
        public string ScheduledDay { get; set; }

        /// <summary>
        /// 実行する月日を取得または設定します。
        /// </summary>
        /// <value>実行する月日。</value>
        public Nullable<DateTime> ScheduledDate { get; set; }
    }
}
