/*
 * Shows modal question, information, warning and error dialogs through static methods, backed by
 * one shared yes/no dialog and one shared OK dialog. CreateInstance must run before any Show
 * method, because its private constructor creates both dialogs on the calling thread and stores
 * the button captions. Each Show method fills in message, title, icon and captions, shows the
 * dialog, then replaces it with a new one. When called from another thread, it does all of this
 * through the dialog's dispatcher and waits for that work to finish.
 */
using System;
using System.Drawing;
using System.Media;
using System.Windows;

namespace NorvaBex.Lib.MessageBox
{
    public class CfsMessageBox
    {

        // ボタン名、シングルトン
        static CfsMessageBox instance = null;
        /// <summary>
        /// Used by ShowQuestion and replaced after every show; each replacement is built on the old
        /// dialog's own thread, so ownership stays with the thread that ran CreateInstance.
        /// </summary>
        static ConfirmDialogYesNo yesNoDialog = null;
        /// <summary>
        /// Shared by ShowInformation, ShowWarning and ShowError, and replaced after every show in
        /// the same way as yesNoDialog.
        /// </summary>
        static ConfirmDialogOK okDialog = null;
        /// <summary>
        /// These captions are copied into the buttons on every show, so a change made through
        /// SetButtonLabel takes effect at the next dialog.
        /// </summary>
        static string buttonYes;
        static string buttonNo;
        static string buttonOk;

        // シングルトン
        public static void CreateInstance(string pButtonYes, string pButtonNo, string pButtonOk)
        {
            // Only the first call creates the dialogs; later calls do nothing and ignore their
            // captions, so SetButtonLabel is the way to change captions afterwards.
            if (instance == null)
            {
                instance = new CfsMessageBox(pButtonYes, pButtonNo, pButtonOk);
            }
        }

        // コンストラクタ
        private CfsMessageBox(string pButtonYes, string pButtonNo, string pButtonOk)
        {
            // Both dialogs are created on the calling thread, which becomes the thread their
            // Dispatcher checks against in every Show method.
            yesNoDialog = new ConfirmDialogYesNo();
            okDialog = new ConfirmDialogOK();
            SetButtonLabel(pButtonYes, pButtonNo, pButtonOk);
        }

        // ラベルセッター
        public static void SetButtonLabel(string pButtonYes, string pButtonNo, string pButtonOk)
        {
            // Being static, this can run before CreateInstance, but the constructor then
            // overwrites these values with its own arguments.
            buttonYes = pButtonYes;
            buttonNo = pButtonNo;
            buttonOk = pButtonOk;
        }

        // 質問ダイアログ
        public static MessageBoxResult ShowQuestion(string title, string msg, params object[] param)
        {
            // Stays None if the dialog itself returns None; the mapping at the end turns that into
            // No.
            MessageBoxResult result = MessageBoxResult.None;

            // スレッドがダイアログを作成したスレッドと同じスレッドかどうか確認
            if (yesNoDialog.Dispatcher.CheckAccess())
            {
                // このスレッドで作成されたオブジェクトなので、直接更新可能
                if (param == null || param.Length == 0)
                {
                    // With no format arguments msg is used verbatim, so braces in it are not
                    // parsed; with arguments, e.g. msg "{0} items" and param [3], the text becomes
                    // "3 items".
                    yesNoDialog.Message = msg;
                }
                else
                {
                    yesNoDialog.Message = string.Format(msg, param);
                }
                yesNoDialog.Title = title;
                yesNoDialog.Icon = SystemIcons.Question;
                // Captions are reapplied on every call because the dialog is a new object after
                // each show.
                yesNoDialog.buttonYes.Content = buttonYes;
                yesNoDialog.buttonNo.Content = buttonNo;
                result = yesNoDialog.ShowDialog();

                // YesNo Msgbox は各クラスで静的保持しているのでインスタンス再作成
                yesNoDialog = new ConfirmDialogYesNo();
            }
            else
            {
                // 作成したスレッドとは、別のスレッドのイベントから呼ばれている（＝異なるスレッドの場合）
                yesNoDialog.Dispatcher.Invoke(
                    (Action)(() =>
                    {
                        // Invoke runs this on the dialog's owning thread and waits, so result is
                        // assigned before the check below reads it, and the replacement dialog is
                        // created on that same owning thread.
                        if (param == null || param.Length == 0)
                        {
                            yesNoDialog.Message = msg;
                        }
                        else
                        {
                            yesNoDialog.Message = string.Format(msg, param);
                        }
                        yesNoDialog.Title = title;
                        yesNoDialog.Icon = SystemIcons.Question;
                        yesNoDialog.buttonYes.Content = buttonYes;
                        yesNoDialog.buttonNo.Content = buttonNo;
                        result = yesNoDialog.ShowDialog();

                        // YesNo Msgbox は各クラスで静的保持しているのでインスタンス再作成
                        yesNoDialog = new ConfirmDialogYesNo();
                    }
                    )
                );
            }

            // None, for a dialog closed without a choice, is reported as No; every other result
            // passes through unchanged, e.g. Yes stays Yes.
            if (result == MessageBoxResult.No || result == MessageBoxResult.None)
            {
                return MessageBoxResult.No;
            }

            return result;
        }


        // 情報ダイアログ
        public static void ShowInformation(string title, string msg, params object[] param)
        {
            // スレッドがダイアログを作成したスレッドと同じスレッドかどうか確認
            if (okDialog.Dispatcher.CheckAccess())
            {
                // このスレッドで作成されたオブジェクトなので、直接更新可能
                if (param == null || param.Length == 0)
                {
                    // Same message rule as ShowQuestion: string.Format is applied only when
                    // arguments are given.
                    okDialog.Message = msg;
                }
                else
                {
                    okDialog.Message = string.Format(msg, param);
                }
                okDialog.Title = title;
                // Information pairs its icon with the Asterisk system sound, while ShowWarning
                // uses Exclamation and ShowError uses Hand.
                okDialog.Icon = SystemIcons.Information;
                okDialog.buttonOk.Content = buttonOk;
                SystemSounds.Asterisk.Play();
                okDialog.ShowDialog();

                // OK Msgbox は各クラスで静的保持しているのでインスタンス再作成
                okDialog = new ConfirmDialogOK();
            }
            else
            {
                // 作成したスレッドとは、別のスレッドのイベントから呼ばれている（異なるスレッドの場合）
                okDialog.Dispatcher.Invoke(
                    (Action)(() =>
                    {
                        // Runs on the OK dialog's owning thread; Invoke waits for it, so the
                        // method returns only after this lambda has finished.
                        if (param == null || param.Length == 0)
                        {
                            okDialog.Message = msg;
                        }
                        else
                        {
                            okDialog.Message = string.Format(msg, param);
                        }
                        okDialog.Title = title;
                        okDialog.Icon = SystemIcons.Information;
                        okDialog.buttonOk.Content = buttonOk;
                        SystemSounds.Asterisk.Play();
                        okDialog.ShowDialog();

                        // OK Msgbox は各クラスで静的保持しているのでインスタンス再作成
                        okDialog = new ConfirmDialogOK();
                    }
                    )
                );
            }
        }


        // 警告ダイアログ
        public static void ShowWarning(string title, string msg, params object[] param)
        {
            // スレッドがダイアログを作成したスレッドと同じスレッドかどうか確認
            if (okDialog.Dispatcher.CheckAccess())
            {
                // このスレッドで作成されたオブジェクトなので、直接更新可能
                if (param == null || param.Length == 0)
                {
                    okDialog.Message = msg;
                }
                else
                {
                    okDialog.Message = string.Format(msg, param);
                }
                okDialog.Title = title;
                // Warning icon with the Exclamation sound; otherwise this matches ShowInformation
                // and uses the same okDialog.
                okDialog.Icon = SystemIcons.Warning;
                okDialog.buttonOk.Content = buttonOk;
                SystemSounds.Exclamation.Play();
                okDialog.ShowDialog();

                // OK Msgbox は各クラスで静的保持しているのでインスタンス再作成
                okDialog = new ConfirmDialogOK();
            }
            else
            {
                // 作成したスレッドとは、別のスレッドのイベントから呼ばれている（＝異なるスレッドの場合）
                okDialog.Dispatcher.Invoke(
                    (Action)(() =>
                    {
                        // Same cross-thread path as ShowInformation, differing only in icon and
                        // sound.
                        if (param == null || param.Length == 0)
                        {
                            okDialog.Message = msg;
                        }
                        else
                        {
                            okDialog.Message = string.Format(msg, param);
                        }
                        okDialog.Title = title;
                        okDialog.Icon = SystemIcons.Warning;
                        okDialog.buttonOk.Content = buttonOk;
                        SystemSounds.Exclamation.Play();
                        okDialog.ShowDialog();

                        // OK Msgbox は各クラスで静的保持しているのでインスタンス再作成
                        okDialog = new ConfirmDialogOK();
                    }
                    )
                );
            }
        }


        // エラーダイアログ
        public static void ShowError(string title, string msg, params object[] param)
        {
            // スレッドがダイアログを作成したスレッドと同じスレッドかどうか確認
            if (okDialog.Dispatcher.CheckAccess())
            {
                // このスレッドで作成されたオブジェクトなので、直接更新可能
                if (param == null || param.Length == 0)
                {
                    okDialog.Message = msg;
                }
                else
                {
                    okDialog.Message = string.Format(msg, param);
                }
                okDialog.Title = title;
                // Error icon with the Hand sound; the rest follows ShowInformation.
                okDialog.Icon = SystemIcons.Error;
                okDialog.buttonOk.Content = buttonOk;
                SystemSounds.Hand.Play();
                okDialog.ShowDialog();

                // OK Msgbox は各クラスで静的保持しているのでインスタンス再作成
                okDialog = new ConfirmDialogOK();
            }
            else
            {
                // 作成したスレッドとは、別のスレッドのイベントから呼ばれている（＝異なるスレッドの場合）
                okDialog.Dispatcher.Invoke(
                    (Action)(() =>
                    {
                        // Same cross-thread path as ShowInformation, differing only in icon and
                        // sound.
                        if (param == null || param.Length == 0)
                        {
                            okDialog.Message = msg;
                        }
                        else
                        {
                            okDialog.Message = string.Format(msg, param);
                        }
                        okDialog.Title = title;
                        okDialog.Icon = SystemIcons.Error;
                        okDialog.buttonOk.Content = buttonOk;
                        SystemSounds.Hand.Play();
                        okDialog.ShowDialog();

                        // OK Msgbox は各クラスで静的保持しているのでインスタンス再作成
                        okDialog = new ConfirmDialogOK();
                    }
                    )
                );
            }
        }
    }
}
