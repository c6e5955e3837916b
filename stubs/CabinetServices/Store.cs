// Part of the stand-in for the sign-in services: its tables in local storage and the seed it loads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CfsCommon.Lib;
using CfsUserEntity;
using CloudFileServer.CabinetAuthServiceWeb;
using CloudFileServer.Common;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Table;
using Newtonsoft.Json;

namespace CabinetServices
{
    /// <summary>
    /// What seed.json holds: the storage the services hand out, the backup generations and the
    /// version they answer, and the rows loaded at start. Passwords are plain in the file; they
    /// are stored the way the program reads them.
    /// </summary>
    class Seed
    {
        public string ConnectionString;
        public string CompanyPartitionKey;
        public string Version;
        public List<BackupGenerationInfo> BackupGenerations;
        public List<string> Tables;
        public List<MCompanyEntity> mCompany;
        public List<MUserEntity> mUser;
        public List<MCabinetEntity> mCabinet;
        public List<AuthCabinetEntity> authCabinet;
        public List<MDrawerEntity> mDrawer;
        public List<MDirectoryEntity> mDirectory;
        public List<MUserSettingsEntity> mUserSettings;
    }

    static class Store
    {
        public static Seed Seed { get; private set; }
        public static CloudStorageAccount Account { get; private set; }

        /// <summary>
        /// Creates the tables the program reads (it never creates them itself) and inserts the
        /// seed rows that are not there yet, so loading twice changes nothing.
        /// </summary>
        public static void Load(string path)
        {
            Seed = JsonConvert.DeserializeObject<Seed>(File.ReadAllText(path));
            Account = CloudStorageAccount.Parse(Seed.ConnectionString);

            foreach (string name in Seed.Tables)
            {
                Table(Account, name).CreateIfNotExists();
            }

            foreach (MCompanyEntity e in Seed.mCompany)
            {
                e.PartitionKey = Seed.CompanyPartitionKey;
                e.RowKey = e.CompanyCode;
                e.CryptPassword = StringEncryptor.EncryptString(e.CryptPassword);
                Insert("mCompany", e);
            }
            foreach (MUserEntity e in Seed.mUser)
            {
                Console.WriteLine("Sign in with company code {0}, user ID {1}, password {2}", e.CompanyCode, e.UserId, e.Password);
                e.PartitionKey = e.CompanyCode;
                e.RowKey = e.UserId;
                e.Password = Hash.HashStringBySha512(e.Password, e.UserId);
                Insert("mUser", e);
            }
            foreach (MCabinetEntity e in Seed.mCabinet)
            {
                e.PartitionKey = e.CompanyCode;
                e.RowKey = e.CabinetCode;
                Insert("mCabinet", e);
            }
            foreach (AuthCabinetEntity e in Seed.authCabinet)
            {
                e.PartitionKey = Key(e.CompanyCode, e.CabinetCode);
                e.RowKey = e.UserId;
                Insert("authCabinet", e);
            }
            foreach (MDrawerEntity e in Seed.mDrawer)
            {
                e.PartitionKey = e.CompanyCode;
                e.RowKey = Key(e.CabinetCode, e.DrawerCode, e.SubDrawerCode);
                Account.CreateCloudBlobClient().GetContainerReference(e.ContainerName).CreateIfNotExists();
                Insert("mDrawer", e);
            }
            foreach (MDirectoryEntity e in Seed.mDirectory)
            {
                e.PartitionKey = Key(e.CompanyCode, e.CabinetCode, e.DrawerCode, e.SubDrawerCode);
                e.RowKey = e.ContainerName;
                Account.CreateCloudBlobClient().GetContainerReference(e.ContainerName).CreateIfNotExists();
                Insert("mDirectory", e);
            }
            foreach (MUserSettingsEntity e in Seed.mUserSettings)
            {
                Insert("mUserSettings", e);
            }
        }

        public static CloudTable Table(CloudStorageAccount account, string name)
        {
            return account.CreateCloudTableClient().GetTableReference(name);
        }

        /// <summary>
        /// The row of the keys, or null when there is none.
        /// </summary>
        public static T Find<T>(CloudStorageAccount account, string table, string partitionKey, string rowKey) where T : ITableEntity
        {
            return (T)Table(account, table).Execute(TableOperation.Retrieve<T>(partitionKey, rowKey)).Result;
        }

        static void Insert(string table, ITableEntity entity)
        {
            try
            {
                Table(Account, table).Execute(TableOperation.Insert(entity));
            }
            catch (StorageException ex) when (ex.RequestInformation.HttpStatusCode == 409)
            {
                // already loaded
            }
        }

        // Codes joined by the delimiter; a null sub-drawer code is left out, as the program does.
        static string Key(params string[] codes)
        {
            return string.Join(CFSConst.DELIMITER_UNDER_SCORE, codes.Where(c => c != null));
        }
    }
}
