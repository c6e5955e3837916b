using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Table;
using Microsoft.WindowsAzure.Storage.Auth;

namespace CfsUserEntity
{
    /// <summary>
    /// ディレクトリ情報エンティティ
    /// </summary>
    public class MDirectoryEntity : TableEntity
    {
        /// <summary>
        /// 企業IDを取得または設定します。
        /// </summary>
        /// <value>企業ID。</value>
        public string CompanyCode { get; set; }

        /// <summary>
        /// キャビネットコードを取得または設定します。
        /// </summary>
        /// <value>キャビネットコード。</value>
        public string CabinetCode { get; set; }

        /// <summary>
        /// ドロワーコードを取得または設定します。
        /// </summary>
        /// <value>ドロワーコード。</value>
        public string DrawerCode { get; set; }

        /// <summary>
        /// サブドロワーコードを取得または設定します。
        /// </summary>
        /// <value>サブドロワーコード。</value>
        public string SubDrawerCode { get; set; }

        /// <summary>
        /// ドロワー本体が格納されているコンテナ名を取得または設定します。
        /// </summary>
        /// <value>ドロワー本体が格納されているコンテナ名。</value>
        public string ContainerName { get; set; }

        /// <summary>
        /// 最上位コンテナ名を取得または設定します。
        /// </summary>
        /// <value>最上位コンテナ名。</value>
        public string TopContainerName { get; set; }

        /// <summary>
        /// 上位コンテナ名を取得または設定します。
        /// </summary>
        /// <value>上位コンテナ名。</value>
        public string ParentContainerName { get; set; }

        /// <summary>
        /// フォルダ名を取得または設定します。
        /// </summary>
        /// <value>フォルダ名。</value>
        public string FolderName { get; set; }

        /// <summary>
        /// ゴミフラグを取得または設定します。
        /// </summary>
        /// <value>ゴミフラグ。</value>
        public bool GarbageFlag { get; set; }

        /// <summary>
        /// MDirectoryEntity 新しいインスタンスの初期化を行います。
        /// </summary>
        public MDirectoryEntity() { }

        /// <summary>
        /// MDirectoryEntity 新しいインスタンスの初期化を行います。
        /// </summary>
        /// <param name="entity">ディレクトリ情報</param>
        public MDirectoryEntity(MDirectoryEntity entity)
        {
            // データの上書き
            this.PartitionKey = entity.PartitionKey;
            // The copy keeps the same keys, so it addresses the same table row as the source. ETag
            // and Timestamp are not copied, so the copy carries no concurrency tag from the
            // source.
            this.RowKey = entity.RowKey;
            this.CompanyCode = entity.CompanyCode;
            this.CabinetCode = entity.CabinetCode;
            this.DrawerCode = entity.DrawerCode;
            this.SubDrawerCode = entity.SubDrawerCode;
            this.ContainerName = entity.ContainerName;
            this.TopContainerName = entity.TopContainerName;
            this.ParentContainerName = entity.ParentContainerName;
            this.FolderName = entity.FolderName;
            this.GarbageFlag = entity.GarbageFlag;
        }
    }

}
