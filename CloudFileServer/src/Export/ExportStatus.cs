/*
 * Progress states for an export and for its check, each with running, paused and finished stages.
 */
namespace CloudFileServer.Export
{
    /// <summary>
    /// 出力ステータス
    /// </summary>
    public enum ExportStatus
    {
        NotStart,
        Ruuning,
        Pause,
        Finished,
        FinishedError,
        Checking,
        CheckPause,
        Checked,
        CheckedError,
    }
}
