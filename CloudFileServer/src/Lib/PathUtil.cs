using System;
using System.Text.RegularExpressions;

namespace CloudFileServer.Lib
{
    class PathUtil
    {
        /// <summary>
        /// Returns the parent part of a slash or backslash path; for example "a/b/" gives "a",
        /// "a/b" gives "a" and "b" gives "".
        /// </summary>
        public static string GetDirectoryName(string path)
        {
            // 最後にスラッシュがついていると取れなくなるので、もし最後にスラッシュがついていたら除去する
            
            // 最後のスラッシュの検索
            string pathParsed;
            pathParsed = Regex.Replace(path, "[/\\\\]$", "");
            int lastIndexOfSlash = pathParsed.LastIndexOf("/");

            // スラッシュがない場合、バックスラッシュを検索
            if (lastIndexOfSlash == -1)
                lastIndexOfSlash = pathParsed.LastIndexOf("\\");

            if (lastIndexOfSlash == -1)
            { // ファイル名のみの場合
                return string.Empty;
            }
            else
            { // 深さ１の場合
                // Cuts the original path at an index found in the trimmed path; the two match up
                // to that point because only a trailing slash or backslash was removed.
                return path.Substring(0, lastIndexOfSlash); // 元からスラッシュがつけられているので
            }
        }
    }
}
