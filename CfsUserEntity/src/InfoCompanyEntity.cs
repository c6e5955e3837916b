using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Table;
using Microsoft.WindowsAzure.Storage.Auth;

namespace CfsUserEntity
{
    /// <summary>
    /// Aggregated figures for one company. UsedSize is a long column and LimitSize an int column;
    /// changing either type no longer matches the stored column type.
    /// </summary>
    public class InfoCompanyEntity : TableEntity
    {
        /// <summary>
        /// 企業IDを取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>企業ID。</returns>
        public string CompanyCode { get; set; }

        /// <summary>
        /// 会社名を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>会社名。</returns>
        public string CompanyName { get; set; }

        /// <summary>
        /// 企業容量制限値を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>企業容量制限値。</returns>
        public int LimitSize { get; set; }

        /// <summary>
        /// 使用中企業容量を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>使用中企業容量。</returns>
        public long UsedSize { get; set; }

        /// <summary>
        /// セクション数を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>セクション数。</returns>
        public int SectionCount { get; set; }

        /// <summary>
        /// キャビネット数を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>キャビネット数。</returns>
        public int CabinetCount { get; set; }

        /// <summary>
        /// ファイル数を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>ファイル数。</returns>
        public int FileCount { get; set; }
    }
}
