/*
 * Exception that carries only a message, which it passes unchanged to the base Exception
 * constructor.
 */
using System;

namespace CloudFileServer.Main.Service.Lock
{
    class FileLockedException : Exception
    {
        public FileLockedException(string message) : base(message) { }
    }
}
