/*
 * Names the daily log file for each log type, e.g. AdImportLog_ followed by the eight-digit year,
 * month and day, then .log.
 */
using System;

namespace NorvaBex.Log
{
    /// <summary>ログファイルの種類</summary>
    public enum LogFileType
    {
        /// <summary>AD インポートエラー </summary>
        AdImportError,
        /// <summary>CFSManager.exe ログ </summary>
        CfsManagerTarace,
    }


    /// <summary>ログファイルの種類の拡張メソッド</summary>
    public static class LogFileTypeEx
    {
        public static string GetLogFileName(this LogFileType e)
        {
            // Taken from the local date at the moment of the call, so the same type yields a new
            // file name each day.
            string nowDate = DateTime.Today.ToString("yyyyMMdd");

            switch (e)
            {
                case LogFileType.AdImportError:
                    return string.Format("AdImportLog_{0}.log", nowDate);
                case LogFileType.CfsManagerTarace:
                    return string.Format("CfsManagerTarace_{0}.log", nowDate);
                // Any enum value without a case throws, so a new LogFileType member needs its file
                // name added here.
                default:
                    throw new ArgumentException("ログファイル名が未設定");
            }
        }
    }
}
