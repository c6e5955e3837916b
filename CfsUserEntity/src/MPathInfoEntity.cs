/*
 * Maps a table key pair to a container name. A copy constructor clones the keys and the container
 * name from another instance.
 */
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Table;
using Microsoft.WindowsAzure.Storage.Auth;
namespace CfsUserEntity
{
    public class MPathInfoEntity : TableEntity
    {
        /// <summary>
        /// コンテナ名を取得または設定します。
        /// </summary>
        /// <value>コンテナ名。</value>
        public string ContainerName { get; set; }
        /// <summary>
        /// The storage library needs this parameterless constructor to create instances when it
        /// reads rows.
        /// </summary>
        public MPathInfoEntity() { }

        /// <summary>
        /// ディレクトリ移動用エンティティ
        /// </summary>
        /// <param name="entity">移動するディレクトリのエンティティ</param>
        public MPathInfoEntity(MPathInfoEntity entity) {
            // データの上書き
            this.PartitionKey = entity.PartitionKey;
            this.RowKey = entity.RowKey;
            this.ContainerName = entity.ContainerName;
        }
    }

}
