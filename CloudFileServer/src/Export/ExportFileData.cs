/*
 * Serializable row describing one exported file for a listing: container, file name, last updater,
 * update date and size as recorded, and the export folder path. It also holds an Exists flag and a
 * date and size read from disk, which can differ from the recorded ones.
 */
using System;

namespace CloudFileServer.Export
{
	/// <summary>
	/// マイページに表示するエクスポートファイルのデータクラス
	/// </summary>
	[Serializable]
	public class ExportFileData
	{
		/// <summary>クラウドストレージコンテナ名</summary>
		public string ContainerName { get; set; }

		/// <summary>ファイル名</summary>
		public string FileName { get; set; }

		/// <summary>最終更新ユーザー</summary>
		public string UpdateUser { get; set; }

		/// <summary>最終更新日</summary>
		public DateTime UpdateDate { get; set; }

		/// <summary>サイズ</summary>
		public long Size { get; set; }

		/// <summary>エクスポートフォルダのパス</summary>
		public string ExportedFolderPath { get; set; }

		/// <summary>ファイルが存在するかどうか</summary>
		/// <remarks>ディスク上にエクスポートしてから実際のサイズ等が変わり、一覧表示時には存在しないことがある</remarks>
		public bool Exists { get; set; }

		/// <summary>最終更新日(ディスクから取得)</summary>
		public DateTime UpdateDateForDisk { get; set; }

		/// <summary>サイズ(ディスクから取得)</summary>
		public long SizeForDisk { get; set; }

		public ExportFileData()
		{
		}

		/// <summary>
		/// データをセットするコンストラクタ
		/// </summary>
		/// <param name="export">ExportData</param>
		public ExportFileData(ExportData export)
		{
			// Only the container name is taken from the export; every other property, including
			// Exists, stays at its default (null, false, zero or DateTime.MinValue) until set
			// separately.
			ContainerName = export.ContainerName;
		}

	}

}
