/*
 * Stores and reads directory rows in the "mDirectory" table through the inherited ExecuteWithRetry
 * and ExecuteQueryWithRetry. Each row has a partition key built from the company, cabinet, drawer
 * and optional sub-drawer codes, and a RowKey holding the container name; the parent container
 * name and folder name are plain properties. Lookups either filter on that rebuilt partition key,
 * which keeps a query in one partition, or filter only on ParentContainerName or RowKey, which
 * spans all partitions. Update and both Delete overloads first fetch the stored row and then write
 * that fetched entity back, so a missing row is skipped without an error.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CloudFileServer.Data;
using CloudFileServer.Common;
using CfsUserEntity;
using Microsoft.WindowsAzure.Storage.Table;

namespace CloudFileServer.AzureStorage.TableStorage {
  /// <summary>
  /// ディレクトリ情報テーブルクラス。
  /// </summary>
  internal class MDirectoryTable : Table {

    /// <summary>
    /// テーブル名を取得する。
    /// </summary>
    public override string TableName {
      get {
        return "mDirectory";
      }
    }

    /// <summary>
    /// ルート親コンテナ名定数
    /// </summary>
    public const string ROOT_PARENT_CONTAINER = "$root";

    /// <summary>
    /// コンストラクタ。
    /// </summary>
    /// <param name="backupStorageAccountName">コピー先ストレージアカウント名</param>
    public MDirectoryTable(string backupStorageAccountName)
      : base(backupStorageAccountName) {
    }

    /// <summary>
    /// レコードを追加する。
    /// </summary>
    /// <param name="entity">ディレクトリエンティティ</param>
    public void Add(MDirectoryEntity entity) {
      // Insert fails if a row with the same PartitionKey and RowKey already exists; it never
      // overwrites. The operation is handed to ExecuteWithRetry tagged with the Add process type.
      TableOperation add = TableOperation.Insert(entity);
      ExecuteWithRetry(add, Data.TableProcessType.Add);
    }

    /// <summary>
    /// 親コンテナ名とフォルダ名で検索する。
    /// </summary>
    /// <param name="parentContainerName">親コンテナ名</param>
    /// <param name="folderName">フォルダ名</param>
    /// <returns>ディレクトリエンティティ</returns>
    public List<MDirectoryEntity> Search(string parentContainerName, string folderName) {
      // Only ParentContainerName is sent to the service, so this reads every row with that parent
      // across all partitions; the folder match is applied afterwards in memory.
      TableQuery<MDirectoryEntity> query = new TableQuery<MDirectoryEntity>().Where(
        TableQuery.GenerateFilterCondition("ParentContainerName", QueryComparisons.Equal, parentContainerName));
      // String.Compare with ignoreCase true makes the folder match case-insensitive under the
      // current culture, so "Docs" matches a stored "DOCS", which a service-side equality filter
      // would not. More than one row can match when the same parent appears in several partitions.
      return this.ExecuteQueryWithRetry(query)
        .Where(e => string.Compare(e.FolderName, folderName, true) == 0)
        .ToList();
    }

    /// <summary>
    /// コード情報、親コンテナ名、フォルダ名で検索する。
    /// </summary>
    /// <param name="companyCode">会社コード</param>
    /// <param name="cabinetCode">キャビネットコード</param>
    /// <param name="drawerCode">ドロワーコード</param>
    /// <param name="subDrawerCode">サブドロワーコード</param>
    /// <param name="parentContainerName">親コンテナ名</param>
    /// <param name="folderName">フォルダ名</param>
    /// <returns>ディレクトリエンティティ</returns>
    public List<MDirectoryEntity> SearchByPartitionKeyAndParentContainerNameAndFolderName(
      string companyCode, string cabinetCode, string drawerCode, string subDrawerCode, string parentContainerName, string folderName) {

      // Joins the company, cabinet and drawer codes with DELIMITER_UNDER_SCORE; with "_" as that
      // delimiter, C01, K02 and D03 give "C01_K02_D03". A null sub-drawer code adds nothing, but
      // an empty one still appends the delimiter, giving "C01_K02_D03_", so callers pass null when
      // there is no sub-drawer.
      StringBuilder pKey = new StringBuilder();
      pKey.Append(companyCode).Append(CFSConst.DELIMITER_UNDER_SCORE);
      pKey.Append(cabinetCode).Append(CFSConst.DELIMITER_UNDER_SCORE);
      pKey.Append(drawerCode);
      if (subDrawerCode != null) pKey.Append(CFSConst.DELIMITER_UNDER_SCORE).Append(subDrawerCode);

      // The exact PartitionKey keeps the query in one partition, and ParentContainerName narrows
      // it within that partition.
      TableQuery<MDirectoryEntity> query = new TableQuery<MDirectoryEntity>().Where(
          TableQuery.CombineFilters(
            TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, pKey.ToString()),
            TableOperators.And,
            TableQuery.GenerateFilterCondition("ParentContainerName", QueryComparisons.Equal, parentContainerName)));
      // The folder name is matched case-insensitively in memory, as in the two-argument Search.
      return this.ExecuteQueryWithRetry(query)
        .Where(e => string.Compare(e.FolderName, folderName, true) == 0)
        .ToList();
    }

    /// <summary>
    /// 親コンテナ名で検索する。
    /// </summary>
    /// <param name="parentContainerName">親コンテナ名</param>
    /// <returns>ディレクトリエンティティ</returns>
    public List<MDirectoryEntity> Search(string parentContainerName) {
      // There is no key filter, so every partition is scanned for rows whose ParentContainerName
      // equals the argument, and all matches are returned without further filtering.
      TableQuery<MDirectoryEntity> query = new TableQuery<MDirectoryEntity>().Where(
        TableQuery.GenerateFilterCondition("ParentContainerName", QueryComparisons.Equal, parentContainerName));
      return this.ExecuteQueryWithRetry(query);
    }

    /// <summary>
    /// コード情報、親コンテナ名で検索する。
    /// </summary>
    /// <param name="companyCode">会社コード</param>
    /// <param name="cabinetCode">キャビネットコード</param>
    /// <param name="drawerCode">ドロワーコード</param>
    /// <param name="subDrawerCode">サブドロワーコード</param>
    /// <param name="parentContainerName">親コンテナ名</param>
    /// <returns>ディレクトリエンティティ</returns>
    public List<MDirectoryEntity> SearchByPartitionKeyAndParentContainerName(
      string companyCode, string cabinetCode, string drawerCode, string subDrawerCode, string parentContainerName) {

      // The same key rule as the other code-based searches applies: a null sub-drawer code is
      // omitted, and an empty one leaves a trailing delimiter.
      StringBuilder pKey = new StringBuilder();
      pKey.Append(companyCode).Append(CFSConst.DELIMITER_UNDER_SCORE);
      pKey.Append(cabinetCode).Append(CFSConst.DELIMITER_UNDER_SCORE);
      pKey.Append(drawerCode);
      if (subDrawerCode != null) pKey.Append(CFSConst.DELIMITER_UNDER_SCORE).Append(subDrawerCode);

      TableQuery<MDirectoryEntity> query = new TableQuery<MDirectoryEntity>().Where(
          TableQuery.CombineFilters(
            TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, pKey.ToString()),
            TableOperators.And,
            TableQuery.GenerateFilterCondition("ParentContainerName", QueryComparisons.Equal, parentContainerName)));
      return this.ExecuteQueryWithRetry(query);
    }

    /// <summary>
    /// コンテナ名で検索する。
    /// </summary>
    /// <param name="containerName">コンテナ名</param>
    /// <returns>ディレクトリエンティティ</returns>
    public List<MDirectoryEntity> SearchByContainerName(string containerName) {
      // Only RowKey is filtered, so rows in different partitions that share this container name
      // are all returned.
      TableQuery<MDirectoryEntity> query = new TableQuery<MDirectoryEntity>().Where(
        TableQuery.GenerateFilterCondition("RowKey", QueryComparisons.Equal, containerName));

      return this.ExecuteQueryWithRetry(query);
    }

    /// <summary>
    /// コード情報、コンテナ名で検索する。
    /// </summary>
    /// <param name="companyCode">会社コード</param>
    /// <param name="cabinetCode">キャビネットコード</param>
    /// <param name="drawerCode">ドロワーコード</param>
    /// <param name="subDrawerCode">サブドロワーコード</param>
    /// <param name="containerName">コンテナ名</param>
    /// <returns>ディレクトリエンティティ</returns>
    public List<MDirectoryEntity> SearchByPartitionKeyAndContainerName(
      string companyCode, string cabinetCode, string drawerCode, string subDrawerCode, string containerName) {

      // Builds the key the same way as above; for example, sub-drawer S1 turns "C01_K02_D03" into
      // "C01_K02_D03_S1".
      StringBuilder pKey = new StringBuilder();
      pKey.Append(companyCode).Append(CFSConst.DELIMITER_UNDER_SCORE);
      pKey.Append(cabinetCode).Append(CFSConst.DELIMITER_UNDER_SCORE);
      pKey.Append(drawerCode);
      if (subDrawerCode != null) pKey.Append(CFSConst.DELIMITER_UNDER_SCORE).Append(subDrawerCode);

      TableQuery<MDirectoryEntity> query = new TableQuery<MDirectoryEntity>().Where(
          TableQuery.CombineFilters(
            TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, pKey.ToString()),
            TableOperators.And,
            TableQuery.GenerateFilterCondition("RowKey", QueryComparisons.Equal, containerName)));
      // PartitionKey plus RowKey identify at most one row, so the list has zero or one entry.
      return this.ExecuteQueryWithRetry(query);
    }

    /// <summary>
    /// コンテナ名で検索する。
    /// </summary>
    /// <param name="containerName">コンテナ名</param>
    /// <returns>ディレクトリエンティティ</returns>
    public List<MDirectoryEntity> SearchContainerNameAndParentContainerNameByContainerName(string containerName) {
      // Only these two columns are requested. The service still returns PartitionKey, RowKey and
      // Timestamp, and the other properties of the returned entities stay at their defaults.
      IList<string> selectColumn = new List<string>();
      selectColumn.Add("ContainerName");
      selectColumn.Add("ParentContainerName");

      // The filter uses RowKey alone, so matches can come from several partitions.
      TableQuery<MDirectoryEntity> query = new TableQuery<MDirectoryEntity>()
        .Where(TableQuery.GenerateFilterCondition("RowKey", QueryComparisons.Equal, containerName))
        .Select(selectColumn);

      return this.ExecuteQueryWithRetry(query);
    }

    /// <summary>
    /// パーティションキーとコンテナ名で検索する。
    /// </summary>
    /// <param name="companyCode">会社コード</param>
    /// <param name="cabinetCode">キャビネットコード</param>
    /// <param name="drawerCode">ドロワーコード</param>
    /// <param name="subDrawerCode">サブドロワーコード</param>
    /// <param name="containerName">コンテナ名</param>
    /// <returns>ディレクトリエンティティ</returns>
    public List<MDirectoryEntity> SearchContainerNameAndParentContainerNameByContainerName_pkey(
      string companyCode, string cabinetCode, string drawerCode, string subDrawerCode, string containerName) {

      // Uses the same partition key rule, where a null sub-drawer code is omitted and an empty one
      // leaves a trailing delimiter.
      StringBuilder pKey = new StringBuilder();
      pKey.Append(companyCode).Append(CFSConst.DELIMITER_UNDER_SCORE);
      pKey.Append(cabinetCode).Append(CFSConst.DELIMITER_UNDER_SCORE);
      pKey.Append(drawerCode);
      if (subDrawerCode != null) pKey.Append(CFSConst.DELIMITER_UNDER_SCORE).Append(subDrawerCode);

      TableQuery<MDirectoryEntity> query = new TableQuery<MDirectoryEntity>().Where(
          TableQuery.CombineFilters(
            TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, pKey.ToString()),
            TableOperators.And,
            TableQuery.GenerateFilterCondition("RowKey", QueryComparisons.Equal, containerName)));
      // Full rows are fetched and then copied into new entities that hold only ContainerName,
      // ParentContainerName and FolderName. Nothing else from the fetched row, such as its keys or
      // ETag, is carried over.
      return this.ExecuteQueryWithRetry(query).
        Select(entity => new MDirectoryEntity() { ContainerName = entity.ContainerName, ParentContainerName = entity.ParentContainerName, FolderName = entity.FolderName }).ToList();
    }

    /// <summary>
    /// レコードを更新する。
    /// </summary>
    /// <param name="newEntity">ディレクトリエンティティ(更新後の情報を保持)</param>
    public void Update(MDirectoryEntity newEntity) {
      // The stored row is read first, so the merge below is built from it, with its ETag, rather
      // than from the caller's entity.
      TableQuery<MDirectoryEntity> query = new TableQuery<MDirectoryEntity>().Where(
        TableQuery.CombineFilters(
          TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, newEntity.PartitionKey),
          TableOperators.And,
          TableQuery.GenerateFilterCondition("RowKey", QueryComparisons.Equal, newEntity.RowKey)));

      // Keys are unique, so FirstOrDefault yields the single row or null; when it is null, nothing
      // is written and no error is raised.
      MDirectoryEntity entity = this.ExecuteQueryWithRetry(query).FirstOrDefault();
      if (entity != null) {
        // PartitionKey and RowKey are not copied. Changing the code or container values here
        // rewrites those properties but leaves the row under its old keys.
        entity.CompanyCode = newEntity.CompanyCode;
        entity.CabinetCode = newEntity.CabinetCode;
        entity.DrawerCode = newEntity.DrawerCode;
        entity.SubDrawerCode = newEntity.SubDrawerCode;
        entity.ContainerName = newEntity.ContainerName;
        entity.TopContainerName = newEntity.TopContainerName;
        entity.ParentContainerName = newEntity.ParentContainerName;
        entity.FolderName = newEntity.FolderName;
        entity.GarbageFlag = newEntity.GarbageFlag;

        // Merge carries the ETag from the read, which makes the write conditional; if the row
        // changed in between, the service rejects it with a precondition failure.
        TableOperation update = TableOperation.Merge(entity);
        ExecuteWithRetry(update, Data.TableProcessType.Update);
      }
    }

    /// <summary>
    /// ディレクトリ情報を検索する。
    /// </summary>
    /// <param name="companyCode">会社コード</param>
    /// <param name="cabinetCode">キャビネットコード</param>
    /// <param name="drawerCode">ドロワーコード</param>
    /// <param name="subDrawerCode">サブドロワーコード</param>
    /// <param name="containerName">コンテナ名</param>
    /// <returns>ディレクトリエンティティ</returns>
    public List<MDirectoryEntity> Search(
      string companyCode, string cabinetCode, string drawerCode, string subDrawerCode, string containerName) {

      // With "_" as delimiter, codes C01, K02, D03 and S1 give "C01_K02_D03_S1"; a null sub-drawer
      // code is omitted, while an empty one leaves a trailing delimiter.
      StringBuilder pKey = new StringBuilder();
      pKey.Append(companyCode).Append(CFSConst.DELIMITER_UNDER_SCORE);
      pKey.Append(cabinetCode).Append(CFSConst.DELIMITER_UNDER_SCORE);
      pKey.Append(drawerCode);
      if (subDrawerCode != null) pKey.Append(CFSConst.DELIMITER_UNDER_SCORE).Append(subDrawerCode);

      TableQuery<MDirectoryEntity> query = new TableQuery<MDirectoryEntity>().Where(
        TableQuery.CombineFilters(
          TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, pKey.ToString()),
          TableOperators.And,
          TableQuery.GenerateFilterCondition("RowKey", QueryComparisons.Equal, containerName)));

      // Both keys are fixed, so this returns zero or one row, which both Delete overloads rely on.
      return this.ExecuteQueryWithRetry(query);
    }

    /// <summary>
    /// ディレクトリ情報レコードを削除する。
    /// </summary>
    /// <param name="companyCode">会社コード</param>
    /// <param name="cabinetCode">キャビネットコード</param>
    /// <param name="drawerCode">ドロワーコード</param>
    /// <param name="subDrawerCode">サブドロワーコード</param>
    /// <param name="containerName">コンテナ名</param>
    public void Delete(string companyCode, string cabinetCode, string drawerCode, string subDrawerCode, string containerName) {
      // TableOperation.Delete needs an entity with a non-null ETag, so the stored row is fetched
      // first to supply one; when there is no match, nothing happens.
      MDirectoryEntity entity = this.Search(companyCode, cabinetCode, drawerCode, subDrawerCode, containerName).FirstOrDefault();

      if (entity != null) {
        TableOperation delete = TableOperation.Delete(entity);
        ExecuteWithRetry(delete, Data.TableProcessType.Delete);
      }
    }

    /// <summary>
    /// ディレクトリ情報を削除する。
    /// </summary>
    /// <param name="entities">ディレクトリ情報リスト</param>
    public void Delete(List<MDirectoryEntity> entities) {
      // Each item is looked up again from its code fields and ContainerName, not from its own
      // PartitionKey, RowKey or ETag. Items with no stored row are skipped, each delete is a
      // separate call rather than a batch, and a null list throws when enumerated.
      foreach (MDirectoryEntity arg in entities) {
        MDirectoryEntity entity = this.Search(arg.CompanyCode, arg.CabinetCode, arg.DrawerCode, arg.SubDrawerCode, arg.ContainerName).FirstOrDefault();

        if (entity != null) {
          TableOperation delete = TableOperation.Delete(entity);
          ExecuteWithRetry(delete, Data.TableProcessType.Delete);
        }
      }
    }

    /// <summary>
    /// パーティションキー情報で検索を行う。
    /// </summary>
    /// <param name="companyCode">会社コード</param>
    /// <param name="cabinetCode">キャビネットコード</param>
    /// <param name="drawerCode">ドロワーコード</param>
    /// <param name="subDrawerCode">サブドロワーコード</param>
    /// <returns>ディレクトリエンティティ</returns>
    public List<MDirectoryEntity> SearchByPartitionKey(
      string companyCode, string cabinetCode, string drawerCode, string subDrawerCode) {
      // Unlike the searches above, both null and empty sub-drawer codes are omitted, so "" and
      // null yield the same key.
      StringBuilder pKey = new StringBuilder();
      pKey.Append(companyCode).Append(CFSConst.DELIMITER_UNDER_SCORE);
      pKey.Append(cabinetCode).Append(CFSConst.DELIMITER_UNDER_SCORE);
      pKey.Append(drawerCode);
      if (!string.IsNullOrEmpty(subDrawerCode)) pKey.Append(CFSConst.DELIMITER_UNDER_SCORE).Append(subDrawerCode);

      // Returns every row in that partition, whatever its RowKey.
      TableQuery<MDirectoryEntity> query = new TableQuery<MDirectoryEntity>().Where(
          TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, pKey.ToString()));

      return this.ExecuteQueryWithRetry(query);
    }

    /// <summary>
    /// パーティションキー情報でContainerName、ParentContainerName情報で検索を行う。
    /// </summary>
    /// <param name="companyCode">会社コード</param>
    /// <param name="cabinetCode">キャビネットコード</param>
    /// <param name="drawerCode">ドロワーコード</param>
    /// <param name="subDrawerCode">サブドロワーコード</param>
    /// <returns>ディレクトリエンティティ</returns>
    public List<MDirectoryEntity> SearchContainerNameAndParentContainerNameByPartitionKey(
      string companyCode, string cabinetCode, string drawerCode, string subDrawerCode) {
      // Only ContainerName and ParentContainerName are requested; the system properties still come
      // back, and the other properties stay at their defaults.
      IList<string> selectColumn = new List<string>();
      selectColumn.Add("ContainerName");
      selectColumn.Add("ParentContainerName");

      StringBuilder pKey = new StringBuilder();
      pKey.Append(companyCode).Append(CFSConst.DELIMITER_UNDER_SCORE);
      pKey.Append(cabinetCode).Append(CFSConst.DELIMITER_UNDER_SCORE);
      pKey.Append(drawerCode);
      // Null and empty sub-drawer codes are both omitted, as in SearchByPartitionKey.
      if (!string.IsNullOrEmpty(subDrawerCode)) pKey.Append(CFSConst.DELIMITER_UNDER_SCORE).Append(subDrawerCode);

      TableQuery<MDirectoryEntity> query = new TableQuery<MDirectoryEntity>()
        .Where(TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, pKey.ToString()))
        .Select(selectColumn);

      return this.ExecuteQueryWithRetry(query);
    }

    /// <summary>
    /// パーティションキー情報で FolderName、ContainerName、ParentContainerName情報で検索を行う。
    /// </summary>
    /// <param name="companyCode">会社コード</param>
    /// <param name="cabinetCode">キャビネットコード</param>
    /// <param name="drawerCode">ドロワーコード</param>
    /// <param name="subDrawerCode">サブドロワーコード</param>
    /// <returns>ディレクトリエンティティ</returns>
    public List<MDirectoryEntity> SearchFolderNameAndContainerNameAndParentContainerNameByPartitionKey(
      string companyCode, string cabinetCode, string drawerCode, string subDrawerCode) {
      // Works the same as the previous method, with FolderName added to the projection.
      IList<string> selectColumn = new List<string>();
      selectColumn.Add("FolderName");
      selectColumn.Add("ContainerName");
      selectColumn.Add("ParentContainerName");

      StringBuilder pKey = new StringBuilder();
      pKey.Append(companyCode).Append(CFSConst.DELIMITER_UNDER_SCORE);
      pKey.Append(cabinetCode).Append(CFSConst.DELIMITER_UNDER_SCORE);
      pKey.Append(drawerCode);
      if (!string.IsNullOrEmpty(subDrawerCode)) pKey.Append(CFSConst.DELIMITER_UNDER_SCORE).Append(subDrawerCode);

      TableQuery<MDirectoryEntity> query = new TableQuery<MDirectoryEntity>()
        .Where(TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, pKey.ToString()))
        .Select(selectColumn);

      return this.ExecuteQueryWithRetry(query);
    }
  }
}
