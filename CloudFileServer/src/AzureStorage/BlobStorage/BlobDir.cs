/*
 * Represents a directory in Azure blob storage as a zero-length placeholder blob named DUMMY
 * inside the directory prefix, because blob storage keeps no folder objects of its own. The
 * constructor hands the placeholder path to the base class, so Name and upload act on that
 * placeholder, while DirPath drives listing. Download only creates the local folder. ListBlobPaths
 * and ListBlobs list one level below DirPath, subdirectories first and files after, and leave out
 * the placeholder. Each call builds a fresh client for
 * Global.SelectedBackupGenerationStorageAccountName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.WindowsAzure.Storage.Blob;
using System.IO;
using System.Web;

namespace CloudFileServer.AzureStorage.BlobStorage
{
    /// <summary>
    /// 指定したパスがディレクトリ(フォルダ)を表すオブジェクトです。（Azure固有）
    /// </summary>
    internal class BlobDir : Blob
    {
        /// <summary>
        /// ディレクトリに保存する擬似的なファイルの名前です。
        /// </summary>
        private const string DUMMY = "$$$.$$$";

        /// <summary>
        /// ディレクトリのパスです。ルート「/」を含みます。
        /// </summary>
        private string DirPath { get; set; }

        /// <summary>
        /// ディレクトリの絶対パスです。ルート「/」を含みます。
        /// </summary>
        private string DirFullPath { get; set; }
        
        /// <summary>
        /// ディレクトリを表すオブジェクトをインスタンス化します。
        /// </summary>
        /// <param name="containerName">コンテナ名。</param>
        /// <param name="name">ディレクトリ名。</param>
        public BlobDir(string containerName, string name)
            : base(containerName, name + "/" + DUMMY)
        {
            // Kept without the placeholder suffix: listing uses it as the directory prefix and as
            // the front of each child path.
            this.DirPath = name;
            // Example: container "c" and name "a/b" give "c/a/b", while the base Name becomes
            // "a/b/$$$.$$$".
            this.DirFullPath = containerName + "/" + name;
        }

        #region ファイル転送

        public override void Upload(string sourcePath)
        {
            var client = StorageAccount.GetInstance().CreateBlobClient(Global.SelectedBackupGenerationStorageAccountName);
            // The placeholder is written under the lowercased Name.
            var targetBlob = client.GetContainerReference(this.ContainerName).GetBlockBlobReference(this.Name.ToLower());
            // Writing zero bytes is enough to make the prefix exist, so the directory shows up in
            // later listings.
            targetBlob.UploadFromByteArray(new Byte[0], 0, 0);   // サイズ0の空ファイルで代用。
        }

        public override void Download(string targetPath)
        {
            // ローカル側にフォルダを作成する
            if (!System.IO.Directory.Exists(targetPath))
            {
                // CreateDirectory also creates any missing parent folders, so nested directories
                // can be downloaded in any order.
                System.IO.Directory.CreateDirectory(targetPath);
            }
        }

        #endregion

        #region ディレクトリ操作

        public string[] ListBlobPaths()
        {
            var client = StorageAccount.GetInstance().CreateBlobClient(Global.SelectedBackupGenerationStorageAccountName);
            var container = client.GetContainerReference(this.ContainerName);
            var directory = container.GetDirectoryReference(this.DirPath);

            // Without flat listing this returns only direct children, with deeper prefixes grouped
            // as CloudBlobDirectory entries.
            var blobs = directory.ListBlobs();

            var paths = new List<String>(blobs.Count());
            // For a subdirectory, the unescaped URI is reduced by PathUtil.GetDirectoryName, and
            // its last segment is taken as the child name.
            paths.AddRange(blobs
                            .Where(item => item is CloudBlobDirectory)
                            .Select(item => new { item = item, blob = item as CloudBlobDirectory, })
                            .Select(b => new { b = b, uri = Uri.UnescapeDataString(b.item.Uri.ToString()), })
                            .Select(b => new { b = b, name = Path.GetFileName(CloudFileServer.Lib.PathUtil.GetDirectoryName(b.uri)), })
                            .Select(b => this.DirPath + "/" + b.name)
                          );
            // Path.GetFileName takes the last segment: blob "a/b/x.txt" under DirPath "a/b" gives
            // "a/b/x.txt".
            paths.AddRange(blobs
                            .Where(item => item is CloudBlockBlob)
                            .Select(item => new { item = item, blob = item as CloudBlockBlob, })
                            .Select(b => new { b = b, name = Path.GetFileName(b.blob.Name), })
                            .Where(b => b.name != DUMMY) // 擬似ファイルは他で表現されているのでリストから除外する。
                            .Select(b => this.DirPath + "/" + b.name)
                          );

            // Subdirectories come before files in the returned array.
            return paths.ToArray();
        }

        public Blob[] ListBlobs()
        {
            var client = StorageAccount.GetInstance().CreateBlobClient(Global.SelectedBackupGenerationStorageAccountName);
            var container = client.GetContainerReference(this.ContainerName);
            var directory = container.GetDirectoryReference(this.DirPath);

            var blobs = directory.ListBlobs();

            var result = new List<Blob>(blobs.Count());
            // Each subdirectory becomes a BlobDir, so its Name points at that subdirectory's own
            // placeholder.
            result.AddRange(blobs
                            .Where(item => item is CloudBlobDirectory)
                            .Select(item => new { item = item, blob = item as CloudBlobDirectory, })
                            .Select(b => new { b = b, uri = Uri.UnescapeDataString(b.item.Uri.ToString()), })
                            .Select(b => new { b = b, name = Path.GetFileName(CloudFileServer.Lib.PathUtil.GetDirectoryName(b.uri)), })
                            .Select(b => new BlobDir(this.ContainerName, this.DirPath + "/" + b.name))
                          );
            // Files keep the full blob name reported by storage rather than a path rebuilt from
            // DirPath.
            result.AddRange(blobs
                            .Where(item => item is CloudBlockBlob)
                            .Select(item => new { item = item, blob = item as CloudBlockBlob, })
                            .Select(b => new { b = b, name = Path.GetFileName(b.blob.Name), })
                            .Where(b => b.name != DUMMY)    // 擬似ファイルは他で表現されているのでリストから除外する。
                            .Select(b => new Blob(this.ContainerName, b.b.blob.Name))
                          );

            return result.ToArray();
        }

        #endregion

    }
}
