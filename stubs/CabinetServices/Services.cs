// Part of the stand-in for the sign-in services: the operations it answers from local storage.
using System;
using System.Linq;
using System.ServiceModel;
using CfsCommon.Data;
using CfsCommon.Lib;
using CfsUserEntity;
using CloudFileServer.CabinetAuthServiceWeb;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Table;

namespace CabinetServices
{
    public class CabinetAuthService : ICabinetAuthService
    {
        public LoginInfoUser LoginUser(string companyCode, string userId, string password, string[] macAddresses, bool isSso, string computerDomainName)
        {
            return Login(companyCode, userId, password);
        }

        public bool LockAccount(string companyCode, string userId)
        {
            MUserEntity user = Store.Find<MUserEntity>(Store.Account, "mUser", companyCode, userId);
            if (user == null)
            {
                return false;
            }
            user.AccountLock = 1;
            Store.Table(Store.Account, "mUser").Execute(TableOperation.Replace(user));
            return true;
        }

        public LoginInfoBackup LoginBackup(string companyCode, string userId, string password, string[] macAddresses, bool isSso, string computerDomainName)
        {
            LoginInfoBackup info = new LoginInfoBackup { LoginInfoUser = Login(companyCode, userId, password) };
            if (info.LoginInfoUser.LoginUser.LoginStatus)
            {
                info.BackupGenerationInfos = Store.Seed.BackupGenerations.Select(g => new BackupGenerationInfo
                {
                    AccountName = StringEncryptor.EncryptString(g.AccountName),
                    ConnectionString = StringEncryptor.EncryptString(g.ConnectionString),
                    StartDateTime = g.StartDateTime
                }).ToArray();
            }
            return info;
        }

        /// <summary>
        /// Checks the password (sent encrypted) against mUser, where it is stored hashed with the
        /// user ID as salt or encrypted, then the lock; on success it writes the session row that
        /// logout deletes.
        /// </summary>
        static LoginInfoUser Login(string companyCode, string userId, string encryptedPassword)
        {
            MCompanyEntity company = Store.Find<MCompanyEntity>(Store.Account, "mCompany", Store.Seed.CompanyPartitionKey, companyCode);
            MUserEntity user = Store.Find<MUserEntity>(Store.Account, "mUser", companyCode, userId);
            LoginUser loginUser = new LoginUser
            {
                CompanyCode = companyCode,
                UserId = userId,
                AccountLockCount = company == null ? 0 : company.AccountLockCount
            };
            LoginInfoUser info = new LoginInfoUser { LoginUser = loginUser };

            string password = StringDecryptor.DecryptString(encryptedPassword);
            if (company == null || user == null
                || (user.Password != Hash.HashStringBySha512(password, userId) && user.Password != StringEncryptor.EncryptString(password)))
            {
                loginUser.LoginStatusCode = LoginStatusCode.LoginFailedByIdOrPassword;
                return info;
            }
            if (user.AccountLock != 0)
            {
                loginUser.LoginStatusCode = LoginStatusCode.LoginFailedByIdLock;
                return info;
            }

            string sessionId = Guid.NewGuid().ToString();
            Store.Table(Store.Account, "mSession").Execute(TableOperation.Insert(
                new MSessionEntity(companyCode, sessionId, companyCode, sessionId, userId, 0, DateTime.UtcNow.AddMinutes(company.SessionTime))));

            loginUser.LoginStatus = true;
            loginUser.LoginStatusCode = user.PasswordExpireDate < DateTime.UtcNow ? LoginStatusCode.PasswordExpired : LoginStatusCode.OK;
            loginUser.CompanyName = company.CompanyName;
            loginUser.UserName = user.UserName;
            loginUser.SessionId = sessionId;
            loginUser.SnapshotFlag = company.SnapshotFlag;
            loginUser.BackupFlag = company.BackupFlag;
            loginUser.PasswordCheckPattern = company.PasswordCheckPattern;
            loginUser.TwoFactorAuthFlag = user.TwoFactorAuthFlag;
            loginUser.TwoFactorSecret = user.TwoFactorSecret;
            loginUser.AuthCabinetCode = Store.Table(Store.Account, "authCabinet").ExecuteQuery(new TableQuery<AuthCabinetEntity>().Where(
                TableQuery.CombineFilters(
                    TableQuery.CombineFilters(
                        TableQuery.GenerateFilterCondition("CompanyCode", QueryComparisons.Equal, companyCode),
                        TableOperators.And,
                        TableQuery.GenerateFilterCondition("UserId", QueryComparisons.Equal, userId)),
                    TableOperators.And,
                    TableQuery.GenerateFilterConditionForDate("ExpireDate", QueryComparisons.GreaterThan, DateTime.UtcNow))))
                .Select(e => e.CabinetCode).ToArray();

            info.ConnectionString = StringEncryptor.EncryptString(Store.Seed.ConnectionString);
            // The credentials the program sends to CabinetOperationService.
            info.Username = userId;
            info.Password = sessionId;
            return info;
        }
    }

    public class CabinetOperationService : ICabinetOperationService
    {
        public string GetCryptPassword(string companyCode)
        {
            return CryptPassword(Store.Account, companyCode);
        }

        public DateTime ServerUtcNow()
        {
            return DateTime.UtcNow;
        }

        public string GetCryptPasswordSpecifyAccountName(string companyCode, string accountName)
        {
            BackupGenerationInfo generation = Generation(accountName);
            if (generation == null)
            {
                throw new FaultException("No backup generation " + accountName);
            }
            return CryptPassword(CloudStorageAccount.Parse(generation.ConnectionString), companyCode);
        }

        public bool IsAvailableBackupStorage(string accountName)
        {
            BackupGenerationInfo generation = Generation(accountName);
            try
            {
                return generation != null && Store.Table(CloudStorageAccount.Parse(generation.ConnectionString), "mCompany").Exists();
            }
            catch (StorageException)
            {
                return false;
            }
        }

        // The company's crypt password as mCompany stores it, encrypted.
        static string CryptPassword(CloudStorageAccount account, string companyCode)
        {
            MCompanyEntity company = Store.Find<MCompanyEntity>(account, "mCompany", Store.Seed.CompanyPartitionKey, companyCode);
            if (company == null)
            {
                throw new FaultException("No company " + companyCode);
            }
            return company.CryptPassword;
        }

        static BackupGenerationInfo Generation(string accountName)
        {
            return Store.Seed.BackupGenerations.FirstOrDefault(g => g.AccountName == accountName);
        }
    }

    public class VersionCheckService : IVersionCheckService
    {
        public string GetUserVersion()
        {
            return Store.Seed.Version;
        }
    }
}
