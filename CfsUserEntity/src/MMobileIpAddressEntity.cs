using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Table;
using Microsoft.WindowsAzure.Storage.Auth;

namespace CfsUserEntity
{
    /// <summary>
    /// Allowed IP range for mobile access. It has the same layout as MIpAddressEntity.
    /// </summary>
    public class MMobileIpAddressEntity : TableEntity
    {
        /// <summary>
        /// IPアドレスを取得または設定します。
        /// </summary>
        /// <value>IPアドレス。</value>
        public string IpAddress { get; set; }

        /// <summary>
        /// 開始IPアドレスを取得または設定します。
        /// </summary>
        /// <value>IPアドレスを10進数化した値。</value>
        public long FromIpAddress { get; set; }

        /// <summary>
        /// 終了IPアドレスを取得または設定します。
        /// </summary>
        /// <value>IPアドレスを10進数化した値。</value>
        public long ToIpAddress { get; set; }

        /// <summary>
        /// ＩＰアドレスフラグを取得または設定します。
        /// </summary>
        /// <value>ＩＰアドレスフラグ。</value>
        public int IpAddressFlag { get; set; }

        /// <summary>
        /// シーケンスを取得または設定します。
        /// </summary>
        /// <value>シーケンスは0固定。</value>
        public int Sequence { get; set; }

        /// <summary>
        /// MMobileIpAddressEntity 新しいインスタンスの初期化を行います。
        /// </summary>
        public MMobileIpAddressEntity() { }

        /// <summary>
        /// MMobileIpAddressEntity 新しいインスタンスの初期化を行います。
        /// </summary>
        /// <param name="companyCode">企業コード</param>
        /// <param name="defaultIpRowSetting">設定IPアドレス</param>
        /// <param name="fromIpAddress">開始IPアドレス</param>
        /// <param name="toIpAddress">終了IPアドレス</param>
        /// <param name="setIpAddressFlag">IPアドレス指定フラグ</param>
        public MMobileIpAddressEntity(string companyCode, string defaultIpRowSetting = "0.0.0.0-255.255.255.255", long fromIpAddress = 0, long toIpAddress = 0, int setIpAddressFlag = 0)
        {
            // Ip Row Setting
            this.PartitionKey = companyCode;
            // The range text is both the row key and IpAddress. A duplicate range for the same
            // company collides on insert.
            this.RowKey = defaultIpRowSetting;

            this.Sequence = 0;
            this.IpAddress = defaultIpRowSetting;
            this.FromIpAddress = fromIpAddress;
            this.ToIpAddress = toIpAddress;
            this.IpAddressFlag = setIpAddressFlag;
        }
    }
}
