/*
 * Reads rows from the "mIpAddress" table through the inherited ExecuteQueryWithRetry, selecting
 * rows by partition key alone.
 */
using System.Collections.Generic;
using System.Linq;
using CloudFileServer.Common;
using CfsUserEntity;
using Microsoft.WindowsAzure.Storage.Table;

namespace CloudFileServer.AzureStorage.TableStorage {
  /// <summary>
  /// IpAddress情報取得テーブルクラス。
  /// </summary>
  internal class MIpAddressTable : Table {

    /// <summary>
    /// テーブル名
    /// </summary>
    public override string TableName {
      get {
        return "mIpAddress";
      }
    }

    /// <summary>
    /// コンストラクタ。
    /// </summary>
    /// <param name="backupStorageAccountName">コピー先ストレージアカウント名</param>
    public MIpAddressTable(string backupStorageAccountName) : base(backupStorageAccountName) {
    }

    /// <summary>
    /// IpAddress情報取得を検索する。
    /// </summary>
    /// <param name="partitionKey">パーティションキー</param>
    /// <returns>IpAddress情報エンティティMIpAddressEntityのリスト</returns>
    public List<MIpAddressEntity> Search(string partitionKey) {
      // Only PartitionKey is filtered, so every row in that partition is returned, whatever its
      // RowKey.
      TableQuery<MIpAddressEntity> query = new TableQuery<MIpAddressEntity>().Where(
          TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, partitionKey));

      return this.ExecuteQueryWithRetry(query);
    }
  }
}
