/*
 * Uploads edited files back over their existing blobs one by one, driving the progress dialog
 * through members inherited from Uploader. For each local file that exists, it loads the blob and
 * stops if another user holds the lock. It optionally snapshots the blob, then uploads the
 * encrypted copy looked up in encryptMap and clears the lock fields. Unless canceled, it writes
 * the operation log, saves the attributes and updates the drawer's usage. The encrypted temporary
 * file is deleted whether the upload succeeds or throws.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using CloudFileServer.AzureStorage.BlobStorage;
using CloudFileServer.Data;
using CloudFileServer.Lib;
using CloudFileServer.Lib.Logger;
using CloudFileServer.Main.Crypto;
using CloudFileServer.Main.Service.Dto;
using NorvaBex.Lib.MessageBox;
using CloudFileServer.Properties;

namespace CloudFileServer.Main.Service.Upload
{
    /// <summary>
    /// ファイルアップロード
    /// </summary>
    class EditedFileUploader : Uploader
    {
        /// <summary>
        /// 画面から選択されたファイルを指定して、ファイルアップロードを行うときに呼ばれる
        /// </summary>
        /// <param name="user">ユーザ情報</param>
        /// <param name="drawer">引き出し情報</param>
        /// <param name="targetContainerName">アップロード対象の引き出し</param>
        /// <param name="targetDirectoryPath">アップロード対象コンテナ</param>
        /// <param name="sourcePaths">アップロード対象ファイルのパス</param>
        /// <param name="isCreateSnapshot">スナップショットの作成が必要かどうか</param>
        public EditedFileUploader(UserDto user, DrawerDto drawer, string targetContainerName,
            string targetDirectoryPath, string[] sourcePaths,bool isCreateSnapshot)
            : base(user, drawer, targetContainerName, targetDirectoryPath, sourcePaths,true, isCreateSnapshot){}

        /// <summary>
        /// アップロードを実行
        /// </summary>
        /// <param name="sourcePaths">親画面で指定された、アップロード対象のファイルパス</param>
        public override void Upload(string[] sourcePaths, string targetContainerName)
        {
            // Only the sub-progress is reset; MainProcess and MainValue are then advanced per file
            // inside the loop.
            this.progress.SubProcess = null;
            this.progress.SubValue = 0;
            UpdateUI();

            foreach (string sourcePath in sourcePaths)
            {
                //ファイル名を進捗バーダイアログにセット
                this.progress.MainProcess = System.IO.Path.GetFileName(sourcePath);
                UpdateUI();

                // Cancel is checked once per file before any blob work. If it arrives during a
                // file, that upload still runs, but its log, attribute save and usage update are
                // skipped.
                if (isCanceled) return;

                //そもそもファイルが存在しなかった場合はこれ以上処理できないので次
                if (System.IO.File.Exists(sourcePath))
                {
                    //ファイル操作ログ用に、1つのファイルに対する転送操作の時間を計算する用のStopwatchを動かす
                    Stopwatch stopWatch = new Stopwatch();
                    stopWatch.Start();

                    //ファイル名を取得
                    string fileName = System.IO.Path.GetFileName(sourcePath);

                    //更新前のサイズを確保しておく
                    long lastSize = 0;
                    //スナップショットの有無を確保しておく
                    int isSnapshot = (int)logSnapshotExistence.not_exist;

                    //更新対象のblobを取得
                    Blob blob = new Blob(targetContainerName,fileName);
                    // A missing blob throws and ends the whole batch. A missing local file, by
                    // contrast, is only skipped with progress advanced.
                    if (blob.ExistsWithRetry()) blob.FetchAttributesWithRetry();
                    else throw new NotFoundException(String.Format(Resources.MsgNotFound, blob.Name));
                    //ロック情報の確認
                    if (blob.LockUser != null)
                    {
                        //自分がロックしていない場合はエラー
                        if (!user.Id.Equals(blob.LockUserId))
                        {
                            CfsMessageBox.ShowWarning(Resources.MsgBoxCaption,Resources.MsgFileEditting, new object[] { fileName, blob.LockUser });
                            // The break stops the whole loop, so later files are neither uploaded
                            // nor counted in MainValue. Files that are unlocked or locked by the
                            // current user go ahead.
                            break;
                        }
                    }

                    //上書き保存（スナップショットを作成）する場合
                    if (this.isCreateSnapshot)
                    {
                        //容量超過をチェックしておく（超えていたら例外が発生する）
                        sizeManager.CheckLimitSize(this.drawer.CompanyCode, this.drawer.CabinetCode, new FileInfo(this.encryptMap[sourcePath]).Length, 0);

                        //単純なスナップショットの取得だから、コピーはわりとすぐに終わる
                        lastSize = 0;
                        // With a snapshot, lastSize stays 0, and the limit check runs against the
                        // full encrypted file length before the snapshot is taken.
                        isSnapshot = (int)logSnapshotExistence.exist;

                        blob.CreateSnapshot();
                        Logger.SendDebugLog(string.Format("****直接編集（ユーザーID：{0}）****", user.Id), String.Format("{0}の更新アップロード前スナップショット取得完了", fileName));
                    }
                    else
                    {
                        //上書きアップロードだからこんな処理になる
                        lastSize = blob.Size;
                        // blob.Size was loaded by FetchAttributesWithRetry, so it is the stored
                        // size before this upload replaces the content.
                        isSnapshot = (int)logSnapshotExistence.not_exist;
                    }

                    //暗号化ファイルのパスを退避する
                    string encryptFile = this.encryptMap[sourcePath];
                    // The size is read before the finally block deletes the file, because
                    // AddSizeUpdate still needs it after the try.
                    long encryptFileSize = new FileInfo(encryptFile).Length;
                    try
                    {
                        //リトライが不要な属性等はこのファイル内で定義してアップロードを行い
                        //リトライが必要な属性の変更はメソッド内のメソッドで行う
                        blob.ContentType = this.GetContentType(sourcePath);
                        blob.DispName = fileName;
                        // DispSize is the plain source length, while usage accounting below uses
                        // the encrypted file length.
                        blob.DispSize = new FileInfo(sourcePath).Length;
                        blob.User = this.user.Name;
                        blob.Uploader =  this.uploader;

                        //アップロード実行
                        blob.Upload(encryptFile);
                        Logger.SendDebugLog(string.Format("****直接編集（ユーザーID：{0}）****", user.Id),
                            String.Format("{0}の更新アップロード完了", blob.DispName));

                        //プロパティのロック情報をクリアする
                        blob.LockType = null;
                        // These cleared lock fields are written back by SetAttributeWithRetry in
                        // the non-canceled branch.
                        blob.LockUser = null;
                        blob.LockDate = null;
                        blob.LockUserId = null;
                        #region ロックの関連以外の操作ログを書きたいべき操作があるときに書く処理（引数）
                        // Date is stored in UTC and converted to local time for the log entry. The
                        // log always uses the first value of containerDirPathMap as the directory.
                        blob.Date = DateTime.UtcNow;
                        //タイマーストップ
                        if (stopWatch != null && stopWatch.IsRunning) stopWatch.Stop();

                        //キャンセルされていない場合のみ
                        if (!isCanceled)
                        {
                            //書き込む
                            AddUploadFileLog(containerDirPathMap.FirstOrDefault().Value, fileName,
                                logOperationOperationCode.UploadFileAfterEdit, (int)stopWatch.ElapsedMilliseconds, blob.Date.Value.ToLocalTime());
                            //ロック情報を更新する
                            blob.SetAttributeWithRetry();
                            Logger.SendDebugLog(string.Format("****直接編集（ユーザーID：{0}）****", user.Id),
                                String.Format("{0}のロック解除完了", blob.DispName));
                        }
                        #endregion
                    }
                    finally
                    {
                        //暗号化ファイルを削除する
                        System.IO.File.Delete(encryptFile);
                    }

                    // The usage update is skipped on cancel even when the upload itself finished.
                    if (!isCanceled)
                    {
                        //引き出しの使用量を更新する
                        AddSizeUpdate(lastSize, encryptFileSize, isSnapshot);
                    }
                    // MainValue grows by one per file, whether it was uploaded or missing locally,
                    // so it reaches sourcePaths.Length unless the loop breaks, returns or throws.
                    this.progress.MainValue++;
                    UpdateUI();
                }
                else
                {
                    this.progress.MainValue++;
                    UpdateUI();
                }
            }
        }
    }

    /// <summary>
    /// Declares only a parameterless constructor, so it carries no message or inner exception.
    /// </summary>
    class EditedFileUploadException : Exception
    {
        public EditedFileUploadException()
        {
        }
    }
}
