using System;

namespace CloudFileServer.Main.Service.Drawer
{
    /// <summary>
    /// 引き出しが見つからないことを表す例外
    /// </summary>
    class DrawerNotFoundException : Exception
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="message">メッセージ</param>
        public DrawerNotFoundException(string message) : base(message)
        {
        }
    }
}
