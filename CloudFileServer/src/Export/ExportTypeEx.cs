/*
 * Extension returning Japanese tooltip text for each ExportType: per-file export, ZIP without a
 * password, or ZIP with a password; any other value yields an empty string.
 */
namespace CloudFileServer.Export
{
	public static class ExportTypeEx
	{
		/// <summary>
		/// 説明を取得
		/// </summary>
		/// <param name="exportType">エクスポートタイプ</param>
		/// <returns>説明</returns>
		public static string ToolTip(this ExportType exportType)
		{
			switch (exportType)
			{
				case ExportType.File:
					return "ファイル単位でエクスポート";
				case ExportType.ZipNotPassword:
					return "ZIPファイルとしてエクスポート（パスワードなし）";
				case ExportType.ZipAndPassword:
					return "ZIPファイルとしてエクスポート（パスワードあり）";
				default:
					return string.Empty;
			}
		}
	}
}
