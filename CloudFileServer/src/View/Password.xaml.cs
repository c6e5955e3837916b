/*
 * Changes the login user's password after checking the old, new and confirmation entries, then
 * sends the change through AdminController. The constructor keeps the parent page and uses the
 * login status it was opened with to choose the explanatory message. After a successful change the
 * parent decides where to go next. A Login or MfaLogin parent leads to a new Main page with the
 * status reset to OK, and any other parent is navigated back to. Cancel navigates to the parent
 * without changes.
 */
using System;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using CfsCommon.Data;
using CfsCommon.Lib;
using NorvaBex.Lib;
using NorvaBex.Lib.MessageBox;

namespace CloudFileServer.View
{
    /// <summary>
    /// Password.xaml の相互作用ロジック
    /// </summary>
    public partial class Password : Page
    {
        // 親画面
        public Page ParentPage { get; set; }

        /// <summary>
        /// Created in the constructor and used only for the ChangePassword call.
        /// </summary>
        private Controller.AdminController controller;

        public Password(Page parentPage, LoginStatusCode loginStatusCode)
        {
            this.InitializeComponent();

            // ビュー名を設定する。
            this.DataContext = new CommonView { Title = CloudFileServer.Properties.Resources.TitlePassword };

            //タイトルの設定
            WindowTitle = Global.MakeWindowTitle(CloudFileServer.Properties.Resources.TitlePassword);
            // The host window's title is set directly only when it is a BaseWindow.
            if (Application.Current.MainWindow is BaseWindow)
            {
                Application.Current.MainWindow.Title = Global.MakeWindowTitle(CloudFileServer.Properties.Resources.TitlePassword);
            }

            ParentPage = parentPage;

            // 特別なデザインにする。
            if (ParentPage != null && ParentPage.GetType() == typeof(Login) && loginStatusCode == LoginStatusCode.PasswordExpired)
            {
                // Only a Login parent gets these status messages; an MfaLogin parent, which passes
                // the same statuses, leaves textBlockMessage unchanged.
                textBlockMessage.Text = CloudFileServer.Properties.Resources.MsgExpiredPassword;
            }
            else if (ParentPage != null && ParentPage.GetType() == typeof(Login) && loginStatusCode == LoginStatusCode.InvalidPassword)
            {
                textBlockMessage.Text = CloudFileServer.Properties.Resources.MsgInvalidPasswordPattern;
            }

            //コントローラクラスのインスタンス化
            controller = new Controller.AdminController();

            // ネットワークが(物理的に)オフラインの場合、メッセージを表示
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                // オフラインモード
                CfsMessageBox.ShowError(CloudFileServer.Properties.Resources.MsgBoxCaption, CloudFileServer.Properties.Resources.MsgNetworkUnavailable);
            }
        }

        //
        // Handles the Click event of the buttonCancel control.
        //
        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Goes back to whichever page opened this one, without changing anything.
            this.NavigationService.Navigate(ParentPage);
        }

        //
        // Handles the Click event of the buttonOk control.
        //
        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            // Collects every missing-field message so that one warning lists them all, e.g. empty
            // old and confirm boxes give MsgNoOldPassword, a newline, then
            // MsgNoNewPasswordConfirm.
            string strMessage = "";

            buttonOk.IsEnabled = false;
            try
            {
                if (string.IsNullOrEmpty(passwordBoxOldPassword.Password))
                {
                    strMessage += CloudFileServer.Properties.Resources.MsgNoOldPassword;
                    strMessage += "\n";
                }

                // 新しいパスワードが空の場合
                if (string.IsNullOrEmpty(passwordBoxNewPassword.Password))
                {
                    strMessage += CloudFileServer.Properties.Resources.MsgNoNewPassword;
                    strMessage += "\n";
                }

                if (string.IsNullOrEmpty(passwordBoxNewPasswordConfirm.Password))
                {
                    // This is the last possible message, so it gets no trailing newline.
                    strMessage += CloudFileServer.Properties.Resources.MsgNoNewPasswordConfirm;
                }

                // Any empty field stops here, so the comparison checks below never see empty
                // input.
                if (!string.IsNullOrEmpty(strMessage))
                {
                    CfsMessageBox.ShowWarning(CloudFileServer.Properties.Resources.MsgBoxCaption, strMessage);
                    return;
                }

                // パスワードと確認用のパスワードの一致チェック
                if (!passwordBoxNewPassword.Password.Equals(passwordBoxNewPasswordConfirm.Password))
                {
                    CfsMessageBox.ShowWarning(CloudFileServer.Properties.Resources.MsgBoxCaption, CloudFileServer.Properties.Resources.MsgNoMatchNewPassword);
                    return;
                }

                // 古いパスワードと新しいパスワードのチェック
                if (passwordBoxOldPassword.Password.Equals(passwordBoxNewPassword.Password))
                {
                    CfsMessageBox.ShowWarning(CloudFileServer.Properties.Resources.MsgBoxCaption, CloudFileServer.Properties.Resources.MsgSameOldAndNewPassword);
                    return;
                }

                // 新しいパスワードがログインIDと同じ
                if (string.Compare(passwordBoxNewPassword.Password, Global.LoginUser.UserId, true) == 0)
                {
                    // The comparison ignores case, so with user ID abc the password ABC is
                    // rejected as well.
                    CfsMessageBox.ShowWarning(CloudFileServer.Properties.Resources.MsgBoxCaption, CloudFileServer.Properties.Resources.MsgSameNewPasswordAndUserId);
                    return;
                }

                // 新しいパスワードがパターンに一致しているか
                // 利用企業個別管理テーブルから取得したパスワードチェックパターンに応じてロジックを変更
                string pattern = "";
                string message;

                // A PasswordCheckPattern of 0 selects settings pattern 1 and its message; every
                // other value falls to pattern 2.
                switch (Global.LoginUser.PasswordCheckPattern)
                {
                    case 0:
                        pattern = Properties.Settings.Default.PasswordRegexPattern1;
                        message = CloudFileServer.Properties.Resources.MsgInvalidPasswordPattern1;
                        break;

                    default:
                        //defaultパターン
                        pattern = Properties.Settings.Default.PasswordRegexPattern2;
                        message = CloudFileServer.Properties.Resources.MsgInvalidPasswordPattern2;
                        break;
                }

                // Regex.IsMatch accepts a match anywhere in the password unless the configured
                // pattern anchors itself.
                if (!Regex.IsMatch(passwordBoxNewPassword.Password, pattern))
                {
                    CfsMessageBox.ShowWarning(CloudFileServer.Properties.Resources.MsgBoxCaption, message);
                    return;
                }

                //パスワードの変更
                bool result = controller.ChangePassword(Global.LoginUser.CompanyCode, Global.LoginUser.UserId, passwordBoxOldPassword.Password, passwordBoxNewPassword.Password);

                // A false result is always reported as a wrong old password; no other cause is
                // told apart here.
                if (!result)
                {
                    CfsMessageBox.ShowWarning(CloudFileServer.Properties.Resources.MsgBoxCaption, CloudFileServer.Properties.Resources.MsgNoMatchOldPassword);
                    return;
                }

                CfsMessageBox.ShowInformation(CloudFileServer.Properties.Resources.MsgBoxCaption, CloudFileServer.Properties.Resources.MsgEndChangePassword);

                // 親のページによって戻り先調整
                if (ParentPage != null && (ParentPage.GetType() == typeof(Login) || ParentPage.GetType() == typeof(MfaLogin)))
                {
                    // Login,MfaLoginからの遷移時はMain画面にログイン
                    Global.LoginUser.LoginStatusCode = LoginStatusCode.OK;
                    // Main receives the login page that opened this one as its parent, not this
                    // page.
                    this.NavigationService.Navigate(new Main(ParentPage));
                }
                else
                {
                    this.NavigationService.Navigate(ParentPage);
                }
            }
            finally
            {
                // Runs after every return above, so the button is usable again after each warning
                // and after navigation.
                buttonOk.IsEnabled = true;
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            NavigationService.RemoveBackEntry();
        }

        private void passwordBoxOldPassword_Loaded(object sender, RoutedEventArgs e)
        {
            // Puts the caret in the first field once it exists.
            passwordBoxOldPassword.Focus();
        }
    }
}
