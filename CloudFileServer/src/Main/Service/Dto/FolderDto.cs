using System;
using System.Collections.Generic;
using CfsUserEntity;

namespace CloudFileServer.Main.Service.Dto
{
    /// <summary>
    /// フォルダのデータ転送オブジェクト
    /// </summary>
    [Serializable]
    public class FolderDto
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
        /// フォルダ名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// ドロワーコード
        /// </summary>
        public string DrawerCode { get; set; }

        /// <summary>
        /// ドロワー名
        /// </summary>
        public string DrawerName { get; set; }

        /// <summary>
        /// サブドロワーコード
        /// </summary>
        public string SubDrawerCode { get; set; }

        /// <summary>
        /// サブドロワー名
        /// </summary>
        public string SubDrawerName { get; set; }

        /// <summary>
        /// コンテナ名
        /// </summary>
        public string ContainerName { get; set; }

        /// <summary>
        /// 親コンテナ名
        /// </summary>
        public string ParentContainerName { get; set; }

        /// <summary>
        /// 現在コンテナの「/」から始まる絶対パス
        /// (パス値はサーバ側から払い出しされたコンテナ名を使う)
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// 現在パスの会社名などを含まない実コンテナパス
        /// </summary>
        public string ContainerPath { get; set; }

        /// <summary>
        /// サブフォルダ
        /// </summary>
        public List<FolderDto> SubFolders { get; set; }
    }
}
