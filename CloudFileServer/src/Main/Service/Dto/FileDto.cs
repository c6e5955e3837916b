using System;
using System.Collections.Generic;
using CloudFileServer.Data;

namespace CloudFileServer.Main.Service.Dto
{
    /// <summary>
    /// ファイル情報のデータ転送用オブジェクト
    /// </summary>
    [Serializable]
    public class FileDto
    {
        /// <summary>
        /// 会社コード
        /// </summary>
        public string CompanyCode { get; set; }

        /// <summary>
        /// キャビネットコード
        /// </summary>
        public string CabinetCode { get; set; }

        /// <summary>
        /// ドロワーコード
        /// </summary>
        public string DrawerCode { get; set; }

        /// <summary>
        /// サブドロワーコード
        /// </summary>
        public string SubDrawerCode { get; set; }

        /// <summary>
        /// コンテナ名
        /// </summary>
        public string ContainerName { get; set; }

        /// <summary>
        /// 親コンテナ名
        /// </summary>
        public string ParentContainerName { get; set; }

        /// <summary>
        /// ファイル名（コンテナ名ではなく「ファイル名.txt」といった表示用の名前のこと）
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 最終更新者
        /// </summary>
        public string UpdateUser { get; set; }

        /// <summary>
        /// 更新日
        /// </summary>
        public DateTime UpdateDate { get; set; }

        /// <summary>
        /// サイズ（バイト）
        /// </summary>
        public long Size { get; set; }

        /// <summary>
        /// ロック中であるか？
        /// </summary>
        public bool IsLocked { get; set; }

        /// <summary>
        /// ファイルであるかディレクトリであるか
        /// </summary>
        public bool IsFile { get; set; }

        /// <summary>
        /// 親ディレクトリであるか？
        /// </summary>
        public bool IsParentDir { get; set; }

        /// <summary>
        /// バックアップ日
        /// </summary>
        public DateTime? BackupDate { get; set; }

        /// <summary>
        /// スナップショット
        /// </summary>
        public List<FileDto> Snapshots { get; set; }

        /// <summary>
        /// スナップショットをもっているか？
        /// </summary>
        public bool HasSnapshot
        {
            // A null list and an empty list both count as having no snapshots.
            get
            {
                if (this.Snapshots != null && this.Snapshots.Count > 0)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// スナップショットの更新日時
        /// </summary>
        public DateTimeOffset? SnapshotTime { get; set; }

        /// <summary>
        /// ロック種類
        /// </summary>
        public LockType LockType { get; set; }

        /// <summary>
        /// ロック中の場合ロックしたユーザ名を格納する
        /// </summary>
        public string LockUser { get; set; }

        /// <summary>
        /// ロック日時
        /// </summary>
        public DateTime? LockDate { get; set; }

        /// <summary>
        /// ロック取得者IDセット
        /// </summary>
        public string LockUserId { get; set; }

        /// <summary>
        /// ゴミ箱内検索用の表示名
        /// </summary>
        public string DispNameInDustBox { get; set; }

        /// <summary>
        /// ゴミ箱内に移動した時間
        /// </summary>
        public DateTime? DeleteTimeInDustBox { get; set; }
    }
}
