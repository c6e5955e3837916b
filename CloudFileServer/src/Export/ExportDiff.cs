/*
 * Compares the files recorded at export time with those recorded at a later check, and writes the
 * outcome as a quoted CSV file in a Csv folder beside the application. OutputCheckResult is the
 * only public entry point. It builds the target path from the export name and check end time, asks
 * before overwriting an existing file, and then runs one of two comparisons: a per-container count
 * comparison or a per-file add/delete/modify comparison. Both comparisons read the
 * ExportCompleteDataList and CheckCompleteDataList of the ExportData held since construction, and
 * process each container in parallel. They return rows as ArrayLists in a ConcurrentBag, which
 * OutputCheckResult sorts by the first two columns before writing.
 */
namespace CloudFileServer.Export
{
    using System;
    using System.Collections;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using CloudFileServer.Properties;
    
    /// <summary>
    /// エクスポート比較クラス。
    /// エクスポートとチェックの結果を比較する。
    /// </summary>
    public class ExportDiff
    {
        #region Private Constants

        /// <summary>
        /// CSV出力時の区切り文字
        /// </summary>
        private const string CSV_DELIMITER = ",";

        /// <summary>
        /// ファイル出力用の日付フォーマット
        /// </summary>
        private const string DT_FILE_FORMAT = "yyyyMMdd_HHmmss";

        /// <summary>
        /// CSVに記載する日付のフォーマット
        /// </summary>
        private const string DT_CSV_FORMAT = "yyyy/MM/dd HH:mm:ss";

        /// <summary>
        /// チェックファイル格納フォルダ
        /// </summary>
        private const string SAVE_FOLDER = "Csv";

        /// <summary>
        /// 差分確認用のチェックファイル名
        /// </summary>
        private const string DIFF_CHECK_FILE_NAME = "{0}_{1}_(差分).csv";

        /// <summary>
        /// 更新確認用のチェックファイル名
        /// </summary>
        private const string UPDATE_CHECK_FILE_NAME = "{0}_{1}_(更新).csv";

        /// <summary>
        /// 差分確認用のCSVヘッダ
        /// </summary>
        private const string DIFF_CHECK_CSV_HEADER = "パス,結果,エクスポート対象ファイル数,エクスポートしたファイル数,チェック対象ファイル数,チェック時に存在したファイル数";
        
        /// <summary>
        /// 更新確認用のCSVヘッダ
        /// </summary>
        private const string UPDATE_CHECK_CSV_HEADER = "パス,ファイル名,結果,更新内容,エクスポートしたファイルのサイズ,チェック対象ファイルのサイズ,エクスポートしたファイルの更新日時,チェック対象ファイルの更新日時";

        #endregion Private Constants

        #region Private Fields

        /// <summary>
        /// エクスポートデータ
        /// </summary>
        private ExportData _export = null;

        #endregion Private Fields

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="export">エクスポートデータ</param>
        public ExportDiff(ExportData export)
        {
            // Only the reference is kept. The export and check lists are read later, when
            // OutputCheckResult runs, so their contents at that moment decide the result.
            _export = export;
        }

        /// <summary>
        /// 保存フォルダパスを取得する
        /// </summary>
        /// <returns>保存フォルダパス</returns>
        private static string GetSaveFolderPath()
        {
            // Resolves to the Csv subfolder of the executable's startup folder and creates it if
            // it is missing, so the StreamWriter in OutputCheckResult has a directory to write
            // into.
            string savefolderpath = Path.Combine(System.Windows.Forms.Application.StartupPath, SAVE_FOLDER);

            if (!Directory.Exists(savefolderpath)) Directory.CreateDirectory(savefolderpath);

            return savefolderpath;
        }

        /// <summary>
        /// 差分確認チェックファイルの出力パスを取得する
        /// </summary>
        /// <returns>差分確認チェックファイルの出力パス</returns>
        private string GetDiffCheckFilePath()
        {
            string savefolderpath = GetSaveFolderPath();
            // The file name is the export name followed by the check end time as year-month-day,
            // underscore, hour-minute-second. Two checks ending in the same second therefore share
            // one file, which is when the overwrite question in OutputCheckResult appears.
            string filename = string.Format(DIFF_CHECK_FILE_NAME, _export.Name, _export.CheckEndDt.ToString(DT_FILE_FORMAT));
            string outputfilepath = Path.Combine(savefolderpath, filename);

            return outputfilepath;
        }

        /// <summary>
        /// 更新確認チェックファイルの出力パスを取得する
        /// </summary>
        /// <returns>更新確認チェックファイルの出力パス</returns>
        private string GetUpdateCheckFilePath()
        {
            string savefolderpath = GetSaveFolderPath();
            // Uses the same naming as the diff file with a different suffix, so both reports for
            // one check sit side by side in the folder.
            string filename = string.Format(UPDATE_CHECK_FILE_NAME, _export.Name, _export.CheckEndDt.ToString(DT_FILE_FORMAT));
            string outputfilepath = Path.Combine(savefolderpath, filename);

            return outputfilepath;
        }

        /// <summary>
        /// 文字列を「"」で囲んだ文字列を返却する
        /// </summary>
        /// <param name="value">変換する文字列</param>
        /// <returns>「"」で囲んだ文字列</returns>
        private string EncloseQuote(string value)
        {
            // Callers double any embedded quote first; this method only adds the surrounding
            // quotes. A null value becomes a pair of quotes around nothing.
            return "\"" + value + "\"";
        }

        /// <summary>
        /// エクスポートしたファイルとチェックしたファイルの内容の差分を比較する
        /// </summary>
        /// <returns>チェックの比較結果</returns>
        private ConcurrentBag<ArrayList> DiffCheck()
        {
            // A ConcurrentBag is used because rows are added from parallel iterations. It keeps no
            // order, which is why OutputCheckResult sorts the rows before writing.
            ConcurrentBag<ArrayList> resultList = new ConcurrentBag<ArrayList>();

            // Produces one entry per distinct container name among the exported files. Containers
            // that appear only in the check list get no row.
            var dataList = _export.ExportCompleteDataList.GroupBy(data => data.ContainerName).Select(g => new { ContainerName = g.Key });

            // チェック対象のフォルダ(コンテナ)ごとに集計する
            Parallel.ForEach(dataList, directoryItem =>
            {
                var exportFiles = _export.ExportCompleteDataList.Where(data => data.ContainerName.Equals(directoryItem.ContainerName, StringComparison.CurrentCultureIgnoreCase)).ToList();
                var exportExistsFiles = _export.ExportCompleteDataList.Where(data => data.ContainerName.Equals(directoryItem.ContainerName, StringComparison.CurrentCultureIgnoreCase) && data.Exists).ToList();
                var checkFiles = _export.CheckCompleteDataList.Where(data => data.ContainerName.Equals(directoryItem.ContainerName, StringComparison.CurrentCultureIgnoreCase)).ToList();
                var checkExistsFiles = _export.CheckCompleteDataList.Where(data => data.ContainerName.Equals(directoryItem.ContainerName, StringComparison.CurrentCultureIgnoreCase) && data.Exists).ToList();

                int exportCount = exportFiles.Count;
                int exportExistsCount = exportExistsFiles.Count;
                int checkCount = checkFiles.Count;
                int checkExistsCount = checkExistsFiles.Count;

                CheckResult result = CheckResult.OK;

                // The result is OK only when all four counts are equal, e.g. 12 exported, 12
                // existing at export, 12 checked, 12 existing at check. Counts of 12, 12, 12, 11
                // mean one checked file did not exist, so the result is NG.
                if (!(exportCount == exportExistsCount && exportExistsCount == checkCount && checkCount == checkExistsCount))
                {
                    result = CheckResult.NG;
                }

                // The row's folder path is taken from the first matching file. exportFiles is
                // filtered from the same list the groups were built from, so it always holds at
                // least the group's own entry.
                string folderPath = (exportFiles.Count >= 1) ? exportFiles[0].ExportedFolderPath : checkFiles[0].ExportedFolderPath;

                // チェック結果を追加
                ArrayList outputItem = new ArrayList();
                // Column order matches DIFF_CHECK_CSV_HEADER: path, result text, then the four
                // counts as strings.
                outputItem.Add(folderPath);
                outputItem.Add(result.DiffString());
                outputItem.Add(exportCount.ToString());
                outputItem.Add(exportExistsCount.ToString());
                outputItem.Add(checkCount.ToString());
                outputItem.Add(checkExistsCount.ToString());

                resultList.Add(outputItem);
            });

            return resultList;
        }

        /// <summary>
        /// エクスポートしたファイルとチェックしたファイルの更新日付を比較する
        /// </summary>
        /// <returns>チェックの比較結果</returns>
        private ConcurrentBag<ArrayList> UpdateCheck()
        {
            ConcurrentBag<ArrayList> resultList = new ConcurrentBag<ArrayList>();

            // Uses the same container grouping as DiffCheck. Each container is handled in
            // parallel, with two nested parallel passes: one over checked files and one over
            // exported files.
            var dataList = _export.ExportCompleteDataList.GroupBy(data => data.ContainerName).Select(g => new { ContainerName = g.Key });
            
            // チェック対象のフォルダ(コンテナ)ごとに集計する
            Parallel.ForEach(dataList, directoryItem =>
            {
                var exportFiles = _export.ExportCompleteDataList.Where(data => data.ContainerName.Equals(directoryItem.ContainerName, StringComparison.CurrentCultureIgnoreCase)).ToList();
                var checkFiles = _export.CheckCompleteDataList.Where(data => data.ContainerName.Equals(directoryItem.ContainerName, StringComparison.CurrentCultureIgnoreCase)).ToList();

                // チェックしたファイルが存在するか確認する
                Parallel.ForEach(checkFiles, checkFile =>
                {
                    // Files are matched by file name only, ignoring case under the current
                    // culture, and only within the same container.
                    bool hit = exportFiles.Exists(m => m.FileName.Equals(checkFile.FileName, StringComparison.CurrentCultureIgnoreCase));

                    // エクスポートしたファイルにチェックしたファイルがない場合は新規追加されたファイルと判定する
                    if (hit == false)
                    {
                        // A checked file with no exported file of the same name becomes an Add
                        // row, whatever its Exists flag. The export-side size is written as 0 and
                        // the export-side date is left blank.
                        CheckResult result = CheckResult.NG;
                        UpdateKbn kbn = UpdateKbn.Add;

                        // チェック結果を追加
                        ArrayList outputItem = new ArrayList();
                        outputItem.Add(checkFile.ExportedFolderPath);
                        outputItem.Add(checkFile.FileName);
                        outputItem.Add(result.DiffString());
                        outputItem.Add(kbn.Label());
                        outputItem.Add(0);
                        outputItem.Add(checkFile.Size);
                        outputItem.Add(string.Empty);
                        outputItem.Add(checkFile.UpdateDate.ToString(DT_CSV_FORMAT));

                        resultList.Add(outputItem);
                    }
                });

                // エクスポートしたファイルが存在するか確認する。
                Parallel.ForEach(exportFiles, exportFile =>
                {
                    // Takes the first same-named checked file, or null if there is none.
                    var checkFile = checkFiles.FirstOrDefault(m => m.FileName.Equals(exportFile.FileName, StringComparison.CurrentCultureIgnoreCase));

                    // チェックしたファイルにエクスポートしたファイルがない場合は削除されたファイルと判定する
                    if (checkFile == null || (checkFile != null && checkFile.Exists == false))
                    {
                        // Delete covers two cases: a name missing from the check, and a checked
                        // entry whose Exists is false. The check-side size is written as 0 and the
                        // check-side date is left blank.
                        CheckResult result = CheckResult.NG;
                        UpdateKbn kbn = UpdateKbn.Delete;

                        // チェック結果を追加
                        ArrayList outputItem = new ArrayList();
                        outputItem.Add(exportFile.ExportedFolderPath);
                        outputItem.Add(exportFile.FileName);
                        outputItem.Add(result.DiffString());
                        outputItem.Add(kbn.Label());
                        outputItem.Add(exportFile.Size);
                        outputItem.Add(0);
                        outputItem.Add(exportFile.UpdateDate.ToString(DT_CSV_FORMAT));
                        outputItem.Add(string.Empty);

                        resultList.Add(outputItem);
                    }
                    else
                    {
                        // The file counts as modified when either the update time or the size
                        // differs. Which size property is compared depends on the export type.
                        bool isModify = false;

                        // GCSの場合、CFSからエクスポートしたファイルが一時ディレクトリに保存されるため、見た目上の更新日時を区別する必要がある
                        if(_export.ExportType == ExportType.File)
                        {
                            //  更新日時かファイルサイズが異なる場合は変更と判定する
                            if (checkFile.UpdateDate != exportFile.UpdateDate || checkFile.SizeForDisk != exportFile.SizeForDisk)
                            {
                                // For File exports, the size comparison uses SizeForDisk rather
                                // than Size.
                                isModify = true;
                            }
                        }
                        else
                        {
                            //  更新日時かファイルサイズが異なる場合は変更と判定する
                            if (checkFile.UpdateDate != exportFile.UpdateDate || checkFile.Size != exportFile.Size)
                            {
                                // Other export types compare Size.
                                isModify = true;
                            }
                        }

                        if (isModify)
                        {
                            CheckResult result = CheckResult.NG;
                            UpdateKbn kbn = UpdateKbn.Modify;

                            // チェック結果を追加
                            ArrayList outputItem = new ArrayList();
                            outputItem.Add(exportFile.ExportedFolderPath);
                            outputItem.Add(exportFile.FileName);
                            outputItem.Add(result.DiffString());
                            outputItem.Add(kbn.Label());
                            // Column order follows UPDATE_CHECK_CSV_HEADER: path, name, result,
                            // change kind, export size, check size, export time, check time.
                            outputItem.Add(exportFile.Size);
                            outputItem.Add(checkFile.Size);

                            // クラウドからエクスポートした場合、表示状の更新日時を比較の判定に使用する
                            if(exportFile.UpdateDate.Equals(checkFile.UpdateDate))
                            {
                                // Equal update times mean the size alone triggered Modify, so the
                                // export-time column shows UpdateDateForDisk instead. For example,
                                // the same UpdateDate with sizes 100 and 120 writes the on-disk
                                // time.
                                outputItem.Add(exportFile.UpdateDateForDisk.ToString(DT_CSV_FORMAT));
                            }
                            else
                            {
                                outputItem.Add(exportFile.UpdateDate.ToString(DT_CSV_FORMAT));
                            }

                            outputItem.Add(checkFile.UpdateDate.ToString(DT_CSV_FORMAT));

                            resultList.Add(outputItem);
                        }
                        else
                        {
                            // Same name, present at check, and equal time and size gives an OK
                            // NoChange row. Each exported file therefore yields exactly one row:
                            // Delete, Modify or NoChange.
                            CheckResult result = CheckResult.OK;
                            UpdateKbn kbn = UpdateKbn.NoChange;

                            // チェック結果を追加
                            ArrayList outputItem = new ArrayList();
                            outputItem.Add(exportFile.ExportedFolderPath);
                            outputItem.Add(exportFile.FileName);
                            outputItem.Add(result.DiffString());
                            outputItem.Add(kbn.Label());
                            outputItem.Add(exportFile.Size);
                            outputItem.Add(checkFile.Size);
                            outputItem.Add(exportFile.UpdateDate.ToString(DT_CSV_FORMAT));
                            outputItem.Add(checkFile.UpdateDate.ToString(DT_CSV_FORMAT));

                            resultList.Add(outputItem);
                        }
                    }
                });
            });

            return resultList;
        }

        /// <summary>
        /// チェック結果をファイルに出力する
        /// </summary>
        /// <param name="checkMode">チェックモード</param>
        /// <returns>ファイル出力結果。出力しなかった場合はブランクを返す</returns>
        public string OutputCheckResult(CheckMode checkMode)
        {
            string filePath = string.Empty;
            ConcurrentBag<ArrayList> resultList = null;

            // The path is chosen before any comparison runs, so declining the overwrite question
            // returns without doing the comparison work.
            if (checkMode == CheckMode.Diff)
            {
                // 差分チェックの場合
                filePath = GetDiffCheckFilePath();
            }
            else
            {
                // 更新チェックの場合
                filePath = GetUpdateCheckFilePath();
            }

            if (File.Exists(filePath))
            {
                // 出力先にファイルが既にある場合は上書き確認する
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("既にチェックファイルが存在します。");
                sb.AppendLine("同じ内容が出力される場合がありますが、チェック結果を出力しますか？");

                var result = NorvaBex.Lib.MessageBox.CfsMessageBox.ShowQuestion(Resources.MsgBoxCaption, sb.ToString());

                // Any answer other than Yes cancels: nothing is written and an empty string is
                // returned.
                if (result != System.Windows.MessageBoxResult.Yes)
                {
                    return string.Empty;
                }
            }

            if (checkMode == CheckMode.Diff)
            {
                // 差分チェックの場合
                resultList = DiffCheck();
            }
            else
            {
                // 更新チェックの場合
                resultList = UpdateCheck();
            }

            // With no rows, nothing is written and any existing file is left untouched. The empty
            // string tells the caller that no file was produced.
            if (resultList.Count <= 0)
            {
                return string.Empty;
            }

            // Copies the bag into a List so the rows can be sorted in place.
            List<ArrayList> outputList = new List<ArrayList>(resultList);

            // 出力データを昇順にソートする
            outputList.Sort((ArrayList e1, ArrayList e2) =>
            {
                // The sort key joins column 0 and column 1 with a backslash. For update rows this
                // is folder and file name; for diff rows it is folder and result text. CompareTo
                // compares using the current culture.
                string exportSortKey = e1[0].ToString() + "\\" + e1[1].ToString();
                string checkSortKey = e2[0].ToString() + "\\" + e2[1].ToString();

                return exportSortKey.CompareTo(checkSortKey);
            });


            // 結果を出力する
            Encoding WRITE_CSV_ENCODING = Encoding.GetEncoding("utf-8");
            // Passing false as the append argument overwrites any existing file.
            using (StreamWriter sw = new StreamWriter(filePath, false, WRITE_CSV_ENCODING))
            {
                // The field count comes from the first row. All rows in one mode have the same
                // count: 6 for diff and 8 for update.
                int maxItemCount = outputList[0].Count;
                int maxItemIndex = maxItemCount - 1;
                string outputString = string.Empty;

                // CSV 形式に従ってヘッダ行の出力
                if (checkMode == CheckMode.Diff)
                {
                    sw.WriteLine(DIFF_CHECK_CSV_HEADER);
                }
                else
                {
                    sw.WriteLine(UPDATE_CHECK_CSV_HEADER);
                }

                // 出力
                foreach (ArrayList item in outputList)
                {
                    outputString = string.Empty;
                    for (int i = 0; i < maxItemCount; i++)
                    {
                        // Each value goes through ToString, so the int 0 placeholders and the size
                        // values print as plain numbers.
                        outputString = item[i].ToString();
                        // Embedded quotes are doubled, so the value ab"c is written as "ab""c".
                        if (0 <= outputString.IndexOf('\"'))
                        {
                            // CSV 形式に従ってフィールド中のダブルクォーテーションをエスケープ
                            outputString = outputString.Replace("\"", "\"\""); 
                        }
                        
                        // CSV 形式に従ってフィールドを引用符で囲む
                        outputString = EncloseQuote(outputString);    
                        sw.Write(outputString);
                       
                        // A delimiter follows every field except the last. With 8 fields,
                        // maxItemIndex is 7, so i from 0 to 6 writes a comma and i = 7 does not.
                        if (0 < maxItemIndex - i)
                        {
                            sw.Write(CSV_DELIMITER); // フィールド区切りの出力
                        }
                    }
                    // Uses the platform line break, which is CRLF on Windows.
                    sw.Write(System.Environment.NewLine); // 改行
                }
            }

            // Returns the written path; an empty string from the earlier returns means no file was
            // output.
            return filePath;
        }
    }
}
