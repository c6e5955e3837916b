/*
 * Equality comparer that treats two ExportFileData items as the same file when both the container
 * name and the file name match, ignoring case under the current culture.
 */
namespace CloudFileServer.Export
{
    using System;
    using System.Collections.Generic;

    public class ExportFileDataComparer : IEqualityComparer<ExportFileData>
    {
        public bool Equals(ExportFileData x, ExportFileData y)
        {
            // コンテナ名もしくはファイル名が異なる場合は異なるファイルと判定する
            if (x.ContainerName.Equals(y.ContainerName, StringComparison.CurrentCultureIgnoreCase) && x.FileName.Equals(y.FileName, StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }

            return false;
        }
        public int GetHashCode(ExportFileData obj)
        {
            if (ReferenceEquals(obj, null)) return 0;

            // Every non-null item hashes to 1, so hashing collections place all items in one
            // bucket and decide equality through Equals alone. A null item hashes to 0.
            return 1;
        }
    }
}
