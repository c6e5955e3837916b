/*
 * Signals that a quota or local free-space check has failed.
 */
using System;

namespace CloudFileServer.Main.Service.Size
{
    class SizeOverException : Exception
    {
        public SizeOverException(string message) : base(message) { }
    }
}
