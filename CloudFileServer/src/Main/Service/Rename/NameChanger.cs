/*
 * Renames one stored item for a user and records the rename in an operation log table. For a file,
 * Rename checks that the blob exists and has no lock holder, then copies the blob and any
 * snapshots to the new name through RenameBlob, which also decides whether each source is deleted.
 * For a folder, it only rewrites the folder name on the matching directory table record. Each
 * branch that succeeds times its work with a Stopwatch and leaves a log entity in the logEntity
 * field, which Rename's finally block writes once the attempt ends.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using CfsUserEntity;
using CloudFileServer.AzureStorage.BlobStorage;
using CloudFileServer.AzureStorage.TableStorage;
using CloudFileServer.Lib.Logger;
using CloudFileServer.Main.Service.Dto;
using CloudFileServer.Properties;
using NorvaBex.Lib.MessageBox;

namespace CloudFileServer.Main.Service.Rename
{
    /// <summary>
    /// 名称の変更を提供するクラスです。
    /// </summary>
    class NameChanger : INameChanger
    {
        #region フィールド

        private UserDto user;

        private FileDto sourceFile;

        private string newName;

        private string parentDirPath;

        /// <summary>
        /// When true, RenameBlob keeps non-snapshot sources, and Rename moves the current blob to a
        /// temporary name first if snapshots exist.
        /// </summary>
        private bool isChangeCaseOnly;

        /// <summary>
        /// Stays null until a rename finishes, so a locked file or a NotFoundException writes no
        /// log record.
        /// </summary>
        private LogOperationEntity logEntity;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// <see cref="NameChanger"/>クラスの新しいインスタンスを生成します。
        /// </summary>
        /// <param name="user">ユーザ情報のDTO。</param>
        /// <param name="sourceFile">元となるファイルのDTO。</param>
        /// <param name="newName">変更後のファイル名。</param>
        /// <param name="parentDirPath">変更対象ファイルの親ディレクトリのパス。</param>
        /// <param name="isChangeCaseOnly">名称変更が大文字/小文字の変更のみ否か。</param>
        public NameChanger(UserDto user, FileDto sourceFile, string newName, string parentDirPath, bool isChangeCaseOnly)
        {
            this.user = user;
            this.sourceFile = sourceFile;
            this.newName = newName;
            this.parentDirPath = parentDirPath;
            this.isChangeCaseOnly = isChangeCaseOnly;
        }
        #endregion

        #region publicメソッド

        /// <summary>
        /// 名称を変更します。
        /// </summary>
        public void Rename()
        {
            // Both branches sit inside this try, so a NotFoundException thrown by either becomes a
            // warning dialog instead of propagating.
            try
            {
                if (this.sourceFile.IsFile)
                {
                    Blob sourceBlob = new Blob(this.sourceFile.ParentContainerName, this.sourceFile.Name);
                    if (sourceBlob.ExistsWithRetry())
                    {
                        sourceBlob.FetchAttributesWithRetry();
                        // A non-null LockUser means another user holds the file; the else branch
                        // warns, changes nothing and leaves logEntity null.
                        if (sourceBlob.LockUser == null)
                        {
                            // **** 名前変更の操作時間の計測開始 ****
                            Stopwatch sw = new Stopwatch();
                            sw.Start();
                            try
                            {
                                if (this.sourceFile.HasSnapshot)
                                {
                                    if (this.isChangeCaseOnly)
                                    {
                                        // スナップショットが付いているの場合で、かつ大文字/小文字の違いのみの場合は仮の一時ファイルに変更しておく
                                        sourceBlob = this.RenameBlob(this.sourceFile.ParentContainerName, sourceBlob, this.newName + "_" + Guid.NewGuid().ToString());
                                    }
                                    // Snapshots are replayed in list order: each is copied onto
                                    // the new name, RenameBlob deletes the source snapshot, and a
                                    // snapshot of the copy is taken. The new name therefore ends
                                    // up with one snapshot per old one, in the same order.
                                    foreach (FileDto snapshotFile in this.sourceFile.Snapshots)
                                    {
                                        Blob sourceSnapshotBlob = new Blob(snapshotFile.ParentContainerName, snapshotFile.Name, snapshotFile.SnapshotTime);
                                        Blob renamedSnapshotBlob = this.RenameBlob(snapshotFile.ParentContainerName, sourceSnapshotBlob, this.newName);
                                        renamedSnapshotBlob.CreateSnapshot();
                                    }
                                }

                                // The current content goes onto the new name last, so it
                                // overwrites whatever the final snapshot copy left there; the
                                // temporary blob is used as the source when one was made.
                                this.RenameBlob(this.sourceFile.ParentContainerName, sourceBlob, this.newName);
                                if (this.isChangeCaseOnly && this.sourceFile.HasSnapshot)
                                {
                                    // スナップショットなしの場合は新Blobのみ作成すれば、旧Blobがなくなるので変更処理は完了。
                                    // スナップショットありの場合は旧Blobを削除する必要がある
                                    sourceBlob.Delete();
                                }
                            }
                            finally
                            {
                                // **** 名前変更の操作時間の計測終了 ****
                                if (sw != null && sw.IsRunning) sw.Stop();
                            }
                            // Runs only when the blob work ends without an exception; the elapsed
                            // milliseconds are truncated to int.
                            this.AddRenameFileLogToEntity(this.parentDirPath, this.sourceFile.Name, this.newName, (int)sw.ElapsedMilliseconds);
                        }
                        else
                        {
                            CfsMessageBox.ShowWarning(Resources.MsgBoxCaption, Resources.MsgFileEditting,
                                                         sourceBlob.DispName, sourceBlob.LockUser);
                        }
                    }
                    else
                    {
                        // Caught below and shown as a warning; nothing has been changed at this
                        // point.
                        throw new NotFoundException(string.Format(Resources.MsgNotFound, sourceBlob.Name));
                    }
                }
                else
                {
                    // **** 名前変更の操作時間の計測開始 ****
                    Stopwatch sw = new Stopwatch();
                    sw.Start();

                    try {
                        MDirectoryTable folderTable = new MDirectoryTable(Global.SelectedBackupGenerationStorageAccountName);
                        // The record is found by the partition key parts (company, cabinet,
                        // drawer, sub-drawer) plus the parent container and the current folder
                        // name.
                        List<MDirectoryEntity> folderTableQueryResult = folderTable.SearchByPartitionKeyAndParentContainerNameAndFolderName(this.sourceFile.CompanyCode, this.sourceFile.CabinetCode, this.sourceFile.DrawerCode, this.sourceFile.SubDrawerCode, this.sourceFile.ParentContainerName, this.sourceFile.Name);
                        if (folderTableQueryResult.Count > 0) {
                            // Only the first matching record is renamed, even if the query returns
                            // several.
                            MDirectoryEntity folderEntity = folderTableQueryResult.FirstOrDefault();
                            folderEntity.FolderName = this.newName;
                            // The table is set up again for the same selected backup generation
                            // account right before Update, keeping the same order as the query.
                            folderTable.newCloudTable(Global.SelectedBackupGenerationStorageAccountName);
                            folderTable.Update(folderEntity);
                        } else {
                            throw new NotFoundException(string.Format(Resources.MsgNotFound, this.sourceFile.Name));
                        }
                    } finally {
                        // **** 名前変更の操作時間の計測終了 ****
                        if (sw != null && sw.IsRunning) sw.Stop();
                    }
                    // No blobs are moved for a folder; only the directory record's name is
                    // changed.
                    this.AddRenameFolderLogToEntity(this.parentDirPath, this.sourceFile.Name, this.newName, (int)sw.ElapsedMilliseconds);
                }
            }
            catch (NotFoundException ex)
            {
                // logEntity is still null on this path, so the finally block writes nothing.
                CfsMessageBox.ShowWarning(Resources.MsgBoxCaption, ex.Message);
            }
            finally
            {
                // **** 名前変更後の操作ログ書き込み処理で例外が発生した場合は、処理を停止させる。 ****
                if (this.logEntity != null)
                {
                    try
                    {
                        LogOperationTable logTable = new LogOperationTable();
                        logTable.Add(this.logEntity);
                    }
                    catch (Exception ex)
                    {
                        Logger.SendErrorLog(ex, "****名前変更後の操作ログ書き込み処理で予期せぬエラー****");
                        // The error is sent to the logger first, then the original exception is
                        // rethrown with its stack trace intact.
                        throw;
                    }
                }
            }
        }
        #endregion

        #region privateメソッド
        /// <summary>
        /// Copies sourceBlob to newName in containerName, sets DispName to the new name, clears
        /// ContentType, and returns the new blob. In a normal rename the source is always deleted.
        /// In a case-only rename only snapshot sources are deleted, and the base blob is left for
        /// Rename to handle.
        /// </summary>
        private Blob RenameBlob(string containerName, Blob sourceBlob, string newName)
        {
            sourceBlob.CopyTo(containerName, newName);

            Blob renamedBlob = new Blob(containerName, newName);
            renamedBlob.FetchAttributesWithRetry();
            renamedBlob.DispName = newName;
            renamedBlob.ContentType = null; // ContentTypeはnullを指定
            renamedBlob.SetAttributeWithRetry();

            // 大文字/小文字の違いのみ名前変更の場合は、新Blobを元Blobへ上書きする事になるので旧Blobは削除しない
            if (!this.isChangeCaseOnly)
            {
                sourceBlob.Delete();
            }
            else
            {
                // A non-null SnapshotTime marks a snapshot source, which must go after its copy
                // has been made.
                if (sourceBlob.SnapshotTime != null)
                {
                    sourceBlob.Delete();
                }
            }
            return renamedBlob;
        }

        private void AddRenameFileLogToEntity(string parentDirPath, string oldName, string newName, int operationTime)
        {
            DateTime logTimestamp = DateTime.Now;
            // A trailing slash is ensured, so "/docs" with old name "a.txt" and new name "b.txt"
            // gives FilePath "/docs/a.txt" and ToFilePath "/docs/b.txt".
            parentDirPath = parentDirPath.EndsWith("/") ? parentDirPath : parentDirPath + "/";
            // The RowKey is the millisecond timestamp in invariant format, then the user id, then
            // a new GUID, so two renames by one user in the same millisecond still get distinct
            // keys.
            LogOperationEntity logEntity = new LogOperationEntity()
            {
                PartitionKey = this.user.CompanyCode,
                RowKey = logTimestamp.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.DateTimeFormatInfo.InvariantInfo) + "_" + this.user.Id + "_" + System.Guid.NewGuid().ToString(),
                CompanyCode = this.user.CompanyCode,
                UserId = this.user.Id,
                UserName = this.user.Name,
                SessionId = this.user.SessionId,
                OperationCode = (int)CloudFileServer.Data.logOperationOperationCode.ChangeFileName,
                OperationTime = operationTime,
                CabinetCode = this.sourceFile.CabinetCode,
                DrawerCode = this.sourceFile.DrawerCode,
                SubDrawerCode = this.sourceFile.SubDrawerCode,
                FilePath = parentDirPath + oldName,
                FileName = oldName,
                ToFilePath = parentDirPath + newName,
                LogTimestamp = logTimestamp
            };
            // Replaces any earlier entity held by this instance; Rename writes it in its finally
            // block.
            this.logEntity = logEntity;
        }

        private void AddRenameFolderLogToEntity(string parentDirPath, string oldName, string newName, int operationTime)
        {
            DateTime logTimestamp = DateTime.Now;
            // Folder paths end with a slash on both sides, so "/docs" with "old" renamed to "new"
            // logs "/docs/old/" and "/docs/new/".
            parentDirPath = parentDirPath.EndsWith("/") ? parentDirPath : parentDirPath + "/";
            LogOperationEntity logEntity = new LogOperationEntity()
            {
                PartitionKey = this.user.CompanyCode,
                RowKey = logTimestamp.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.DateTimeFormatInfo.InvariantInfo) + "_" + this.user.Id + "_" + System.Guid.NewGuid().ToString(),
                CompanyCode = this.user.CompanyCode,
                UserId = this.user.Id,
                UserName = this.user.Name,
                SessionId = this.user.SessionId,
                OperationCode = (int)CloudFileServer.Data.logOperationOperationCode.ChangeFolderName,
                OperationTime = operationTime,
                CabinetCode = this.sourceFile.CabinetCode,
                DrawerCode = this.sourceFile.DrawerCode,
                SubDrawerCode = this.sourceFile.SubDrawerCode,
                DirectoryPath = parentDirPath + oldName + "/",
                FileName = oldName,
                ToDirectoryPath = parentDirPath + newName + "/",
                LogTimestamp = logTimestamp
            };
            // Stored the same way as the file log, with the folder rename operation code in place
            // of the file one.
            this.logEntity = logEntity;
        }
        #endregion
    }
}
