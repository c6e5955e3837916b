/*
 * Exception thrown when a cabinet named by a permission row has no matching master record.
 */
using System;

namespace CloudFileServer.Main.Service.Cabinet
{
    /// <summary>
    /// キャビネットがないときにスローする種類の例外
    /// 要は発生しちゃいけない例外
    /// </summary>
    class CabinetNotFoundException : Exception
    {
        public CabinetNotFoundException(string message)
            : base(message)
        {
        }
    }
}
