using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Table;
using Microsoft.WindowsAzure.Storage.Auth;

namespace CfsUserEntity
{
    /// <summary>
    /// Used size and file count for one cabinet. UsedSize is a long here.
    /// </summary>
    public class SizeCabinetEntity : TableEntity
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
        /// 使用容量を取得または設定します。
        /// </summary>
        /// <value>使用容量。</value>
        public long UsedSize { get; set; }

        /// <summary>
        /// ファイル数を取得または設定します。
        /// </summary>
        /// <value>ファイル数。</value>
        public int FileCount { get; set; }
    }
}
