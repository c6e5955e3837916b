using System;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Table;
using Microsoft.WindowsAzure.Storage.Auth;

namespace CfsUserEntity
{
    /// <summary>
    /// Recycle-bin row. It keeps the original path and container so the item can be restored.
    /// FileNameInDustBox can differ from FileName.
    /// </summary>
    public class MDustBoxEntity : TableEntity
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
        /// コンテナ名を取得または設定します。
        /// </summary>
        /// <value>コンテナ名。</value>
        public string ContainerName { get; set; }

        /// <summary>
        /// 元親ディレクトリパスを取得または設定します。
        /// </summary>
        /// <value>元親ディレクトリパス</value>
        public string OriginalParentDirectoryPath { get; set; }
        /// <summary>
        /// 元々格納されていたコンテナのパスを取得または設定します。
        /// </summary>
        /// <value>元々格納されていたコンテナのパス。</value>
        public string OriginalContainerPath { get; set; }

        /// <summary>
        /// フォルダ名を取得または設定します。
        /// </summary>
        /// <value>フォルダ名。</value>
        public string DirectoryName { get; set; }

        /// <summary>
        /// ファイル名を取得または設定します。
        /// </summary>
        /// <value>ファイル名。</value>
        public string FileName { get; set; }

        /// <summary>
        /// ゴミ箱内のファイル名を取得または設定します。
        /// </summary>
        /// <value>ゴミ箱内のファイル名。</value>
        public string FileNameInDustBox { get; set; }

        /// <summary>
        /// ユーザーＩＤを取得または設定します。
        /// </summary>
        /// <value>ユーザーＩＤ。</value>
        public string UserId { get; set; }

        /// <summary>
        /// ゴミ箱保存期限を取得または設定します。
        /// </summary>
        /// <value>ゴミ箱保存期限。</value>
        public DateTime DeleteTime { get; set; }
        /// <summary>
        /// 移動したディレクトリ本体が格納されているコンテナ名を取得または設定します。
        /// </summary>
        /// <value>移動したディレクトリ本体が格納されているコンテナ名</value>
        public string DirectoryContainerName { get; set; }

        /// <summary>
        /// スナップショットが取られているかどうかを取得または設定します。
        /// </summary>
        /// <value>スナップショットの有無。</value>
        public bool HasSnapshot { get; set; }

    }
}
