/*
 * Tests a file's round trip through blob storage by encrypting a temporary file and uploading it
 * with display and lock attributes, then downloading and decrypting it, reading a snapshot and
 * listing a drawer. Each test calls SignIn.As first, because Upload and Export read
 * Global.CryptPassword and Global.UserDto. Three tests work in a throwaway container that their
 * finally block deletes. The listing test writes into a seeded drawer's container instead, so it
 * gives its two blobs a random suffix and deletes only those.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using CloudFileServer.AzureStorage.BlobStorage;
using CloudFileServer.AzureStorage.Download;
using CloudFileServer.AzureStorage.Upload;
using CloudFileServer.Data;
using CloudFileServer.Lib.Progress;
using CloudFileServer.Main.Crypto;
using CloudFileServer.Main.Service;
using CloudFileServer.Main.Service.Crypto;
using Xunit;

namespace CloudFileServer.Tests
{
    /// <summary>
    /// A file's way to blob storage and back: encrypted and uploaded as EditedFileUploader does, read back
    /// as Downloader's export does, and listed as the export's file list (MainService.GetFileList).
    /// </summary>
    public class BlobExportTests
    {
        /// <summary>
        /// A single ProgressData is passed to every encryptor, decryptor, uploader and downloader
        /// in the class; no test reads it.
        /// </summary>
        static readonly ProgressData progress = new ProgressData();

        /// <summary>Encrypts the text and uploads it with its attributes, in EditedFileUploader's order.</summary>
        static long Upload(string container, string name, string text, string lockUser = null)
        {
            // Both temporary files are deleted in the finally block, even when encryption or
            // upload throws.
            string source = Path.GetTempFileName(), encrypted = Path.GetTempFileName();
            try
            {
                File.WriteAllText(source, text);
                new Encryptor(progress).Encrypt(source, encrypted, Global.CryptPassword);
                var blob = new Blob(container, name);
                blob.ContentType = "text/plain";
                blob.DispName = name;
                // DispSize is the plain text's length, not the length of the encrypted data that
                // is uploaded.
                blob.DispSize = new FileInfo(source).Length;
                blob.User = Global.UserDto.Name;
                // Lock attributes are set only when a lock user is given, so an unlocked upload
                // carries none and lists as LockType.Unlock.
                if (lockUser != null)
                {
                    blob.LockUser = lockUser;
                    blob.LockUserId = Global.UserDto.Id;
                    blob.LockDate = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc);
                    blob.LockType = (int)LockType.Move;
                }
                blob.Uploader = new BlobUploader(progress);
                blob.Upload(encrypted);
                // Returns the encrypted length; the listing test expects this, not DispSize, as a
                // file's Size.
                return new FileInfo(encrypted).Length;
            }
            finally
            {
                File.Delete(source);
                File.Delete(encrypted);
            }
        }

        /// <summary>Reads the file back as Downloader's file export does: download, then decrypt.</summary>
        static string Export(string container, string name, DateTimeOffset? snapshotTime = null)
        {
            var blob = new Blob(container, name, snapshotTime);
            // Asserting existence first makes a missing blob fail here rather than somewhere
            // inside Download.
            Assert.True(blob.ExistsWithRetry());
            string download = Path.GetTempFileName(), decrypted = Path.GetTempFileName();
            try
            {
                blob.Downloader = new BlobDownloader(progress);
                blob.Download(download);
                // Uses the same Global.CryptPassword that Upload encrypted with.
                new Decryptor(progress).Decrypt(download, decrypted, Global.CryptPassword);
                return File.ReadAllText(decrypted);
            }
            finally
            {
                File.Delete(download);
                File.Delete(decrypted);
            }
        }

        static BlobContainer NewContainer()
        {
            // Builds the name from "tblob-" and the first 12 hex digits of a GUID in N format,
            // which is lower case with no hyphens. That gives 18 characters, within the storage
            // container naming rules.
            var container = new BlobContainer("tblob-" + Guid.NewGuid().ToString("N").Substring(0, 12));
            container.CreateIfNotExist();
            return container;
        }

        [Fact]
        public void ExportedFileComesBackDecryptedWithItsAttributes()
        {
            SignIn.As();
            var container = NewContainer();
            try
            {
                // The text is non-ASCII and the name has a capital letter and a space, so the test
                // can check encoding, case and size.
                Upload(container.ContainerName, "Report A.txt", "見積書 v1", "テストユーザー");

                Assert.Equal("見積書 v1", Export(container.ContainerName, "Report A.txt"));

                // ZIP export: the blob is read into memory and decrypted from the stream.
                var blob = new Blob(container.ContainerName, "Report A.txt", null);
                blob.Downloader = new BlobDownloader(progress);
                var decrypted = new Decryptor(progress).DecryptStream(blob.DownloadStream(null), Global.CryptPassword);
                // Rewinds before reading, so the reader starts at the first byte whatever position
                // DecryptStream leaves the stream in.
                decrypted.Seek(0, SeekOrigin.Begin);
                Assert.Equal("見積書 v1", new StreamReader(decrypted).ReadToEnd());
                // Data that does not decrypt with the password is an error, not the bytes decrypted so far.
                Assert.Throws<CryptographicException>(() => new Decryptor(progress).DecryptStream(blob.DownloadStream(null), "other password"));

                blob.FetchAttributesWithRetry();
                Assert.Equal("Report A.txt", blob.DispName);
                // The blob's stored name is lower-cased ("report a.txt"), while DispName keeps the
                // name as uploaded.
                Assert.Equal("report a.txt", blob.FullPath.Split('/')[1]);
                // DispSize counts UTF-8 bytes of the plain text: three kanji at 3 bytes each plus
                // " v1" gives 12.
                Assert.Equal(System.Text.Encoding.UTF8.GetByteCount("見積書 v1"), blob.DispSize);
                Assert.Equal("テストユーザー", blob.User);
                Assert.Equal("テストユーザー", blob.LockUser);
                Assert.Equal(SignIn.SeedUser, blob.LockUserId);
                // Compared in UTC so the check does not depend on the DateTimeKind that reading
                // back gives LockDate.
                Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc), blob.LockDate.Value.ToUniversalTime());
                Assert.Equal(LockType.Move, blob.LockTypeEnum);
                Assert.Equal("text/plain", blob.ContentType);
            }
            finally
            {
                // Deleting the container removes its blobs too, even when an assertion above has
                // failed.
                container.Delete();
            }
        }

        [Fact]
        public void MissingBlobGivesNotFound()
        {
            SignIn.As();
            var container = NewContainer();
            try
            {
                var blob = new Blob(container.ContainerName, "none.txt", null);
                // Exists reports absence as false, while fetching attributes, downloading and
                // listing a container that was never created all throw NotFoundException.
                Assert.False(blob.ExistsWithRetry());
                Assert.Throws<NotFoundException>(() => blob.FetchAttributesWithRetry());
                blob.Downloader = new BlobDownloader(progress);
                Assert.Throws<NotFoundException>(() => blob.Download(Path.Combine(Path.GetTempPath(), container.ContainerName)));
                Assert.Throws<NotFoundException>(() => new BlobContainer("tblob-none-" + Guid.NewGuid().ToString("N").Substring(0, 8)).ListBlobsWithRetry());
            }
            finally
            {
                container.Delete();
            }
        }

        [Fact]
        public void SnapshotIsListedAndRolledBack()
        {
            SignIn.As();
            var container = NewContainer();
            try
            {
                Upload(container.ContainerName, "Plan.txt", "first");
                // The snapshot captures "first" before the second upload overwrites the base blob;
                // its time comes back as a string.
                string taken = new Blob(container.ContainerName, "Plan.txt").CreateSnapshot();
                Upload(container.ContainerName, "Plan.txt", "second");

                var current = new Blob(container.ContainerName, "Plan.txt");
                Assert.True(current.HasSnapshot);
                // Exactly one snapshot is listed, under the same time string CreateSnapshot
                // returned.
                Assert.Equal(new[] { taken }, current.ListSnapshotTime());
                var snapshot = current.Snapshots.Single();
                Assert.Equal("Plan.txt", snapshot.DispName);
                // Passing the snapshot's time to Export reads the old content, while the base blob
                // now holds "second".
                Assert.Equal("first", Export(container.ContainerName, "Plan.txt", snapshot.SnapshotTime));
                Assert.Equal("second", Export(container.ContainerName, "Plan.txt"));

                // RoundtripKind keeps the parsed time's kind from the string instead of converting
                // it to local time.
                current.RollbackSnapshot(DateTime.Parse(taken, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind));
                Assert.Equal("first", Export(container.ContainerName, "Plan.txt"));
                // After the rollback there is still exactly one snapshot, so rolling back neither
                // deletes it nor takes a new one.
                Assert.Single(new Blob(container.ContainerName, "Plan.txt").Snapshots);
            }
            finally
            {
                container.Delete();
            }
        }

        [Fact]
        public void ExportListingShowsFilesBesideFolders()
        {
            SignIn.As();
            var user = Global.UserDto;
            var service = MainService.GetInstance();
            // Relies on the seeded cabinet CB01 and drawer DR01, whose container also holds the
            // seeded folder checked below.
            var cabinet = service.GetCabinetList(user).Single(c => c.Code == "CB01");
            var drawer = service.GetDrawerList(user, cabinet).Single(d => d.DrawerCode == "DR01");
            string suffix = Guid.NewGuid().ToString("N").Substring(0, 8);
            // "alpha" is expected before "Zeta", so the listing sorts without regard to case. An
            // ordinal sort would put "Z" (0x5A) before "a" (0x61).
            string locked = "Zeta " + suffix + ".txt", free = "alpha " + suffix + ".txt";
            try
            {
                long lockedSize = Upload(drawer.ContainerName, locked, "locked file", "テストユーザー");
                long freeSize = Upload(drawer.ContainerName, free, "free");

                var list = service.GetFileList(user, drawer, drawer.ContainerName, null);

                var folder = list.Single(f => f.Name == "フォルダー1");
                Assert.False(folder.IsFile);
                Assert.Equal("5f7a555b-fee6-4406-acbc-7af5c811436c", folder.ContainerName);
                // Folders come before every file in the list.
                Assert.True(list.IndexOf(folder) < list.FindIndex(f => f.IsFile));
                var mine = list.Where(f => f.IsFile && f.Name.Contains(suffix)).ToList();
                Assert.Equal(new[] { free, locked }, mine.Select(f => f.Name));
                // Listed sizes equal the encrypted lengths that Upload returned.
                Assert.Equal(new[] { freeSize, lockedSize }, mine.Select(f => f.Size));
                Assert.Equal(new[] { false, true }, mine.Select(f => f.IsLocked));
                Assert.Equal(LockType.Move, mine[1].LockType);
                Assert.Equal("テストユーザー", mine[1].LockUser);
                Assert.Equal(LockType.Unlock, mine[0].LockType);
                Assert.All(mine, f => Assert.Equal(drawer.ContainerName, f.ParentContainerName));
            }
            finally
            {
                // Only the two test blobs are deleted, because the drawer's container is seeded
                // and shared.
                new Blob(drawer.ContainerName, locked).Delete();
                new Blob(drawer.ContainerName, free).Delete();
            }
        }
    }
}
