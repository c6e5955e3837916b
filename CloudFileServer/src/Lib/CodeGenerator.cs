/*
 * Hands out new unique keys for drawers, subdrawers, groups and placeholder session ids; every
 * method returns a freshly generated GUID, so the kinds differ only by which method is called.
 */
using System;

namespace CloudFileServer.Lib
{
    public class CodeGenerator
    {
        // ドロワーコードをクラウドに保存できるキーにして返却する。
        public static string CreateDrawerCode()
        {
            return CreateCode();
        }
        
        // サブドロワーのコードをクラウドに保存できるキーにして返却する。
        public static string CreateSubDrawerCode()
        {
            return CreateCode();
        }
        
        public static string CreateGroupCode()
        {
            return CreateCode();
        }

        public static string CreateDummySessionId()
        {
            return CreateCode();
        }

        private static string CreateCode()
        {
            // Uses the default GUID text form: 32 hex digits in hyphen-separated groups.
            return System.Guid.NewGuid().ToString();
        }
    }
}
