/*
 * Follows the login steps below the page against the local services. The tests cover reaching
 * storage, reading the server time and the company's file password, and locking an account after
 * failed logins. They also cover logging in to a backup generation and uploading the local log.
 * Global, StorageAccount and the service clients are static, so tests that change them restore
 * them in finally blocks. The decrypted password from mCompany is the reference that both login
 * modes are compared to.
 */
using System;
using System.IO;
using System.Linq;
using CfsCommon.Data;
using CfsCommon.Lib;
using CfsUserEntity;
using CloudFileServer.AzureStorage;
using CloudFileServer.AzureStorage.TableStorage;
using CloudFileServer.CabinetAuthServiceWeb;
using CloudFileServer.Data;
using CloudFileServer.Lib;
using CloudFileServer.Lib.Logger;
using CloudFileServer.Properties;
using Microsoft.WindowsAzure.Storage.Table;
using Xunit;

namespace CloudFileServer.Tests
{
    /// <summary>
    /// The steps of Login.buttonLogin_Click below the page, in the order the page takes them.
    /// </summary>
    public class LoginTests
    {
        // The company's file password as mCompany stores it, encrypted.
        private static string CompanyCryptPassword()
        {
            // Decrypts the CryptPassword of the configured company's single mCompany row, so the
            // result is plain text, as is Global.CryptPassword.
            return StringDecryptor.DecryptString(new MCompanyTable(null).Search(Settings.Default.CompanyCode).Single().CryptPassword);
        }

        [Fact]
        public void LoginReachesStorageServerTimeAndFilePassword()
        {
            SignIn.As();

            // The seed user's row can be read through the storage connection the login set up.
            Assert.Single(new MUserTable(null).Search(Settings.Default.CompanyCode, SignIn.SeedUser));
            DateTime utcNowServer = WcfServiceClientCreator.GetInstance().CreateCabinetOperationServiceClient().ServerUtcNow();
            // The server clock must lie within 12 minutes of the local clock, on either side.
            Assert.InRange(utcNowServer, DateTime.UtcNow.AddMinutes(-12), DateTime.UtcNow.AddMinutes(12));
            Assert.Equal(CompanyCryptPassword(), Global.CryptPassword);
        }

        [Fact]
        public void WrongPasswordsUpToTheLockCountLockTheAccount()
        {
            SignIn.As();
            // A fresh id keeps failed attempts from earlier runs from counting against this
            // account.
            string userId = "lock" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var users = new MUserTable(null);
            var user = new MUserEntity
            {
                PartitionKey = Settings.Default.CompanyCode, RowKey = userId, CompanyCode = Settings.Default.CompanyCode, UserId = userId,
                Password = Hash.HashStringBySha512("Passw0rd02", userId), UserName = userId,
                AccountExpireDate = DateTime.UtcNow.AddDays(1), PasswordExpireDate = DateTime.UtcNow.AddDays(1), PasswordChangeDate = DateTime.UtcNow
            };
            users.ExecuteWithRetry(TableOperation.Insert(user), TableProcessType.Add);
            // The finally block removes the user even when an assertion fails.
            try
            {
                int lockCount = new MCompanyTable(null).Search(Settings.Default.CompanyCode).Single().AccountLockCount;
                // Makes one refused attempt per allowed failure. Each refusal reports a wrong id
                // or password and the company's lock count, not a lock.
                for (int failures = 0; failures < lockCount; failures++)
                {
                    LoginUser refused = SignIn.Call(userId, "Passw0rd03").LoginUser;
                    Assert.False(refused.LoginStatus);
                    Assert.Equal(LoginStatusCode.LoginFailedByIdOrPassword, refused.LoginStatusCode);
                    Assert.Equal(lockCount, refused.AccountLockCount);
                }
                // The lock itself comes from this explicit service call, which must report
                // success.
                Assert.True(WcfServiceClientCreator.GetInstance().CreateCabinetAuthServiceClient().LockAccount(Settings.Default.CompanyCode, userId));

                // Once locked, even the right password is refused, with the lock status.
                LoginUser locked = SignIn.Call(userId, "Passw0rd02").LoginUser;
                Assert.False(locked.LoginStatus);
                Assert.Equal(LoginStatusCode.LoginFailedByIdLock, locked.LoginStatusCode);
            }
            finally
            {
                // ETag "*" makes the delete unconditional, so it succeeds whatever version of the
                // row the failed logins left behind.
                user.ETag = "*";
                users.ExecuteWithRetry(TableOperation.Delete(user), TableProcessType.Delete);
            }
        }

        [Fact]
        public void BackupLoginWorksOnTheFirstGeneration()
        {
            try
            {
                // Backup login also returns the generation list, which Call stores in
                // Global.BackupGenerationInfos.
                LoginInfoUser info = SignIn.Call(SignIn.SeedUser, SignIn.SeedPassword, true);
                Assert.True(info.LoginUser.LoginStatus);
                Global.LoginInfoUser = info;
                Global.LoginUser = info.LoginUser;

                // Takes the first generation, fetches the file password through that generation's
                // storage account name, then decrypts it.
                Global.SelectedBackupGenerationInfo = Global.BackupGenerationInfos.First();
                Global.CryptPassword = StringDecryptor.DecryptString(
                    WcfServiceClientCreator.GetInstance().CreateCabinetOperationServiceClient().GetCryptPasswordSpecifyAccountName(
                        Settings.Default.CompanyCode, Global.SelectedBackupGenerationStorageAccountName));

                // The backup generation must give the same file password as the company row, and
                // its account must be registered in StorageAccount.
                Assert.Equal(CompanyCryptPassword(), Global.CryptPassword);
                Assert.True(StorageAccount.GetInstance().BackupStorageAccountDictionary.ContainsKey(Global.SelectedBackupGenerationStorageAccountName));
                // The settings are read through the selected generation's account.
                Assert.Equal(4194304, Global.DownloadBlockSize);
            }
            finally
            {
                // Leaves backup mode and clears Global, storage and clients, so the next sign-in
                // starts from nothing.
                Global.IsBackupMode = false;
                Global.Clear();
                StorageAccount.Clear();
                WcfServiceClientCreator.GetInstance().ClearServiceClient();
            }
        }

        [Fact]
        public void LocalLogIsUploadedAndRemovedAtLogin()
        {
            SignIn.As();
            string line = "local log " + Guid.NewGuid();
            // Turns local logging on so that LogToLocal writes the file.
            Global.IsOutputLocalLog = true;
            try
            {
                Logger.LogToLocal(line);
                Assert.True(File.Exists(Global.LocalLogFilePath));

                // Uploading must delete the local file and leave the line in logApplication under
                // the LocalLog category.
                Logger.UploadLocalLog();

                Assert.False(File.Exists(Global.LocalLogFilePath));
                var logs = new LogApplicationTable(null).ExecuteQueryWithRetry(new TableQuery<LogApplicationEntity>().Where(
                    TableQuery.CombineFilters(
                        TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, Settings.Default.CompanyCode),
                        TableOperators.And,
                        TableQuery.GenerateFilterCondition("Category", QueryComparisons.Equal, "LocalLog"))));
                // The GUID in the line identifies this run's entry among other LocalLog rows.
                Assert.Contains(logs, log => log.Log.Contains(line));
            }
            finally
            {
                // The flag is static, so it is turned back off for later tests.
                Global.IsOutputLocalLog = false;
            }
        }
    }
}
