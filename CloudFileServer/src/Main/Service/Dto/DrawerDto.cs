using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CfsUserEntity;

namespace CloudFileServer.Main.Service.Dto
{
    /// <summary>
    /// ドロワー情報のデータ転送用オブジェクト
    /// </summary>
    [Serializable]
    public class DrawerDto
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
        /// 操作制御権限
        /// </summary>
        public bool CanWrite { get; set; }

        /// <summary>
        /// ドロワー内ドロワー
        /// </summary>
        public List<DrawerDto> SubDrawers { get; set; }

        /// <summary>
        /// ドロワー情報を一意に識別するキー 
        /// 会社コード + "_" + キャビネットコード + "_" + ドロワーコード + ("_" + サブドロワーコード)
        /// </summary>
        public string UniqueKey
        {
            // Example: company "C1", cabinet "K2", drawer "D3", sub-drawer "S4" gives
            // "C1_K2_D3_S4"; with no sub-drawer it gives "C1_K2_D3".
            get
            {
                StringBuilder key = new StringBuilder();
                key.Append(this.CompanyCode);
                key.Append("_").Append(this.CabinetCode);
                key.Append("_").Append(this.DrawerCode);
                // Only null is left out; an empty SubDrawerCode still adds a trailing "_", so ""
                // and null give different keys.
                if (this.SubDrawerCode != null)
                    key.Append("_").Append(this.SubDrawerCode);
                return key.ToString();
            }
        }
    }
}
