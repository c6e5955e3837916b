using System;
using System.Drawing;
using System.Media;
using System.Windows;

namespace NorvaBex.Lib.MessageBox
{
    /// <summary>
    /// Static dialog helper. CreateInstance must be called once, on the UI thread, before any Show
    /// method, because the dialogs and button labels are set up there and the Show methods use them
    /// without a null check.
    /// </summary>
    public class CfsMessageBox
    {

        // ボタン名、シングルトン
        static CfsMessageBox instance = null;
        static ConfirmDialogYesNo digyesno = null;
        static ConfirmDialogOK dig = null;
        static string buttonYes;
        static string buttonNo;
        static string buttonOk;

        // シングルトン
        public static void CreateInstance(string pButtonYes, string pButtonNo, string pButtonOk)
        {
            // Later calls are ignored, so the dialogs stay bound to the thread of the first call;
            // use SetButtonLabel to change labels afterwards.
            if (instance == null)
            {
                instance = new CfsMessageBox(pButtonYes, pButtonNo, pButtonOk);
            }
        }

        // コンストラクタ
        private CfsMessageBox(string pButtonYes, string pButtonNo, string pButtonOk)
        {
            // The dialogs are created here, so their Dispatcher is the calling thread's, and all
            // later Show calls are marshalled to that thread.
            digyesno = new ConfirmDialogYesNo();
            dig = new ConfirmDialogOK();
            SetButtonLabel(pButtonYes, pButtonNo, pButtonOk);
        }

        // ラベルセッター
        public static void SetButtonLabel(string pButtonYes, string pButtonNo, string pButtonOk)
        {
            // Labels are read at each Show call, so a change takes effect for the next dialog
            // shown.
            buttonYes = pButtonYes;
            buttonNo = pButtonNo;
            buttonOk = pButtonOk;
        }

        // 質問ダイアログ
        public static MessageBoxResult ShowQuestion(string title, string msg, params object[] param)
        {
            // Stays None if the dialog closes without a choice, which is then reported as No.
            MessageBoxResult result = MessageBoxResult.None;

            // スレッドがダイアログを作成したスレッドと同じスレッドかどうか確認
            if (digyesno.Dispatcher.CheckAccess())
            {
                // このスレッドで作成されたオブジェクトなので、直接更新可能
                if (param == null || param.Length == 0)
                {
                    // With no params the message is shown as is, so braces in it are not treated
                    // as format items.
                    digyesno.Message = msg;
                }
                else
                {
                    digyesno.Message = string.Format(msg, param);
                }
                digyesno.Title = title;
                digyesno.Icon = SystemIcons.Question;
                digyesno.buttonYes.Content = buttonYes;
                digyesno.buttonNo.Content = buttonNo;
                // ShowDialog blocks this thread until the user closes the dialog.
                result = digyesno.ShowDialog();

                // YesNo Msgbox は各クラスで静的保持しているのでインスタンス再作成
                digyesno = new ConfirmDialogYesNo();
            }
            else
            {
                // 作成したスレッドとは、別のスレッドのイベントから呼ばれている（＝異なるスレッドの場合）
                digyesno.Dispatcher.Invoke(
                    (Action)(() =>
                    {
                        if (param == null || param.Length == 0)
                        {
                            digyesno.Message = msg;
                        }
                        else
                        {
                            digyesno.Message = string.Format(msg, param);
                        }
                        digyesno.Title = title;
                        digyesno.Icon = SystemIcons.Question;
                        digyesno.buttonYes.Content = buttonYes;
                        digyesno.buttonNo.Content = buttonNo;
                        result = digyesno.ShowDialog();

                        // YesNo Msgbox は各クラスで静的保持しているのでインスタンス再作成
                        digyesno = new ConfirmDialogYesNo();
                    }
                    )
                );
            }

            // Closing via the title bar or Escape yields None; callers only ever see Yes or No.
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
            if (dig.Dispatcher.CheckAccess())
            {
                // このスレッドで作成されたオブジェクトなので、直接更新可能
                if (param == null || param.Length == 0)
                {
                    // Same unformatted path as ShowQuestion, so a plain message with braces is
                    // safe.
                    dig.Message = msg;
                }
                else
                {
                    dig.Message = string.Format(msg, param);
                }
                dig.Title = title;
                dig.Icon = SystemIcons.Information;
                dig.buttonOk.Content = buttonOk;
                // The sound plays before ShowDialog because ShowDialog blocks until the dialog
                // closes.
                SystemSounds.Asterisk.Play();
                dig.ShowDialog();

                // OK Msgbox は各クラスで静的保持しているのでインスタンス再作成
                dig = new ConfirmDialogOK();
            }
            else
            {
                // 作成したスレッドとは、別のスレッドのイベントから呼ばれている（異なるスレッドの場合）
                dig.Dispatcher.Invoke(
                    (Action)(() =>
                    {
                        if (param == null || param.Length == 0)
                        {
                            dig.Message = msg;
                        }
                        else
                        {
                            dig.Message = string.Format(msg, param);
                        }
                        dig.Title = title;
                        dig.Icon = SystemIcons.Information;
                        dig.buttonOk.Content = buttonOk;
                        SystemSounds.Asterisk.Play();
                        dig.ShowDialog();

                        // OK Msgbox は各クラスで静的保持しているのでインスタンス再作成
                        dig = new ConfirmDialogOK();
                    }
                    )
                );
            }
        }


        // 警告ダイアログ
        public static void ShowWarning(string title, string msg, params object[] param)
        {
            // スレッドがダイアログを作成したスレッドと同じスレッドかどうか確認
            if (dig.Dispatcher.CheckAccess())
            {
                // このスレッドで作成されたオブジェクトなので、直接更新可能
                if (param == null || param.Length == 0)
                {
                    dig.Message = msg;
                }
                else
                {
                    dig.Message = string.Format(msg, param);
                }
                dig.Title = title;
                dig.Icon = SystemIcons.Warning;
                dig.buttonOk.Content = buttonOk;
                // Exclamation sound matches the warning icon; ShowError uses Hand.
                SystemSounds.Exclamation.Play();
                dig.ShowDialog();

                // OK Msgbox は各クラスで静的保持しているのでインスタンス再作成
                dig = new ConfirmDialogOK();
            }
            else
            {
                // 作成したスレッドとは、別のスレッドのイベントから呼ばれている（＝異なるスレッドの場合）
                dig.Dispatcher.Invoke(
                    (Action)(() =>
                    {
                        if (param == null || param.Length == 0)
                        {
                            dig.Message = msg;
                        }
                        else
                        {
                            dig.Message = string.Format(msg, param);
                        }
                        dig.Title = title;
                        dig.Icon = SystemIcons.Warning;
                        dig.buttonOk.Content = buttonOk;
                        SystemSounds.Exclamation.Play();
                        dig.ShowDialog();

                        // OK Msgbox は各クラスで静的保持しているのでインスタンス再作成
                        dig = new ConfirmDialogOK();
                    }
                    )
                );
            }
        }


        // エラーダイアログ
        public static void ShowError(string title, string msg, params object[] param)
        {
            // スレッドがダイアログを作成したスレッドと同じスレッドかどうか確認
            if (dig.Dispatcher.CheckAccess())
            {
                // このスレッドで作成されたオブジェクトなので、直接更新可能
                if (param == null || param.Length == 0)
                {
                    dig.Message = msg;
                }
                else
                {
                    dig.Message = string.Format(msg, param);
                }
                dig.Title = title;
                dig.Icon = SystemIcons.Error;
                dig.buttonOk.Content = buttonOk;
                // Hand is the system sound for errors, matching the error icon.
                SystemSounds.Hand.Play();
                dig.ShowDialog();

                // OK Msgbox は各クラスで静的保持しているのでインスタンス再作成
                dig = new ConfirmDialogOK();
            }
            else
            {
                // 作成したスレッドとは、別のスレッドのイベントから呼ばれている（＝異なるスレッドの場合）
                dig.Dispatcher.Invoke(
                    (Action)(() =>
                    {
                        if (param == null || param.Length == 0)
                        {
                            dig.Message = msg;
                        }
                        else
                        {
                            dig.Message = string.Format(msg, param);
                        }
                        dig.Title = title;
                        dig.Icon = SystemIcons.Error;
                        dig.buttonOk.Content = buttonOk;
                        SystemSounds.Hand.Play();
                        dig.ShowDialog();

                        // OK Msgbox は各クラスで静的保持しているのでインスタンス再作成
                        dig = new ConfirmDialogOK();
                    }
                    )
                );
            }
        }
    }
}
