/*
 * Drives the services the views call against the local services and storage, then reads the
 * resulting rows back from the tables. The calls cover sign-in, the two-factor check, password
 * change, cabinet, drawer and folder browsing, error logging and session deletion. Each test first
 * signs in as the seed user and creates its own rows under company C001 with random suffixes, so
 * repeated runs do not collide. Where the scenario needs it, the test then signs in as the user it
 * created. Rows are read back either through the table classes or through raw CloudTable queries.
 */
using System;
using System.Linq;
using CfsCommon.Lib;
using CfsUserEntity;
using CloudFileServer.AzureStorage;
using CloudFileServer.AzureStorage.BlobStorage;
using CloudFileServer.AzureStorage.TableStorage;
using CloudFileServer.Common;
using CloudFileServer.Controller;
using CloudFileServer.Data;
using CloudFileServer.Lib.Logger;
using CloudFileServer.Main.Service;
using CloudFileServer.Properties;
using Microsoft.WindowsAzure.Storage.Table;
using Xunit;

namespace CloudFileServer.Tests
{
    /// <summary>
    /// The jobs below the views, called as the views call them, against the local services and storage.
    /// </summary>
    public class JobsTests
    {
        const string Company = "C001";
        /// <summary>
        /// Expiry dates this far ahead keep the created users' accounts and passwords, and the
        /// owner's cabinet grant, in force for any run.
        /// </summary>
        static readonly DateTime Far = new DateTime(2099, 12, 31, 0, 0, 0, DateTimeKind.Utc);

        static string Suffix()
        {
            // Eight hex characters of a new GUID, appended to ids and codes so each run gets its
            // own users and cabinet.
            return Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        // InsertOrReplace, so that a request resent on a dropped connection cannot fail with 409
        static void Insert(Table table, ITableEntity entity)
        {
            table.ExecuteWithRetry(TableOperation.InsertOrReplace(entity), TableProcessType.Add);
        }

        // Codes joined as the table classes join them into keys
        static string Key(params string[] codes)
        {
            // For example, Key(Company, cabinet) gives C001, the delimiter, then the cabinet code.
            // This form is used for cabinet and drawer partition keys and for drawer row keys.
            return string.Join(CFSConst.DELIMITER_UNDER_SCORE, codes);
        }

        static CloudTable Raw(string name)
        {
            // Goes around the table wrapper classes so assertions see the rows as stored; name is
            // the storage table name.
            return StorageAccount.GetInstance().CreateTableClient(null).GetTableReference(name);
        }

        /// <summary>An mUser row of the company, password hashed as the services store it.</summary>
        static string NewUser(string prefix, string password, string twoFactorSecret = null)
        {
            // The user id also salts the SHA-512 password hash, so a later login must use this
            // same id.
            string id = prefix + Suffix();
            // A non-null secret turns the two-factor flag on. The secret passed in is already
            // encrypted, and the test later decrypts it from LoginUser.
            Insert(new MUserTable(null), new MUserEntity
            {
                PartitionKey = Company, RowKey = id, CompanyCode = Company, UserId = id, UserName = id,
                Password = Hash.HashStringBySha512(password, id),
                AccountExpireDate = Far, PasswordExpireDate = Far, PasswordChangeDate = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc),
                TwoFactorAuthFlag = twoFactorSecret == null ? 0 : 1, TwoFactorSecret = twoFactorSecret
            });
            return id;
        }

        [Fact]
        public void OneTimeCodeOfStoredSecretIsAcceptedAndLogged()
        {
            // Every test signs in as the seed user before it writes any rows.
            SignIn.As();
            const string secret = "JBFHX9CSUMMI2IFV";
            string id = NewUser("mfa", "Passw0rd01", StringEncryptor.EncryptString(secret));
            SignIn.As(id, "Passw0rd01");

            // MfaLogin.buttonConfirm_Click: the code typed from the authenticator of the registered secret
            string typed, authCode;
            long window;
            // Both codes must come from the same 30-second window, so the loop repeats if the
            // window changes during the two calls.
            do
            {
                window = DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 30;
                typed = MultiFactorAuthenticator.DecryptSecretKeyToGenerateTOTP(StringEncryptor.EncryptString(secret));
                authCode = MultiFactorAuthenticator.DecryptSecretKeyToGenerateTOTP(Global.LoginUser.TwoFactorSecret);
            } while (window != DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 30);
            // The code from the secret as registered equals the code from the secret the login
            // returned, so the stored secret reached LoginUser intact.
            Assert.Equal(typed, authCode);
            // The neighbouring code must not match; % 1000000 wraps 999999 to 000000.
            Assert.NotEqual(((int.Parse(typed) + 1) % 1000000).ToString("D6"), authCode);

            Global.AddOperationLog(Global.LoginUser.CompanyCode, Global.LoginUser.UserId, Global.LoginUser.UserName, true,
                logOperationErrorCode.Succeed, null, null, Global.LoginUser.SessionId,
                logOperationOperationCode.TwoFactorAuthenticationSuccess, 12);

            // The user id is new, so exactly one logOperation row of the company can match. Single
            // fails if the entry was lost or written twice.
            var row = Raw("logOperation").ExecuteQuery(new TableQuery<LogOperationEntity>().Where(TableQuery.CombineFilters(
                TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, Company), TableOperators.And,
                TableQuery.GenerateFilterCondition("UserId", QueryComparisons.Equal, id)))).Single();
            Assert.Equal((int)logOperationOperationCode.TwoFactorAuthenticationSuccess, row.OperationCode);
            Assert.Equal(Global.LoginUser.SessionId, row.SessionId);
            Assert.True(row.LoginStatus);
        }

        [Fact]
        public void ChangePasswordChecksOldOneAndStoresNewHashAndDates()
        {
            SignIn.As();
            string id = NewUser("pwd", "OldPassw0rd1");
            SignIn.As(id, "OldPassw0rd1");
            var controller = new AdminController();

            // With a wrong old password the call returns false and the stored hash stays the old
            // one.
            Assert.False(controller.ChangePassword(Global.LoginUser.CompanyCode, Global.LoginUser.UserId, "Wrong0ld1", "NewPassw0rd2"));
            Assert.Equal(Hash.HashStringBySha512("OldPassw0rd1", id), new MUserTable(null).Search(Company, id).Single().Password);

            // One second of slack on each side absorbs rounding between these readings and the
            // stored dates.
            DateTime before = DateTime.UtcNow.AddSeconds(-1);
            Assert.True(controller.ChangePassword(Global.LoginUser.CompanyCode, Global.LoginUser.UserId, "OldPassw0rd1", "NewPassw0rd2"));
            DateTime after = DateTime.UtcNow.AddSeconds(1);

            var user = new MUserTable(null).Search(Company, id).Single();
            Assert.Equal(Hash.HashStringBySha512("NewPassw0rd2", id), user.Password);
            // PasswordValidDay of the seed company is 90
            Assert.InRange(user.PasswordExpireDate.ToUniversalTime(), before.AddDays(90), after.AddDays(90));
            Assert.InRange(user.PasswordChangeDate.ToUniversalTime(), before, after);
            // The new password signs in and the old one is refused, so the login checks the hash
            // just written.
            Assert.True(SignIn.Call(id, "NewPassw0rd2").LoginUser.LoginStatus);
            Assert.False(SignIn.Call(id, "OldPassw0rd1").LoginUser.LoginStatus);
        }

        [Fact]
        public void BrowseShowsOwnerAllDrawersAndGrantedUserGrantedDrawerWithSubFolders()
        {
            SignIn.As();
            // The owner gets the cabinet through an authCabinet row and the reader through an
            // mCabinetUser row.
            string cabinet = "CB" + Suffix(), owner = NewUser("own", "Passw0rd01"), reader = NewUser("rdr", "Passw0rd01");
            Insert(new MCabinetTable(null), new MCabinetEntity { PartitionKey = Company, RowKey = cabinet, CompanyCode = Company, CabinetCode = cabinet, CabinetName = "棚" + cabinet, LimitSize = 10, LimitSizeActual = 10 });
            Insert(new AuthCabinetTable(null), new AuthCabinetEntity { PartitionKey = Key(Company, cabinet), RowKey = owner, CompanyCode = Company, CabinetCode = cabinet, UserId = owner, ExpireDate = Far });
            Insert(new MCabinetUserTable(null), new MCabinetUserEntity(Key(Company, cabinet), reader, Company, cabinet, reader, false));
            string[] drawers = { "DRA", "DRB" };
            foreach (string drawer in drawers)
            {
                string rowKey = Key(cabinet, drawer);
                // The drawer's container name is the SHA-1 of the company code plus the row key.
                // DRA's top folder below uses the same hash, so it names the drawer's own
                // container.
                Insert(new MDrawerTable(null), new MDrawerEntity { PartitionKey = Company, RowKey = rowKey, CompanyCode = Company, CabinetCode = cabinet, DrawerCode = drawer, DrawerName = drawer, ContainerName = Hash.HashStringBySha1(Company + rowKey) });
            }
            // Only DRA is granted to the reader, under a row key made of an underscore and the
            // user id.
            Insert(new AuthDrawerTable(null), new AuthDrawerEntity(Key(Company, cabinet, "DRA"), "_" + reader, Company, cabinet, "DRA", null, null, reader, true, false, null));
            // DRA's top folder holds folders F1 and E0, stored in that order; F1 holds F2.
            string top = Hash.HashStringBySha1(Company + Key(cabinet, "DRA")), f1 = Guid.NewGuid().ToString(), f2 = Guid.NewGuid().ToString();
            // The leading ffffffff places E0's row key after F1's random GUID, so the stored order
            // differs from the name order asserted later.
            string e0 = "ffffffff" + Guid.NewGuid().ToString().Substring(8);
            // Each entry is container name, parent container name and folder name; the top
            // folder's parent is $root.
            foreach (var dir in new[] { new[] { top, "$root", "DRA" }, new[] { f1, top, "F1" }, new[] { e0, top, "E0" }, new[] { f2, f1, "F2" } })
            {
                Insert(new MDirectoryTable(null), new MDirectoryEntity { PartitionKey = Key(Company, cabinet, "DRA"), RowKey = dir[0], CompanyCode = Company, CabinetCode = cabinet, DrawerCode = "DRA", ContainerName = dir[0], TopContainerName = top, ParentContainerName = dir[1], FolderName = dir[2] });
            }

            // Main: RefreshCabinets → RefreshDrawers → RefreshFiles
            SignIn.As(owner, "Passw0rd01");
            var svc = MainService.GetInstance();
            // The owner sees exactly this cabinet, flagged as owned, with both drawers in code
            // order.
            var ownCabinet = svc.GetCabinetList(Global.UserDto).Single();
            Assert.True(ownCabinet.IsOwner);
            Assert.Equal(drawers, svc.GetDrawerList(Global.UserDto, ownCabinet).Select(d => d.DrawerCode));

            SignIn.As(reader, "Passw0rd01");
            // The reader sees the same cabinet, not as owner, and only the granted drawer, without
            // write access.
            var granted = svc.GetCabinetList(Global.UserDto).Single();
            Assert.Equal(cabinet, granted.Code);
            Assert.False(granted.IsOwner);
            var drawerList = svc.GetDrawerList(Global.UserDto, granted);
            Assert.Equal("DRA", drawerList.Single().DrawerCode);
            Assert.False(drawerList[0].CanWrite);

            // Listing the top folder gives its subfolders sorted by name, E0 before F1, unlike
            // their stored order.
            Assert.Equal(new[] { "E0", "F1" }, svc.GetDirList(Global.UserDto, drawerList[0], top).Select(f => f.Name));
            // The folder tree lists them by name too.
            Assert.Equal(new[] { "E0", "F1" }, svc.GetFolderList(Global.UserDto, drawerList[0], top).Single().SubFolders.Select(f => f.Name));
            // Inside F1 the first entry points back to the top folder as its parent, and F2 is the
            // only other entry.
            var inF1 = svc.GetDirList(Global.UserDto, drawerList[0], f1);
            Assert.True(inF1[0].IsParentDir);
            Assert.Equal(top, inF1[0].ParentContainerName);
            Assert.Equal(f2, inF1.Single(f => !f.IsParentDir).ContainerName);
            // An unknown container name raises NotFoundException carrying the resource message.
            var ex = Assert.Throws<NotFoundException>(() => svc.GetDirList(Global.UserDto, drawerList[0], Guid.NewGuid().ToString()));
            Assert.Equal(Resources.MsgNotFoundNoTargetName, ex.Message);
        }

        [Fact]
        public void ErrorLogIsWrittenUnderCompanyCode()
        {
            SignIn.As();
            // JST_timestamp is compared with UTC plus 9 hours. Going back one minute lets this
            // run's row pass the filter.
            DateTime from = DateTime.UtcNow.AddHours(9).AddMinutes(-1);
            // The GUID marker picks out this run's row among others written in the same period.
            string marker = "error " + Guid.NewGuid();

            Logger.SendErrorLog(new InvalidOperationException(marker), "**** 集約エラーハンドラ ****");

            var row = Raw("logApplication").ExecuteQuery(new TableQuery<LogApplicationEntity>().Where(TableQuery.CombineFilters(
                TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, Settings.Default.CompanyCode), TableOperators.And,
                TableQuery.GenerateFilterConditionForDate("JST_timestamp", QueryComparisons.GreaterThanOrEqual, from))))
                .Single(e => e.Log.Contains(marker));
            // The row is filed as Error, and its log starts with the header text given to
            // SendErrorLog.
            Assert.Equal("Error", row.Category);
            Assert.StartsWith("**** 集約エラーハンドラ ****", row.Log);
        }

        [Fact]
        public void LogoutDeletesTheSessionRow()
        {
            // Sign-in leaves an mSession row keyed by the company and the session id.
            var info = SignIn.As();
            var session = TableOperation.Retrieve<MSessionEntity>(Company, info.LoginUser.SessionId);
            Assert.NotNull(Raw("mSession").Execute(session).Result);

            // LoginController.Logout deletes the session with this call; Logout itself also clears the WPF clipboard, so Mono cannot load it.
            new MSessionTable(null).Delete(Global.LoginUser.CompanyCode, Global.LoginUser.SessionId);

            // Retrieve gives a null result once the row is gone.
            Assert.Null(Raw("mSession").Execute(session).Result);
        }
    }
}
