using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Table;
using Microsoft.WindowsAzure.Storage.Auth;

namespace CfsUserEntity
{
    /// <summary>
    /// User and login counts for one company, split into eight fixed periods, 00 to 07. Each period
    /// has its own column, so adding a period means adding a property pair.
    /// </summary>
    public class InfoUserEntity : TableEntity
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
        /// 期間00ユーザー数を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>期間00ユーザー数。</returns>
        public int User00 { get; set; }

        /// <summary>
        /// 期間01ユーザー数を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>期間01ユーザー数。</returns>
        public int User01 { get; set; }

        /// <summary>
        /// 期間02ユーザー数を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>期間02ユーザー数。</returns>
        public int User02 { get; set; }

        /// <summary>
        /// 期間03ユーザー数を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>期間03ユーザー数。</returns>
        public int User03 { get; set; }

        /// <summary>
        /// 期間04ユーザー数を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>期間04ユーザー数。</returns>
        public int User04 { get; set; }

        /// <summary>
        /// 期間05ユーザー数を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>期間05ユーザー数。</returns>
        public int User05 { get; set; }

        /// <summary>
        /// 期間06ユーザー数を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>期間06ユーザー数。</returns>
        public int User06 { get; set; }

        /// <summary>
        /// 期間07ユーザー数を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>期間07ユーザー数。</returns>
        public int User07 { get; set; }

        /// <summary>
        /// 期間00ログイン回数を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>期間00ログイン回数。</returns>
        public int Login00 { get; set; }

        /// <summary>
        /// 期間01ログイン回数を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>期間01ログイン回数。</returns>
        public int Login01 { get; set; }

        /// <summary>
        /// 期間02ログイン回数を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>期間02ログイン回数。</returns>
        public int Login02 { get; set; }

        /// <summary>
        /// 期間03ログイン回数を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>期間03ログイン回数。</returns>
        public int Login03 { get; set; }

        /// <summary>
        /// 期間04ログイン回数を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>期間04ログイン回数。</returns>
        public int Login04 { get; set; }

        /// <summary>
        /// 期間05ログイン回数を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>期間05ログイン回数。</returns>
        public int Login05 { get; set; }

        /// <summary>
        /// 期間06ログイン回数を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>期間06ログイン回数。</returns>
        public int Login06 { get; set; }

        /// <summary>
        /// 期間07ログイン回数を取得または設定します。
        /// </summary>
        /// <param name="value">プロパティに設定する値。</param>
        /// <returns>期間07ログイン回数。</returns>
        public int Login07 { get; set; }
    }
}
