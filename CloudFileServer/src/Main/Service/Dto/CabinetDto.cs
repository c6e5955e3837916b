using CfsUserEntity;

namespace CloudFileServer.Main.Service.Dto
{
    /// <summary>
    /// キャビネットのデータ転送オブジェクト
    /// </summary>
    public class CabinetDto
    {
        /// <summary>
        /// 会社コード
        /// </summary>
        public string CompanyCode { get; set; }

        /// <summary>
        /// キャビネットコード
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// キャビネット名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// プライベートキャビネットであるか？
        /// </summary>
        public bool IsPrivate { get; set; }

        /// <summary>
        /// キャビネットのオーナーであるか？
        /// </summary>
        public bool IsOwner { get; set; }

        /// <summary>
        /// キャビネットのサイズ制限(byte ※)
        /// ※画面表示でGiB表示するがDBからの取得内容はByte
        /// </summary>
        public int LimitSizeActual { get; set; }
    }
}
