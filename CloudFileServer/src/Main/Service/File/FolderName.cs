/*
 * Checks a proposed folder name before it is created. Validate runs its checks in a fixed order:
 * length, blank text, forbidden characters and edge dots, reserved names from settings, a blank
 * base name, then duplicates among the container's existing entries. The first check that fails
 * sets Reason and returns false.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using CloudFileServer.Lib.Input;
using CfsUserEntity;
using CloudFileServer.Main.Service.Dto;
using CloudFileServer.Properties;

namespace CloudFileServer.Main.Service.File
{
    /// <summary>
    /// Validates a new folder name against length, forbidden characters, reserved names and
    /// existing entries in the target container.
    /// </summary>
    internal class FolderName : IValidator
    {
        /// <summary>
        /// These three fields are used only to fetch the container's existing entries for the
        /// duplicate check.
        /// </summary>
        UserDto user;
        DrawerDto drawer;
        string containerName;

        /// <summary>
        /// フォルダ名
        /// </summary>
        public string Value
        {
            get;
            set;
        }

        /// <summary>
        /// エラーの原因
        /// </summary>
        public string Reason
        {
            get;
            private set;
        }

        /// <summary>
        /// コンストラクタ 
        /// </summary>
        /// <param name="user"></param>
        /// <param name="drawer"></param>
        /// <param name="containerName"></param>
        public FolderName(UserDto user, DrawerDto drawer, string containerName)
        {
            this.user = user;
            this.drawer = drawer;
            this.containerName = containerName;
        }

        /// <summary>
        /// 汚染チェック
        /// </summary>
        /// <returns>OKならtrue／NGならfalse</returns>
        public bool Validate()
        {
            // ---- サイズ ----
            if (string.IsNullOrEmpty(this.Value) || this.Value.Length > 255)
            {
                // Allows 1 to 255 characters inclusive, so a 256-character name fails. A null
                // Value also stops here, which keeps the later Trim and ToLower calls from running
                // on null.
                this.Reason = string.Format(Properties.Resources.MsgValidateLength, Properties.Resources.LabelFolderName, 1, 255);
                return false;
            }

            // ---- 半角スペースのみのファイル名はダメ ----
            else if (this.Value.Trim().Length == 0)
            {
                this.Reason = Resources.MsgCantUseForFileNameSpaceOnly;
                return false;
            }

            // ---- NTFS禁止記号チェック ----
            else if (Regex.IsMatch(this.Value, @"\\|/|:|\*|\?|""|<|>|\|") || Regex.IsMatch(this.Value, @"^\.|\.$"))
            {
                // Besides the listed symbols, a name that starts or ends with a dot, such as
                // ".cache" or "notes.", is rejected.
                this.Reason = string.Format(Properties.Resources.MsgValidateFolderName, @"\ / : * ? "" < > |", ".");
                return false;
            }

            // ---- アップロードできないDOS名 ----
            var uploadFileName = Path.GetFileNameWithoutExtension(this.Value);
            // GetFileNameWithoutExtension drops only the last extension, so "aux.txt" is compared
            // as "aux". Only the name is lowercased, so a setting entry containing capitals can
            // never match.
            string[] badWord = Properties.Settings.Default.CantBeUsedFileName;
            foreach (string word in badWord)
            {
                if (uploadFileName.ToLower() == word)
                {
                    this.Reason = string.Format(Properties.Resources.MsgBadFileName, this.Value);
                    return false;
                }
            }

            // ---- ファイル名拡張子なしが半角スペースのみのファイル名はダメ ----
            if (uploadFileName.Trim().Length == 0)
            {
                // Catches names such as "  .txt": the whole name is not blank and passes the
                // earlier checks, but its base name trims to empty.
                this.Reason = Resources.MsgCantUseForFileNameSpaceOnly;
                return false;
            }

            //ファイルリスト
            var fileMgr = new FileManager();
            // Duplicate names are compared case-insensitively against what is already in the
            // container, files and folders alike.
            var fileList = fileMgr.GetFileList(user, drawer, containerName, true);
            foreach (var file in fileList)
            {
                if (string.Compare(this.Value, file.Name, true) == 0)
                {
                    this.Reason = string.Format(Resources.MsgExistSameName);
                    return false;
                }
            }

            return true;
        }
    }
}
