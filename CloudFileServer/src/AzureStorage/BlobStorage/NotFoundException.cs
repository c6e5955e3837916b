using System;

namespace CloudFileServer.AzureStorage.BlobStorage
{
    /// <summary>
    /// 対象のBlob・コンテナ・フォルダが見つからないことを表す例外
    /// </summary>
    class NotFoundException : Exception
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="message">メッセージ</param>
        public NotFoundException(string message) : base(message)
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="message">メッセージ</param>
        /// <param name="innerException">原因となった例外</param>
        public NotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
