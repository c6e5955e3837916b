/*
 * Reads and writes drawer rows in the "mDrawer" table through the inherited ExecuteWithRetry and
 * ExecuteQueryWithRetry. A row's PartitionKey is the company code, and its RowKey joins the
 * cabinet, drawer and optional sub-drawer codes, so one company's drawers share a partition.
 * Code-based lookups either rebuild that RowKey and call SearchByUniqueKey, or select a drawer
 * together with its sub-drawers by a RowKey range. Update and Delete fetch the stored row before
 * writing it back and skip without an error when it is missing.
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
  /// Drawer情報取得テーブルクラス。
  /// </summary>
  internal class MDrawerTable : Table {

    /// <summary>
    /// テーブル名
    /// </summary>
    public override string TableName {
      get {
        return "mDrawer";
      }
    }

    /// <summary>
    /// コンストラクタ。
    /// </summary>
    /// <param name="backupStorageAccountName">コピー先ストレージアカウント名</param>
    public MDrawerTable(string backupStorageAccountName)
      : base(backupStorageAccountName) {
    }

    /// <summary>
    /// レコードを追加する。
    /// </summary>
    /// <param name="entity">Drawer情報エンティティ</param>
    public void Add(MDrawerEntity entity) {
      // Insert fails when a row with the same PartitionKey and RowKey already exists; it does not
      // overwrite.
      TableOperation add = TableOperation.Insert(entity);
      ExecuteWithRetry(add, Data.TableProcessType.Add);
    }

    /// <summary>
    /// UNIQUEキー項目で検索する。
    /// </summary>
    /// <param name="pKey">パーティションキー</param>
    /// <param name="rKey">ロウキー</param>
    /// <returns>Drawer情報エンティティMDrawerEntityのリスト</returns>
    public List<MDrawerEntity> SearchByUniqueKey(string pKey, string rKey) {
      // Both keys are fixed, so the result has zero or one row.
      TableQuery<MDrawerEntity> query = new TableQuery<MDrawerEntity>().Where(
           TableQuery.CombineFilters(
          TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, pKey),
          TableOperators.And,
          TableQuery.GenerateFilterCondition("RowKey", QueryComparisons.Equal, rKey)));
      return this.ExecuteQueryWithRetry(query);
    }

    /// <summary>
    /// Drawer情報取得を検索する。
    /// </summary>
    /// <param name="companyCode">会社コード</param>
    /// <param name="cabinetCode">キャビネットコード</param>
    /// <param name="drawerCode">ドロワーコード</param>
    /// <param name="subDrawerCode">サブドロワーコード</param>
    /// <returns>Drawer情報エンティティMDrawerEntityのリスト</returns>
    public List<MDrawerEntity> Search(string companyCode, string cabinetCode, string drawerCode, string subDrawerCode) {
      // The RowKey holds only the cabinet, drawer and optional sub-drawer codes, while the company
      // code becomes the PartitionKey; with "_" as delimiter, K02, D03 and S1 give "K02_D03_S1".
      // An empty sub-drawer code still appends a trailing delimiter.
      StringBuilder pKey = new StringBuilder(cabinetCode);
      pKey.Append(CFSConst.DELIMITER_UNDER_SCORE).Append(drawerCode);
      if (subDrawerCode != null) pKey.Append(CFSConst.DELIMITER_UNDER_SCORE).Append(subDrawerCode);

      return SearchByUniqueKey(companyCode, pKey.ToString());
    }

    /// <summary>
    /// Drawer情報取得を検索する(ドロワーコード単位で指定)。
    /// </summary>
    /// <param name="companyCode">会社コード</param>
    /// <param name="cabinetCode">キャビネットコード</param>
    /// <param name="drawerCode">ドロワーコード</param>
    /// <returns>Drawer情報エンティティMDrawerEntityのリスト</returns>
    public List<MDrawerEntity> Search(string companyCode, string cabinetCode, string drawerCode) {
      // Prefix shared by the drawer row and its sub-drawer rows, for example "K02_D03".
      StringBuilder rKeyBuilder = new StringBuilder(cabinetCode);
      rKeyBuilder.Append(CFSConst.DELIMITER_UNDER_SCORE).Append(drawerCode);

      // The range from the prefix up to prefix plus U+FFFF selects every RowKey starting with it.
      // Of those, only the drawer row and its sub-drawers are kept, not drawer codes that merely
      // start with this one, such as "K02_D030".
      TableQuery<MDrawerEntity> query = new TableQuery<MDrawerEntity>().Where(
        TableQuery.CombineFilters(
          TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, companyCode),
          TableOperators.And,
          TableQuery.CombineFilters(
            TableQuery.GenerateFilterCondition(
            "RowKey",
            QueryComparisons.GreaterThanOrEqual,
            rKeyBuilder.ToString()),
          TableOperators.And,
          TableQuery.GenerateFilterCondition(
            "RowKey",
            QueryComparisons.LessThan,
            rKeyBuilder.ToString() + "\uffff"))));


      // Adding the delimiter to rKeyBuilder calls its ToString, which gives "K02_D03_", so
      // "K02_D03" and "K02_D03_S1" are kept.
      return this.ExecuteQueryWithRetry(query)
        .Where(e => e.RowKey == rKeyBuilder.ToString() || e.RowKey.StartsWith(rKeyBuilder + CFSConst.DELIMITER_UNDER_SCORE)).ToList();
    }

    /// <summary>
    /// Drawer情報取得を検索する(キャビネットコードのみ指定)
    /// </summary>
    /// <param name="companyCode">会社コード</param>
    /// <param name="cabinetCode">キャビネットコード</param>
    /// <returns>Drawer情報エンティティMDrawerEntityのリスト</returns>
    public List<MDrawerEntity> Search(string companyCode, string cabinetCode) {
      // CabinetCode is a property, not a key, so the service reads the whole company partition and
      // keeps the rows whose property matches.
      TableQuery<MDrawerEntity> query = new TableQuery<MDrawerEntity>().Where(
        TableQuery.CombineFilters(
          TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, companyCode),
          TableOperators.And,
          TableQuery.GenerateFilterCondition("CabinetCode", QueryComparisons.Equal, cabinetCode)));

      return this.ExecuteQueryWithRetry(query);
    }

    /// <summary>
    /// Drawer情報取得を削除する。
    /// </summary>
    /// <param name="companyCode">会社コード</param>
    /// <param name="cabinetCode">キャビネットコード</param>
    /// <param name="drawerCode">ドロワーコード</param>
    /// <param name="subDrawerCode">サブドロワーコード</param>
    public void Delete(string companyCode, string cabinetCode, string drawerCode, string subDrawerCode) {
      // Fetching supplies the ETag that TableOperation.Delete needs; only the first match is
      // deleted, and nothing is deleted when there is no match.
      MDrawerEntity entitiy = this.Search(companyCode, cabinetCode, drawerCode, subDrawerCode).FirstOrDefault();

      if (entitiy != null) {
        TableOperation delete = TableOperation.Delete(entitiy);
        ExecuteWithRetry(delete, Data.TableProcessType.Delete);
      }
    }

    /// <summary>
    /// レコードを更新する。
    /// </summary>
    /// <param name="newEntity">Drawer情報エンティティ</param>
    public void Update(MDrawerEntity newEntity) {
      // The lookup uses the caller's own keys, and those keys are never changed, so new code
      // values only rewrite properties on the same row.
      MDrawerEntity entity = this.SearchByUniqueKey(newEntity.PartitionKey, newEntity.RowKey).FirstOrDefault();
      if (entity != null) {
        entity.CompanyCode = newEntity.CompanyCode;
        entity.CabinetCode = newEntity.CabinetCode;
        entity.DrawerCode = newEntity.DrawerCode;
        entity.SubDrawerCode = newEntity.SubDrawerCode;
        entity.DrawerName = newEntity.DrawerName;
        entity.SubDrawerName = newEntity.SubDrawerName;
        entity.ContainerName = newEntity.ContainerName;

        // The ETag from the fetch makes this merge fail if the row was changed after it was read.
        TableOperation update = TableOperation.Merge(entity);
        ExecuteWithRetry(update, Data.TableProcessType.Update);
      }
    }

    /// <summary>
    /// Drawer名を更新する
    /// </summary>
    /// <param name="companyCode">会社コード</param>
    /// <param name="cabinetCode">キャビネットコード</param>
    /// <param name="drawerCode">ドロワーコード</param>
    /// <param name="newDrawerName">更新Drawer名</param>
    public void Update(string companyCode, string cabinetCode, string drawerCode, string newDrawerName) {
      // Renames the drawer row and every sub-drawer row under it. Each row gets its own Merge call
      // rather than a batch, and an empty result writes nothing.
      List<MDrawerEntity> entities = this.Search(companyCode, cabinetCode, drawerCode);

      foreach (MDrawerEntity entity in entities) {
        entity.DrawerName = newDrawerName;
        TableOperation update = TableOperation.Merge(entity);
        ExecuteWithRetry(update, Data.TableProcessType.Update);
      }
    }
  }
}
