/*
 * Looks up the recycle-bin entries for one company, cabinet, drawer and sub-drawer in the table of
 * the currently selected backup-generation storage account.
 */
using System.Collections.Generic;
using CfsUserEntity;
using CloudFileServer.AzureStorage.TableStorage;
using CloudFileServer.Main.Service.Dto;
using System.ServiceModel.PeerResolvers;

namespace CloudFileServer.Main.Service.DustBox
{
    /// <summary>
    /// DustBox管理クラス
    /// </summary>
    class DustBoxManager
    {
        public List<MDustBoxEntity> GetFileList(string companyCode, string cabinetCode, string drawerCode, string subDrawerCode)
        {
            // A new table object is built on every call, so a change to the selected account
            // applies to the next search.
            MDustBoxTable mDustBoxTable = new MDustBoxTable(Global.SelectedBackupGenerationStorageAccountName);
            return mDustBoxTable.Search(companyCode, cabinetCode, drawerCode, subDrawerCode);
        }
    }
}
