using CfsCommon.Lib;
using CloudFileServer.AzureStorage;
using CloudFileServer.CabinetAuthServiceWeb;
using CloudFileServer.Lib;
using CloudFileServer.Properties;
using Xunit;

// The program keeps the signed-in user in static state (Global, StorageAccount, the cached service clients).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CloudFileServer.Tests
{
    /// <summary>
    /// Signs in against the local services the way the Login page does, leaving Global as the program
    /// leaves it after a normal-mode login. The seed user of the local services is user01.
    /// </summary>
    internal static class SignIn
    {
        internal const string SeedUser = "user01";
        internal const string SeedPassword = "Passw0rd01";

        internal static LoginInfoUser Call(string userId, string password, bool backup = false)
        {
            Settings.Default.UriAddressForLocalReleaseBuild = "http://127.0.0.1:8733/";
            WcfServiceClientCreator.GetInstance().ClearServiceClient();
            Global.Clear();
            StorageAccount.Clear();
            Global.IsBackupMode = backup;
            var client = WcfServiceClientCreator.GetInstance().CreateCabinetAuthServiceClient();
            var encrypted = StringEncryptor.EncryptString(password);
            if (backup)
            {
                var info = client.LoginBackup(Settings.Default.CompanyCode, userId, encrypted, new string[0], false, string.Empty);
                Global.BackupGenerationInfos = new System.Collections.Generic.List<BackupGenerationInfo>(info.BackupGenerationInfos);
                return info.LoginInfoUser;
            }
            return client.LoginUser(Settings.Default.CompanyCode, userId, encrypted, new string[0], false, string.Empty);
        }

        /// <summary>Signs in and keeps the result in Global, as a successful login does.</summary>
        internal static LoginInfoUser As(string userId = SeedUser, string password = SeedPassword)
        {
            var info = Call(userId, password);
            Assert.True(info.LoginUser.LoginStatus);
            Global.LoginInfoUser = info;
            Global.LoginUser = info.LoginUser;
            WcfServiceClientCreator.GetInstance().ClearServiceClient();
            return info;
        }
    }
}
