/*
 * Six confirmation answers; each single answer pairs with an All variant, two adding snapshots.
 */
namespace CloudFileServer.Lib.Confirm
{
    /// <summary>
    /// 確認ダイアログの結果
    /// </summary>
    public enum ConfirmDialogResult
    {
        Yes,
        AllYes,
        No,
        AllNo,
        YesWithSnapshot,
        AllYesWithSnapshot,
    }
}
