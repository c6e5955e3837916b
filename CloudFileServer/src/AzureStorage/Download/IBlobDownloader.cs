/*
 * Contract for fetching a blob to a local path or a memory stream, optionally at a snapshot time.
 */
using System.IO;
using System;
namespace CloudFileServer.AzureStorage.Download
{
    interface IBlobDownloader
    {
        void Download(string sourcePath, string targetPath, DateTimeOffset? snapshotTime);

        MemoryStream DownloadStream(string sourcePath, string targetPath, DateTimeOffset? snapshotTime);
    }
}
