/*
 * Writes tab-separated, timestamped log lines to a per-type daily file in a CFS folder under the
 * user's local application data. The constructor opens the file for appending in UTF-8, each line
 * is flushed at once, and Dispose closes the file. No write may follow Dispose, since the writer
 * is then null. The file name is fixed when the logger is built, so a logger kept past midnight
 * keeps writing to the earlier day's file.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;

namespace NorvaBex.Log
{
    /// <summary>ログレベル</summary>
    public enum LogLevel
    {
        /// <summary>エラー</summary>
        Error,
        /// <summary>インフォ</summary>
        Info,
        /// <summary>デバッグ</summary>
        Debug
    }

    /// <summary>ログ出力クラス</summary>
    public class Logger : IDisposable
    {
        /// <summary>ログ出力形式</summary>
        private const string LOG_FORMAT = "{0}\t[{1}]\t{2}";

        /// <summary>出力ライター</summary>
        StreamWriter _writer;

        /// <summary>ログ出力先</summary>
        private string _logOutputPath = string.Empty;

        /// <summary>ログ出力先</summary>
        public string LogOutputPath { get { return _logOutputPath; } }

        /// <summary>コンストラクタ</summary>
        /// <param name="logFileType">ログファイルの種類</param>
        public Logger(LogFileType logFileType)
        {
            InitLogging(logFileType);
        }

        /// <summary>破棄</summary>
        public void Dispose()
        {
            ReleaseLogging();
        }

        /// <summary>ログ出力先の取得</summary>
        /// <returns>ログ出力先</returns>
        private string GetLogOutputPath()
        {
            // The folder is created on demand, so the first logger for a user works without any
            // setup.
            string ret = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CFS");
            if (!Directory.Exists(ret))
            {
                Directory.CreateDirectory(ret);
            }
            return ret;
        }

        /// <summary>リソース初期化</summary>
        /// <param name="logFileType">ログファイルの種類</param>
        private void InitLogging(LogFileType logFileType)
        {
            // InitLogging runs only from the constructor, where both checks pass; they also stop a
            // repeated call from recomputing the path or reopening the file.
            if (string.IsNullOrEmpty(_logOutputPath))
            {
                var dirPath = GetLogOutputPath();
                var fileName = logFileType.GetLogFileName();

                _logOutputPath = Path.Combine(dirPath, fileName);
            }

            if (this._writer == null)
            {
                // true opens in append mode, so loggers created one after another on the same day
                // add to one file instead of replacing it.
                this._writer = new StreamWriter(this._logOutputPath, true, Encoding.UTF8);
            }
        }

        /// <summary>リソース解放</summary>
        private void ReleaseLogging()
        {
            if(this._writer != null)
            {
                // Setting the writer to null after Close makes a second Dispose do nothing.
                this._writer.Close();
                this._writer = null;
            }
        }

        /// <summary>ログ出力</summary>
        /// <param name="level">ログレベル</param>
        /// <param name="message">メッセージ</param>
        public void LogOutput(LogLevel level, string message)
        {
            // Each line is the timestamp with milliseconds, a tab, the level in brackets such as
            // [Error], a tab and the message.
            var log = string.Format(LOG_FORMAT, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff"), level.ToString(), message);
            this._writer.WriteLine(log);
            // Flushing after every line keeps the file current even if the process ends without
            // Dispose.
            this._writer.Flush();
        }

        /// <summary>情報ログ出力</summary>
        /// <param name="message">メッセージ</param>
        /// <param name="args">オプション引数</param>
        public void LogOutputInfo(string message, params object[] args)
        {
            // message always goes through string.Format, so literal braces must be doubled even
            // when no args are given, or a FormatException is thrown.
            this.LogOutput(LogLevel.Info, string.Format(message, args));
        }

        /// <summary>エラーログ出力</summary>
        /// <param name="message">メッセージ</param>
        /// <param name="args">オプション引数</param>
        public void LogOutputError(string message, params object[] args)
        {
            this.LogOutput(LogLevel.Error, string.Format(message, args));
        }

        /// <summary>デバッグログ出力</summary>
        /// <param name="message">メッセージ</param>
        /// <param name="args">オプション引数</param>
        public void LogOutputDebug(string message, params object[] args)
        {
            this.LogOutput(LogLevel.Debug, string.Format(message, args));
        }
    }
}
