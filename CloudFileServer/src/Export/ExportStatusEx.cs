/*
 * Extension that maps each ExportStatus value to a Japanese display label for the run and check
 * phases; unlisted values give an empty string.
 */
namespace CloudFileServer.Export
{
	public static class ExportStatusEx
	{
		public static string DisplayName(this ExportStatus status)
		{
			switch (status)
			{
				case ExportStatus.NotStart:
					return "未処理";
				case ExportStatus.Ruuning:
					return "実行中";
				case ExportStatus.Pause:
					return "停止";
				case ExportStatus.Finished:
					return "終了";
                case ExportStatus.FinishedError:
                    // Returned with the {0} placeholder unfilled, as is the checked-error label;
                    // the error count is not formatted in here.
                    return "終了（エラー {0}件）";
                case ExportStatus.Checking:
                    return "チェック中";
                case ExportStatus.CheckPause:
                    return "チェック停止";
                case ExportStatus.Checked:
                    return "チェック済";
                case ExportStatus.CheckedError:
                    return "チェック済（エラー {0}件）";
				default:
					return string.Empty;
			}
		}
	}
}
