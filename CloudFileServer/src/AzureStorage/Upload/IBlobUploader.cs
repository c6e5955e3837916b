/*
 * Contract for copying a local source path to a target blob path.
 */
namespace CloudFileServer.AzureStorage.Upload
{
    interface IBlobUploader
    {
        void Upload(string sourcePath, string targetPath);
    }
}
