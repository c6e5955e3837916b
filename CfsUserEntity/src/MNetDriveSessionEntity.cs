using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Table;
using Microsoft.WindowsAzure.Storage.Auth;

namespace CfsUserEntity
{
    /// <summary>
    /// ネットドライブセッションエンティティ
    /// </summary>
    public class MNetDriveSessionEntity : TableEntity
    {
        /// <summary>
        /// 企業IDを取得または設定します。
        /// </summary>
        /// <value>企業ID。</value>
        public string CompanyCode { get; set; }

        /// <summary>
        /// ユーザーIDを取得または設定します。
        /// </summary>
        /// <value>ユーザーID。</value>
        public string UserId { get; set; }

        /// <summary>
        /// 認証失敗回数を取得または設定します。
        /// </summary>
        /// <value>認証失敗回数。</value>
        public int AuthFailedCount { get; set; }
    }
}
