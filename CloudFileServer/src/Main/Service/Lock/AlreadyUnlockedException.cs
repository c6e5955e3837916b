/*
 * Exception that carries only a message, which it passes unchanged to the base Exception
 * constructor.
 */
using System;

namespace CloudFileServer.Main.Service.Lock
{
    class AlreadyUnlockedException : Exception
    {
        public AlreadyUnlockedException(string message) : base(message) { }
    }
}
