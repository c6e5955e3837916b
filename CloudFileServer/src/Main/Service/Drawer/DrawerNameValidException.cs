using System;

namespace CloudFileServer.Main.Service.Drawer
{
    /// <summary>
    /// 引き出し名バリデータ例外クラス
    /// </summary>
    class DrawerNameValidException : Exception
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="message">メッセージ</param>
        public DrawerNameValidException(string message) : base(message)
        {
        }
    }
}
