namespace CloudFileServer.Main.Service.Dto
{
    /// <summary>
    /// ユーザ情報のデータ転送オブジェクト
    /// </summary>
    public class UserDto
    { 
        /// <summary>
        /// 会社コード
        /// </summary>
        public string CompanyCode { get; set; }

        /// <summary>
        /// 会社名
        /// </summary>
        public string CompanyName { get; set; }

        /// <summary>
        /// ユーザ名
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 表示用ユーザ名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// セッションID
        /// </summary>
        public string SessionId { get; set; }
    }
}
