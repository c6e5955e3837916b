using System;

namespace CloudFileServer.Lib.Progress
{
    /// <summary>
    /// キャンセルを行うオブジェクトが持つ一般的なインターフェイスです。
    /// </summary>
    interface ICancelable
    {
        /// <summary>
        /// 進捗画面でキャンセルされたら呼び出します。
        /// </summary>
        void Cancel();
    }
}
