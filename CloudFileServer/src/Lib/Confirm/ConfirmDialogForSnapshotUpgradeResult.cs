/*
 * Answers from the snapshot upgrade dialog, including yes with deletion of the upgrade version.
 */
namespace CloudFileServer.Lib.Confirm
{
    /// <summary>
    /// ダイアログの戻り値
    /// </summary>
    public enum ConfirmDialogForSnapshotUpgradeResult
    {
        Yes,
        No,
        YesWithDeleteUpgradeVersion,
    }
}
