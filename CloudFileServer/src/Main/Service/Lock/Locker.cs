/*
 * Sets or clears the lock marker that is stored as four attributes on a file's blob. Both methods
 * build a Blob from the file's parent container and name, check that it exists, load its
 * attributes, change the lock fields and write them back. A missing blob raises NotFoundException,
 * which each method catches itself and shows as a warning, so callers see no error for it; other
 * exceptions pass through to the caller.
 */
using NorvaBex.Lib.MessageBox;
using CloudFileServer.AzureStorage.BlobStorage;
using CloudFileServer.Data;
using CloudFileServer.Main.Service.Dto;
using CloudFileServer.Properties;
using System;

namespace CloudFileServer.Main.Service.Lock
{
    public class Locker : ILocker
    {
        /// <summary>
        /// ファイルを解除する
        /// </summary>
        /// <param name="file"></param>
        public void Unlock(FileDto file)
        {
            try
            {
                var blob = new Blob(file.ParentContainerName, file.Name);
                if (blob.ExistsWithRetry())
                {
                    // Loads the stored attributes into the blob object before the lock fields are
                    // overwritten and written back.
                    blob.FetchAttributesWithRetry();
                }
                else
                {
                    throw new NotFoundException(string.Format(Resources.MsgNotFound, blob.Name));
                }
                // The fields are cleared whatever they hold, so unlocking a file that has no lock
                // just writes nulls again.
                blob.LockType = null;
                blob.LockUser = null;
                blob.LockDate = null;
                blob.LockUserId = null;
                blob.SetAttributeWithRetry();
            }
            catch (NotFoundException ex)
            {
                CfsMessageBox.ShowWarning(Resources.MsgBoxCaption, ex.Message);
            }
        }

        /// <summary>
        /// ファイルをロックする
        /// </summary>
        /// <param name="user"></param>
        /// <param name="file"></param>
        /// <param name="lockType"></param>
        public void Lock(UserDto user, FileDto file, LockType lockType)
        {
            try
            {
                var blob = new Blob(file.ParentContainerName, file.Name);
                if (blob.ExistsWithRetry())
                {
                    blob.FetchAttributesWithRetry();
                }
                else
                {
                    throw new NotFoundException(string.Format(Resources.MsgNotFound, blob.Name));
                }
                // Any recorded lock user blocks the lock, including the calling user; the warning
                // names the blob's display name and the holder, and nothing is written.
                if (blob.LockUser != null)
                {
                    CfsMessageBox.ShowWarning(Resources.MsgBoxCaption, Resources.MsgFileEditting, blob.DispName, blob.LockUser);
                }
                else
                {
                    blob.LockType = (int)lockType;
                    blob.LockUser = user.Name;
                    // LockDate is recorded in local time, not UTC.
                    blob.LockDate = DateTime.Now;
                    blob.LockUserId = user.Id;
                    blob.SetAttributeWithRetry();
                }
            }
            catch (NotFoundException ex)
            {
                CfsMessageBox.ShowWarning(Resources.MsgBoxCaption, ex.Message);
            }
        }
    }
}
