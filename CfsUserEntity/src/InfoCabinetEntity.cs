using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Table;
using Microsoft.WindowsAzure.Storage.Auth;

namespace CfsUserEntity
{
    /// <summary>
    /// Aggregated figures for one cabinet. LimitSize and UsedSize are int here, while the
    /// company-level UsedSize is long, so they cannot hold as large a total.
    /// </summary>
    public class InfoCabinetEntity : TableEntity
    {
        /// <summary>
        /// 企業IDを取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>企業ID。</returns>
        public string CompanyCode { get; set; }

        /// <summary>
        /// キャビネットコードを取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>キャビネットコード。</returns>
        public string CabinetCode { get; set; }

        /// <summary>
        /// キャビネット名称を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>キャビネット名称。</returns>
        public string CabinetName { get; set; }

        /// <summary>
        /// ドロワー容量制限値を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>ドロワー容量制限値。</returns>
        public int LimitSize { get; set; }

        /// <summary>
        /// 使用中ドロワー容量を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>使用中ドロワー容量。</returns>
        public int UsedSize { get; set; }

        /// <summary>
        /// ドロワー数を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>ドロワー数。</returns>
        public int DrawerCount { get; set; }

        /// <summary>
        /// ファイル数を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>ファイル数。</returns>
        public int FileCount { get; set; }
    }
}
