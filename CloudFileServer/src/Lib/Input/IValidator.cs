namespace CloudFileServer.Lib.Input
{
    /// <summary>
    /// 検証ロジックのインターフェイス
    /// </summary>
    public interface IValidator
    {
        /// <summary>
        /// 入力値
        /// </summary>
        string Value { get; set; }

        /// <summary>
        /// 入力値の検証を行います。
        /// </summary>
        /// <returns></returns>
        bool Validate();

        /// <summary>
        /// 検証エラー発生時のメッセージ
        /// </summary>
        string Reason { get; }
    }
}
