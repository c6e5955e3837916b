/*
 * Validates a file or folder name inside a container, setting Reason and returning false at the
 * first rule that fails. Callers construct it with the container, the previous name and the
 * file-or-folder flag, set Value, then call Validate. Text rules come first: length, blank names,
 * forbidden characters and reserved base names from settings. Storage lookups follow: a blob at
 * that name, then matching entries in the directory table of the selected backup-generation
 * account. A Value equal to the old name, ignoring case, returns true before any storage lookup.
 */
using CloudFileServer.AzureStorage.BlobStorage;
using CloudFileServer.AzureStorage.TableStorage;
using CloudFileServer.Lib;
using CloudFileServer.Lib.Input;
using CloudFileServer.Main.Service.Drawer;
using CloudFileServer.Properties;
using CfsUserEntity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace CloudFileServer.Main.Service.Drawer
{
    /// <summary>
    /// ファイル名やフォルダ名用のバリデータクラス
    /// </summary>
    internal class FileName : IValidator
    {
        // ファイル名をリネームする場合のコンテナ名
        private string containerName;

        // ファイル名をリネームする場合の変更前のファイル名
        private string oldName;

        // ファイル名もしくはフォルダ名
        private bool isFile;

        /// <summary>
        /// 値
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// 理由
        /// </summary>
        public string Reason { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="containerName">ファイル名をリネームする場合のコンテナ名</param>
        /// <param name="oldName">ファイル名をリネームする場合の変更前のファイル名</param>
        /// <param name="isFile">trueの場合ファイル名、trueでない場合はフォルダ名</param>
        public FileName(string containerName , string oldName , bool isFile)
        {
            this.containerName = containerName;
            // When null, string.Compare never returns 0 against the non-empty Value that reaches
            // that check, so the storage lookups always run.
            this.oldName = oldName;
            this.isFile = isFile;
        }

        /// <summary>
        /// ファイル名の正当性の確認
        /// </summary>
        /// <returns>trueの場合正しいファイル名、正しくない場合はfalse</returns>
        public bool Validate()
        {
            // 未入力もしくは長すぎる場合
            if (string.IsNullOrEmpty(this.Value) || (this.Value.Length > 255))
            {
                this.Reason = string.Format(
                    Resources.MsgValidateLength,
                    Resources.LabelFileOrDirectoryName, 1, 255);
                // Length is tested before trimming, so a name of 255 spaces passes here and is
                // refused by the blank check next.
                return false;
            }

            // スペースだけの場合
            if (this.Value.Trim().Length == 0)
            {
                this.Reason = Resources.MsgCantUseForFileNameSpaceOnly;
                return false;
            }

            // フォルダ名の場合
            if (this.isFile == false)
            {
                // 禁止文字が含まれている場合
                if (Regex.IsMatch(this.Value, @"\\|/|:|\*|\?|""|<|>|\|") ||
                    Regex.IsMatch(this.Value, @"^\.|\.$"))
                {
                    // Folder names may also not start or end with a dot, so ".git" or "data." are
                    // refused; the message lists the nine characters and the dot.
                    this.Reason = string.Format(Resources.MsgValidateFolderName,
                        @"\ / : * ? "" < > |", ".");
                    return false;
                }
            }
            // ファイル名の場合
            else
            {
                // 禁止文字が含まれている場合
                if (Regex.IsMatch(this.Value, @"\\|/|:|\*|\?|""|<|>|\|"))
                {
                    // File names may start or end with a dot; only the nine listed characters are
                    // refused.
                    this.Reason = string.Format(Resources.MsgValidateFileName,
                        @"\ / : * ? "" < > |");
                    return false;
                }
            }

            // 拡張子を除くファイル名を取得
            string fileName = Path.GetFileNameWithoutExtension(this.Value);

            // 使用できないファイル名の場合
            foreach (string cantBeUsedFileName in Settings.Default.CantBeUsedFileName)
            {
                // The base name is lower-cased but the setting entries are not, so an entry only
                // matches if stored in lower case; with an entry "abc", the name "ABC.txt" is
                // refused.
                if (fileName.ToLower() == cantBeUsedFileName)
                {
                    this.Reason = string.Format(Resources.MsgBadFileName, this.Value);
                    return false;
                }
            }

            // スペースだけの場合
            if (fileName.Trim().Length == 0)
            {
                // Catches a blank part before the extension, e.g. "   .txt", whose full value
                // passed the earlier blank check.
                this.Reason = Resources.MsgCantUseForFileNameSpaceOnly;
                return false;
            }

            // 同じ場合はtrueで返す（親フォルダの重複チェックで除く条件を同じにするため）
            if (string.Compare(this.oldName, this.Value, true) == 0)
            {
                // Keeping the old name or changing only its case succeeds here, so the item being
                // renamed is not reported as its own duplicate.
                return true;
            }

            // The name is used as the blob path inside the container given at construction.
            Blob blob = new Blob(containerName, this.Value);

            // 同じ名前のファイルがすでに存在すれば、理由を入れてfalseで返す
            if (blob.ExistsWithRetry() == true)
            {
                this.Reason = string.Format(Resources.MsgExistSameName);
                return false;
            }

            // テーブルのエンティティを使用
            MDirectoryTable table = new MDirectoryTable(Global.SelectedBackupGenerationStorageAccountName);

            // コンテナー名とフォルダ名に基づいて、ディレクトリのリストを取得する
            List<MDirectoryEntity> directoryWindowsList = table.Search(this.containerName, this.Value);

            // 同じ名前のフォルダがすでに存在すれば、理由を入れてfalseで返す
            if (directoryWindowsList.Count > 0)
            {
                // Any directory entry with this container and name is a clash, reported with the
                // same message as a clashing blob.
                this.Reason = string.Format(Resources.MsgExistSameName);
                return false;
            }

            // 全ての検査OKなのでtrueで返す
            return true;
        }
    }
}
