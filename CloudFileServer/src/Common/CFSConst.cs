namespace CloudFileServer.Common
{
    /// <summary>
    /// 定数クラス
    /// </summary>
    public static class CFSConst
    {
        /// <summary>テーブルのキーを連結する区切り文字</summary>
        public const string DELIMITER_UNDER_SCORE = "_";
    }
}
