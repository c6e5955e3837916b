/*
 * Base controller with shared lookups of a single user or company row in table storage. Each
 * lookup reads either the selected backup-generation storage account or, when
 * forceInServiceStorage is true, a table constructed with no account name. The first row found is
 * returned. Missing rows and three storage exception types become null after a trace or error log,
 * so to a caller null means either "not registered" or "lookup failed".
 */
using System;
using System.Collections.Generic;
using System.Data.Services.Client;
using System.Diagnostics;
using System.Windows;
using CloudFileServer.AzureStorage.TableStorage;
using CloudFileServer.CabinetAuthServiceWeb;
using CloudFileServer.Data;
using CloudFileServer.Lib.Logger;
using CloudFileServer.Lib.SimpleProgress;
using CloudFileServer.Properties;
using Ionic.Zip;
using CfsUserEntity;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace CloudFileServer.Controller
{
    /// <summary>
    /// 当メニューコントローラーの基底クラス
    /// </summary>
    public class Controller
    {
        /// <summary>
        /// ユーザー情報を取得します
        /// </summary>
        /// <param name="companyCode"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        protected MUserEntity SearchUser(string companyCode, string userId, bool forceInServiceStorage = false)
        {
            try
            {
                MUserTable userTable = null;
                // The flag only chooses which account the table is built on; the query is the same
                // either way.
                if (forceInServiceStorage)
                {
                    userTable = new MUserTable(null);  // ストレージアカウント名の指定なしでストレージにアクセスする
                }
                else
                {
                    userTable = new MUserTable(Global.SelectedBackupGenerationStorageAccountName);
                }
                List<MUserEntity> entities = userTable.Search(companyCode, userId);
                // When several rows match, only the first in the returned order is used, and a
                // null or empty result is traced as a warning.
                if (entities == null || entities.Count == 0)
                {
                    Trace.TraceWarning("ユーザ情報未登録");
                    return null;
                }
                return entities[0];

            }
            catch (DataServiceRequestException ex)
            {
                // 今回のサンプルでpropertyに格納できない場合に実行
                Logger.SendErrorLog(ex, "****mUserのプロパティに格納できない****");
                // Exception types other than these three are not caught here and reach the caller.
                return null;
            }
            catch (UriFormatException ex)
            {
                // 指定したPartitionKeyやRowKeyが長すぎる。
                Logger.SendErrorLog(ex, "****mUserの指定したPartitionKeyやRowKeyが長すぎる****");
                return null;
            }
            catch (DataServiceQueryException ex)
            {
                // 指定したエンティティが見つからない
                Logger.SendErrorLog(ex, "****mUserのエンティティが見つからない****");
                return null;
            }
        }

        /// <summary>
        /// 企業情報を取得します
        /// </summary>
        /// <param name="companyCode"></param>
        /// <returns></returns>
        protected MCompanyEntity SearchCompany(string companyCode, bool forceInServiceStorage = false)
        {
            try
            {
                MCompanyTable companyTable = null;
                if (forceInServiceStorage)
                {
                    companyTable = new MCompanyTable(null);  // ストレージアカウント名の指定なしでストレージにアクセスする
                }
                else
                {
                    companyTable = new MCompanyTable(Global.SelectedBackupGenerationStorageAccountName);
                }
                // Companies are searched under the fixed value
                // Settings.Default.DefaultCompanyPartitionKey together with companyCode, not by
                // the company code alone.
                List<MCompanyEntity> entities = companyTable.Search(Settings.Default.DefaultCompanyPartitionKey, companyCode);
                if (entities == null || entities.Count == 0)
                {
                    // A missing company is traced at information level, unlike the warning used
                    // for a missing user.
                    Trace.TraceInformation("企業情報未登録");
                    return null;
                }
                return entities[0];
            }
            catch (DataServiceRequestException ex)
            {
                // 今回のサンプルでpropertyに格納できない場合に実行
                Logger.SendErrorLog(ex, "****mCompanyのプロパティに格納できない****");
                return null;
            }
            catch (UriFormatException ex)
            {
                // 指定したPartitionKeyやRowKeyが長すぎる。
                Logger.SendErrorLog(ex, "****mCompanyの指定したPartitionKeyやRowKeyが長すぎる****");
                return null;
            }
            catch (DataServiceQueryException ex)
            {
                // 指定したエンティティが見つからない
                Logger.SendErrorLog(ex, "****mCompanyのエンティティが見つからない****");
                return null;
            }
        }
    }
}
