/*
 * Serializable parameter bag for a blob operation, holding identity and session codes, drawer and
 * container location, source and destination paths, payload bytes and operation-log fields. The
 * paths are stored raw, but FilePath and ToFilePath return them with only the final name segment
 * lowercased. Path, FullPath, ToPath and ToFullPath are built from those getters, so every derived
 * path carries the lowercased name. DrawerUniqueKey joins the company, cabinet, drawer and
 * optional sub-drawer codes into one key.
 */
using System;
using System.Linq;
using System.Text;

namespace CloudFileServer.Data
{
    [Serializable]
    public class BlobParam
    {
        /// <summary>
        /// Raw paths as assigned; Name and ToName read these directly, while the FilePath and
        /// ToFilePath getters return a case-adjusted form.
        /// </summary>
        private string filePath;
        private string toFilePath;

        /// <summary>
        /// 空のコンストラクタ
        /// </summary>
        public BlobParam()
        { }

        /// <summary>
        /// 外部からデータを受け取るようにしたコンストラクタ
        /// <para>WCFのデータとしてシリアライズされたものを再度中でデシリアライズしている</para>
        /// </summary>
        /// <param name="param"></param>
        public BlobParam(BlobParam param)
        {
            CompanyCode = param.CompanyCode;
            UserId = param.UserId;
            UserName = param.UserName;
            SessionId = param.SessionId;
            CabinetCode = param.CabinetCode;
            DrawerCode = param.DrawerCode;
            SubDrawerCode = param.SubDrawerCode;
            DrawerName = param.DrawerName;
            SubDrawerName = param.SubDrawerName;
            ContainerName = param.ContainerName;
            DirPath = param.DirPath;
            // Reading param.FilePath goes through its getter, so the copy stores the already
            // lowercased name: "docs/Report.PDF" arrives here as "docs/report.pdf".
            FilePath = param.FilePath;
            ContentType = param.ContentType;
            Memo = param.Memo;
            OperationStartTime = param.OperationStartTime;
            ToDirPath = param.ToDirPath;
            // Goes through the ToFilePath getter, so the destination name is stored lowercased in
            // the same way.
            ToFilePath = param.ToFilePath;
            ServerFilePath = param.ServerFilePath;

            OriginalFileSize = param.OriginalFileSize;
            EncryptedFileSize = param.EncryptedFileSize;
        }

        public string CompanyCode { get; set; }
        
        public string UserId { get; set; }

        public string UserName { get; set; }

        public string SessionId { get; set; }

        public string CabinetCode { get; set; }

        public string DrawerCode { get; set; }

		public string SubDrawerCode { get; set; }

		public string DrawerName { get; set; }
		
		public string SubDrawerName { get; set; }

		public string ContainerName { get; set; }

		public string DirPath { get; set; }

        public byte[] Data { get; set; }

        public string ContentType { get; set; }

        /// <summary>
        /// 操作記録で使用する備考情報
        /// </summary>
        public string Memo { get; set; }

        /// <summary>
        /// 操作記録で使用する操作開始時刻
        /// </summary>
        public string OperationStartTime { get; set; }

        public string ToDirPath { get; set; }

        /// <summary>
        /// ネットワーク上のファイルパスを格納する
        /// </summary>
        public string ServerFilePath { get; set; }

        public string OriginalFileSize { get; set; }

        public string EncryptedFileSize { get; set; }
		
        #region プロパティ

        public string Name
        {
            get
            {
                // Only null triggers the DirPath fallback; an empty filePath goes to
                // Path.GetFileName and yields an empty name.
                if (filePath == null)
                    return System.IO.Path.GetFileName(Lib.PathUtil.GetDirectoryName(DirPath));
                else
                    return System.IO.Path.GetFileName(filePath);
            }
        }

        public string ToName
        {
            get
            {
                if (toFilePath == null)
                    return System.IO.Path.GetFileName(Lib.PathUtil.GetDirectoryName(ToDirPath));
                else
                    return System.IO.Path.GetFileName(toFilePath);
            }
        }

        /// <summary>
        /// ファイルパス（ファイルの場合は必須）<para>/名前付きコンテナ以下のファイルパスを設定する。同じドロワー内での移動で使用する</para>
        /// </summary>
        public string FilePath
        {
            get
            {
                // Null and empty pass through unchanged; Path and FullPath treat only null as
                // absent, so an empty path is used as is rather than DirPath.
                if (string.IsNullOrEmpty(filePath))
                    return filePath;

                // Name is regex-escaped so dots and brackets in it match literally, and the $
                // anchor limits the replacement to the trailing name: "Docs/Report.PDF" becomes
                // "Docs/report.pdf", with the directory's case kept.
                string name = System.Text.RegularExpressions.Regex.Escape(this.Name);
                return System.Text.RegularExpressions.Regex.Replace(filePath, name + "$", this.Name.ToLower());

            }
            set { filePath = value; }
        }

        public string ToFilePath
        {
            get
            {
                if (string.IsNullOrEmpty(toFilePath))
                    return toFilePath;

                // Same trailing-name lowercasing as FilePath, driven by ToName.
                string name = System.Text.RegularExpressions.Regex.Escape(this.ToName);
                return System.Text.RegularExpressions.Regex.Replace(toFilePath, name + "$", this.ToName.ToLower());
            }
            set { toFilePath = value; }
        }

        public string Path
        {
            get
            {
                if (FilePath == null)
                {
                    return DirPath;
                }
                else
                    return FilePath;
            }
        }

        public string FullPath
        {
            get
            {
                // Container name, a slash, then the file path, or the directory path when the file
                // path is null: container "c1" with FilePath "a/B.txt" gives "c1/a/b.txt". A null
                // ContainerName appends nothing, leaving a leading slash.
                var ret = new StringBuilder();
                ret.Append(ContainerName).Append("/");
                if (FilePath == null)
                {
                    ret.Append(this.DirPath);
                }
                else
                {
                    ret.Append(this.FilePath);
                }
                return ret.ToString();
            }
        }

        public string ToPath
        {
            get
            {
                if (ToFilePath == null)
                {
                    return ToDirPath;
                }
                else
                    return ToFilePath;
            }
        }

        public string ToFullPath
        {
            get
            {
                var ret = new StringBuilder();
                // The destination uses the same ContainerName as the source, so this form only
                // changes the path inside one container.
                ret.Append(ContainerName).Append("/");
                if (ToFilePath == null)
                {
                    ret.Append(this.ToDirPath);
                }
                else
                {
                    ret.Append(this.ToFilePath);
                }
                return ret.ToString();
            }
        }

		public string DrawerUniqueKey
		{
			get
			{
				// Codes are joined by underscores, with the sub-drawer segment only when
				// SubDrawerCode is not null: "C1","K2","D3" gives "C1_K2_D3", adding "S4" gives
				// "C1_K2_D3_S4", and an empty SubDrawerCode leaves a trailing underscore.
				var ret = new System.Text.StringBuilder();
				ret.Append(CompanyCode).Append("_");
				ret.Append(CabinetCode).Append("_");
                ret.Append(DrawerCode);
                if (SubDrawerCode != null)
                {
                    ret.Append("_").Append(SubDrawerCode);
                }
                return ret.ToString();
			}
		}

		#endregion

	}
}
