using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Table;
using Microsoft.WindowsAzure.Storage.Auth;

namespace CfsUserEntity
{
    /// <summary>
    /// Cabinet master row. LimitSizeActual is the limit without the free allowance, so it is kept
    /// separately from LimitSize.
    /// </summary>
    public class MCabinetEntity : TableEntity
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
        /// 無料枠を含まないドロワー容量制限値を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>無料枠を含まないドロワー容量制限値。</returns>
        public int LimitSizeActual { get; set; }

        /// <summary>
        /// 個人キャビネットフラグを取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>個人キャビネットフラグ。</returns>
        public bool PrivateFlag { get; set; }
    }
}
