/*
 * Keeps dust box rows in the "mDustBox" table through the inherited ExecuteWithRetry and
 * ExecuteQueryWithRetry. Add strips characters from the RowKey before inserting. Lookups filter by
 * exact keys, by a partition key built from the company, cabinet, drawer and optional sub-drawer
 * codes, or by container, directory and delete time. The entity-based Delete fetches the stored
 * row again first, while the code-based Delete removes every row of the built partition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CloudFileServer.Data;
using CloudFileServer.Common;
using CfsUserEntity;
using Microsoft.WindowsAzure.Storage.Table;

namespace CloudFileServer.AzureStorage.TableStorage {
  /// <summary>
  /// DroDustBox情報テーブルクラス。
  /// </summary>
  internal class MDustBoxTable : Table {

    /// <summary>
    /// コンテナ名に付与するプレフィックス。
    /// </summary>
    public const string CONTAINER_PREFIX = "dustbox";
        
    /// <summary>
    /// テーブル名を取得する。
    /// </summary>
    public override string TableName {
      get {
        return "mDustBox";
      }
    }

    /// <summary>
    /// コンストラクタ。
    /// </summary>
    /// <param name="backupStorageAccountName">コピー先ストレージアカウント名</param>
    public MDustBoxTable(string backupStorageAccountName)
      : base(backupStorageAccountName) {
    }

    /// <summary>
    /// レコードを新規登録する。
    /// </summary>
    /// <param name="entity">DroDustBox情報エンティティ</param>
    public void Add(MDustBoxEntity entity) {

      // ご見積管制番号、キャビネット管制番号などが
      // DroDustBox.rowKey に入るため
      // ADD 直前にチェックする
      entity.RowKey = entity.RowKey.Replace(@"\", "");
      // Together with the backslash removal above, this drops every /, ?, # and \ from the key;
      // these are characters the Table service does not allow in PartitionKey or RowKey, so
      // "A/B#1" becomes "AB1". The caller's entity is changed in place, a null RowKey throws, and
      // two keys that differ only in these characters become equal, so the second Insert then
      // conflicts.
      entity.RowKey = entity.RowKey.Replace(@"/", "");
      entity.RowKey = entity.RowKey.Replace(@"?", "");
      entity.RowKey = entity.RowKey.Replace(@"#", "");

      TableOperation add = TableOperation.Insert(entity);
      ExecuteWithRetry(add, Data.TableProcessType.Add);
    }

    /// <summary>
    /// パーティションキーとロウキーで取得する。
    /// </summary>
    /// <param name="pKey">パーティションキー</param>
    /// <param name="rKey">ロウキー</param>
    /// <returns>DroDustBox情報エンティティのリスト</returns>
    public List<MDustBoxEntity> Search(string pKey, string rKey) {
      // Both keys are fixed, so the result has zero or one row.
      TableQuery<MDustBoxEntity> query = new TableQuery<MDustBoxEntity>().Where(
        TableQuery.CombineFilters(
          TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, pKey),
          TableOperators.And,
          TableQuery.GenerateFilterCondition("RowKey", QueryComparisons.Equal, rKey)));
      return this.ExecuteQueryWithRetry(query);
    }

    /// <summary>
    /// DroDustBox情報を検索する。
    /// </summary>
    /// <param name="companyCode">会社コード</param>
    /// <param name="cabinetCode">キャビネットコード</param>
    /// <param name="drawerCode">ドロワーコード</param>
    /// <param name="subDrawerCode">サブドロワーコード</param>
    /// <returns>DroDustBox情報エンティティのリスト</returns>
    public List<MDustBoxEntity> Search(string companyCode, string cabinetCode, string drawerCode, string subDrawerCode) {
      // Here the company code leads the partition key, for example "C01_K02_D03" with "_" as
      // delimiter; a null sub-drawer code is omitted, and an empty one adds a trailing delimiter.
      StringBuilder pKey = new StringBuilder();
      pKey.Append(companyCode);
      pKey.Append(CFSConst.DELIMITER_UNDER_SCORE).Append(cabinetCode);
      pKey.Append(CFSConst.DELIMITER_UNDER_SCORE).Append(drawerCode);
      if (subDrawerCode != null) pKey.Append(CFSConst.DELIMITER_UNDER_SCORE).Append(subDrawerCode);

      TableQuery<MDustBoxEntity> query = new TableQuery<MDustBoxEntity>().Where(
        TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, pKey.ToString()));
      return this.ExecuteQueryWithRetry(query);
    }

    /// <summary>
    /// DroDustBox情報を削除する。
    /// </summary>
    /// <param name="entity">削除エンティティ</param>
    public void Delete(MDustBoxEntity entity) {
      // Fetching again by the caller's keys provides the stored row and its ETag for the delete; a
      // missing row is skipped.
      MDustBoxEntity targetEntity = Search(entity.PartitionKey, entity.RowKey).FirstOrDefault();
      if (targetEntity != null) {
        TableOperation delete = TableOperation.Delete(targetEntity);
        ExecuteWithRetry(delete, Data.TableProcessType.Delete);
      }
    }

    /// <summary>
    /// DroDustBox情報を削除する。
    /// </summary>
    /// <param name="companyCode">会社コード</param>
    /// <param name="cabinetCode">キャビネットコード</param>
    /// <param name="drawerCode">ドロワーコード</param>
    /// <param name="subDrawerCode">サブドロワーコード</param>
    public void Delete(string companyCode, string cabinetCode, string drawerCode, string subDrawerCode) {
      // Deletes every row of that partition, one call at a time; rows returned by the query
      // already carry ETags.
      List<MDustBoxEntity> entities = this.Search(companyCode, cabinetCode, drawerCode, subDrawerCode);

      foreach (MDustBoxEntity entity in entities) {
        TableOperation delete = TableOperation.Delete(entity);
        ExecuteWithRetry(delete, Data.TableProcessType.Delete);
      }
    }

    /// <summary>
    /// DroDustBox情報を検索する。
    /// </summary>
    /// <param name="containerName">コンテナ名</param>
    /// <param name="directoryName">ディレクトリ名</param>
    /// <param name="deleteTime">削除日</param>
    /// <returns>DroDustBox情報エンティティのリスト</returns>
    public List<MDustBoxEntity> Search(string containerName, string directoryName, System.DateTime deleteTime) {
      // There is no key filter, so every partition is scanned. DeleteTime must equal the given
      // DateTime exactly, so a value that differs by a fraction of a second does not match.
      TableQuery<MDustBoxEntity> query = new TableQuery<MDustBoxEntity>().Where(
        TableQuery.CombineFilters(
          TableQuery.GenerateFilterCondition("ContainerName", QueryComparisons.Equal, containerName),
          TableOperators.And,
          TableQuery.CombineFilters(
            TableQuery.GenerateFilterCondition("DirectoryName", QueryComparisons.Equal, directoryName),
            TableOperators.And,
            TableQuery.GenerateFilterConditionForDate("DeleteTime", QueryComparisons.Equal, deleteTime))));
      return this.ExecuteQueryWithRetry(query);
    }
  }
}
