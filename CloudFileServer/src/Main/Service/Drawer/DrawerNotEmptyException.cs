using System;
using CloudFileServer.AzureStorage.BlobStorage;

namespace CloudFileServer.Main.Service.Drawer
{
    /// <summary>
    /// 引き出しが空でないことを表す例外
    /// </summary>
    class DrawerNotEmptyException : Exception
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="message">メッセージ</param>
        public DrawerNotEmptyException(string message) : base(message)
        {
        }
    }
}
