/*
 * Exception that carries only a message, passed straight to the base Exception.
 */
using System;

namespace CloudFileServer.Data
{
	class AlreadyLogoutedException : Exception
	{
		public AlreadyLogoutedException(string message) : base(message)
		{ }
	}
}
