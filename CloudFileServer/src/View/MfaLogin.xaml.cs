/*
 * Handles the second login step for the user in the shared Global.LoginUser: it compares a typed
 * code with one generated from that user's two-factor secret, logs the success and moves on. A
 * match leads to one of two pages. An expired or invalid password opens the Password page, with
 * this page as its parent, and any other status opens Main. DoEvents runs around the click handler
 * so that the disabled page and the wait cursor are drawn before the check blocks the UI thread,
 * and the reset state is drawn afterwards.
 */
using System;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using CfsCommon.Data;
using CfsCommon.Lib;
using NorvaBex.Lib;
using NorvaBex.Lib.MessageBox;

namespace CloudFileServer.View
{
    /// <summary>
    /// MfaLogin.xaml の相互作用ロジック
    /// </summary>
    public partial class MfaLogin : Page
    {
        public MfaLogin()
        {
            this.InitializeComponent();

            // ビュー名を設定する。
            this.DataContext = new CommonView { Title = CloudFileServer.Properties.Resources.TitleMfaLogin };

            //タイトルの設定
            WindowTitle = Global.MakeWindowTitle(CloudFileServer.Properties.Resources.TitleMfaLogin);
        }

        //
        // Handles the Click event of the buttonConfirm control.
        //
        private void buttonConfirm_Click(object sender, RoutedEventArgs e)
        {
            // The page is disabled and the dispatcher flushed before the cursor changes, so the
            // disabled look is rendered before the code check runs.
            this.IsEnabled = false;
            DoEvents();
            this.Cursor = Cursors.Wait;
            try
            {
                // Times only the code check, stopping after a successful match; the success log
                // gets the elapsed time truncated to whole milliseconds, e.g. 12.7 ms is logged as
                // 12.
                System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
                sw.Start();

                // 入力チェック
                if (string.IsNullOrEmpty(textBoxAuthCode.Text))
                {
                    CfsMessageBox.ShowWarning(CloudFileServer.Properties.Resources.MsgBoxCaption, CloudFileServer.Properties.Resources.MsgNoAuthCode);
                    // Re-enabling here is repeated by the finally block, which runs on these early
                    // returns too.
                    this.IsEnabled = true;
                    textBoxAuthCode.Focus();
                    return;
                }

                // 認証コードが正しいかチェック
                string authCode = MultiFactorAuthenticator.DecryptSecretKeyToGenerateTOTP(Global.LoginUser.TwoFactorSecret);
                // String.Equals is an exact ordinal comparison, so a code typed with extra spaces
                // fails.
                if (!authCode.Equals(textBoxAuthCode.Text))
                {
                    CfsMessageBox.ShowWarning(CloudFileServer.Properties.Resources.MsgBoxCaption, CloudFileServer.Properties.Resources.MsgIncorrectAuthCode);
                    this.IsEnabled = true;
                    textBoxAuthCode.Focus();
                    return;
                }

                sw.Stop();

                // 二段階認証が成功した時をログに残す
                if (Global.IsBackupMode)
                {
                    // Backup mode writes to the backup operation log with its own operation code,
                    // and otherwise the normal operation log is used; both record success, the
                    // session id and the measured time.
                    Global.AddBackupOperationLog(Global.LoginUser.CompanyCode, Global.LoginUser.UserId, Global.LoginUser.UserName, true,
                        CloudFileServer.Data.logOperationErrorCode.Succeed, null, null, Global.LoginUser.SessionId,
                        CloudFileServer.Data.logBackupOperationOperationCode.TwoFactorAuthenticationSuccess, (int)sw.Elapsed.TotalMilliseconds);
                }
                else
                {
                    Global.AddOperationLog(Global.LoginUser.CompanyCode, Global.LoginUser.UserId, Global.LoginUser.UserName, true,
                        CloudFileServer.Data.logOperationErrorCode.Succeed, null, null, Global.LoginUser.SessionId,
                        CloudFileServer.Data.logOperationOperationCode.TwoFactorAuthenticationSuccess, (int)sw.Elapsed.TotalMilliseconds);
                }

                // パスワード要の場合(パスワードの有効期限切れもしくはパスワード誤り)
                if (Global.LoginUser.LoginStatusCode == LoginStatusCode.PasswordExpired)
                {
                    // パスワード変更
                    Page password = new Password(this, LoginStatusCode.PasswordExpired);
                    // Passing this page as parent makes Password go on to Main after a successful
                    // change instead of returning here.
                    this.NavigationService.Navigate(password);
                }
                else if (Global.LoginUser.LoginStatusCode == LoginStatusCode.InvalidPassword)
                {
                    // パスワード変更
                    Page password = new Password(this, LoginStatusCode.InvalidPassword);
                    this.NavigationService.Navigate(password);
                }
                else
                {
                    // メイン画面
                    Page main = new Main(this);
                    this.NavigationService.Navigate(main);
                }
            }
            finally
            {
                // Runs on every exit, including the validation returns and after Navigate; the
                // flush lets the cleared cursor be drawn before the page is enabled again.
                this.Cursor = null;
                DoEvents();
                this.IsEnabled = true;
            }
        }

        //-----------------------------------
        // Waitカーソル表示用
        //-----------------------------------
        private void DoEvents()
        {
            // Pushes a nested message loop that ends when the queued Background-priority callback
            // runs; Background is lower than Render, so pending layout and rendering are processed
            // first.
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(ExitFrames), frame);
            Dispatcher.PushFrame(frame);
        }//private void DoEvents()
        /// <summary>
        /// Clearing Continue makes the PushFrame call in DoEvents return.
        /// </summary>
        private object ExitFrames(object f)
        {
            ((DispatcherFrame)f).Continue = false;
            return null;
        }//private object ExitFrames(object f)

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Drops the newest back-stack entry so Back does not lead to the page shown before
            // this one.
            this.NavigationService.RemoveBackEntry();

            // ログイン情報を画面表示
            this.textBoxId.Text = Global.LoginUser.UserId;
            this.labelDescription.Text = CloudFileServer.Properties.Resources.LabelMfaLoginDescription;
            this.textBoxAuthCode.Focus();
        }
    }
}
