/*
 * Application-level lifecycle and error handling for a WPF application. Startup sets the TLS
 * protocol, shutdown mode, start page, global flags and the message box strings, then hooks the
 * AppDomain unhandled-exception event. Exit and the header logout link both save pending export
 * data when an export XML is loaded, then log out through LoginController. Both
 * unhandled-exception handlers pass the error to HandleException. It either works out proxy
 * credentials by probing the version-check service, or logs the error and shows a message that
 * depends on backup mode. The header Loaded handlers swap images by culture and by
 * Global.IsBackupMode.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Text;
using System.Deployment.Application;
using System.Data.Services.Client;
using System.ServiceModel;
using System.Net;
using System.Net.NetworkInformation;

using CloudFileServer.Data;
using CloudFileServer.Controller;
using CloudFileServer.Lib.Logger;
using CloudFileServer.View;
using CloudFileServer.Export;
using CloudFileServer.Main.Service;

using NorvaBex.Lib.MessageBox;
using NorvaBex.Lib.Proxy;

namespace CloudFileServer
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // Set before any web or WCF call is made, so later service connections negotiate TLS
            // 1.2 only.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
            System.Windows.Application.Current.ShutdownMode = System.Windows.ShutdownMode.OnMainWindowClose;
            //起動エリアのURLを指定
            StartupUri = new Uri("view/BaseWindow.xaml", UriKind.Relative);

            //バックアップモード設定
            Global.IsBackupMode = false;

            // ローカルログ出力フラグ
            Global.IsOutputLocalLog = true;

            //MessageBoxインスタンス
            CfsMessageBox.CreateInstance(CloudFileServer.Properties.Resources.ButtonYes, CloudFileServer.Properties.Resources.ButtonNo, CloudFileServer.Properties.Resources.ButtonOk);

            // Catches exceptions from any thread in the AppDomain, not just the UI dispatcher;
            // registered before base.OnStartup so errors raised while the start page loads are
            // caught too.
            System.Threading.Thread.GetDomain().UnhandledException += new UnhandledExceptionEventHandler(Application_UnhandledException);

            // ローカルログ出力（アプリケーション起動）
            Logger.LogToLocal("XBAP起動");

            // Called last so the global flags and message box instance exist before the window
            // named in StartupUri is created.
            base.OnStartup(e);
        }

        /// <summary>
        /// Exit runs three independent checks in order: save unsaved export data, warn if work was
        /// in progress, then log out while the session still exists.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            // 未反映のデータがあれば退避する
            if (Global.IsXmlLoaded && !Global.IsXmlSaved)
            {
                // processing.xml保存
                Global.SaveExportData();
            }

            // The warning uses DefaultDesktopOnly because the main window may already be gone by
            // the time OnExit runs.
            if (Global.IsProcessing)
            {
                // ローカルログ出力（プロセス不正終了）
                Logger.LogToLocal("何か処理中にプロセス終了！（OnExit）");

                System.Windows.MessageBox.Show(CloudFileServer.Properties.Resources.MsgCloseBrowser,
                                               CloudFileServer.Properties.Resources.MsgBoxCaption,
                                               MessageBoxButton.OK,
                                               MessageBoxImage.Warning,
                                               MessageBoxResult.Yes,
                                               MessageBoxOptions.DefaultDesktopOnly);
            }

            // Logout only runs when a user is still held in Global, so a session already closed
            // through the logout link is not logged out twice.
            if (Global.LoginUser != null)
            {
                LoginController login = new LoginController();
                login.Logout();
            }
        }

        /// <summary>
        /// （ヘッダー部：ログアウトリンク）Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void linkLogout_Click(object sender, RoutedEventArgs e)
        {
            // The first entry found running or checking decides which message is shown, and the
            // handler returns without logging out; every entry must be idle to get past the loop.
            foreach (ExportData data in Global.ExportDataList)
            {
                // ExportStatus.Ruuning is the running state as the enum spells it.
                if (data.ExportStatus == ExportStatus.Ruuning)
                {
                    StringBuilder message = new StringBuilder();
                    message.AppendLine("エクスポートが実行中のため、終了できません。");
                    message.AppendLine("終了の前に停止してください。");

                    System.Windows.MessageBox.Show(message.ToString(), CloudFileServer.Properties.Resources.MsgBoxCaption, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                else if (data.ExportStatus == ExportStatus.Checking)
                {
                    StringBuilder message = new StringBuilder();
                    message.AppendLine("差分・更新チェックが実行中のため、終了できません。");
                    message.AppendLine("終了の前に停止してください。");

                    System.Windows.MessageBox.Show(message.ToString(), CloudFileServer.Properties.Resources.MsgBoxCaption, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }

            // SSO users get no return to the login page: the session is closed and the whole
            // application shuts down.
            if (Global.IsSso)
            {
                // SSOユーザの場合はログアウトしてアプリケーションを終了する
                // SSOユーザはログアウトボタンを押下しても
                // パラメータでログインユーザーが渡されてくるので
                // 確認ダイアログでユーザー情報が参照できない

                LoginController login = new LoginController();
                login.Logout();

                // With ShutdownMode.OnMainWindowClose set at startup, this explicit Shutdown still
                // ends the application directly.
                System.Windows.Application.Current.Shutdown();
            }
            else
            {
                //エクスポートデータ退避
                if (Global.IsXmlLoaded)
                {
                    // Unlike OnExit, this saves whenever the XML is loaded, whether or not
                    // Global.IsXmlSaved is set.
                    Global.SaveExportData();
                }

                LoginController login = new LoginController();
                login.Logout();

                // The sender must be an element hosted in a navigation container, because its
                // NavigationService is used to reach the login page.
                DependencyObject obj = sender as DependencyObject;

                // NavigationServiceを取得
                NavigationService navigation = NavigationService.GetNavigationService(obj);

                navigation.Navigate(new Login());
            }
        }

        /// <summary>
        ///  UnhandledExceptionイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Application_DispatcherUnhandledException(object sender,
            System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // The exception is marked handled before processing, so the dispatcher keeps running
            // even if HandleException returns early.
            try
            {
                e.Handled = true;

                HandleException(sender, e.Exception);
            }
            catch (Exception)
            {
                // 上記処理中にエラーが発生した場合は、バックアップモードならば処理を正常に戻す。
                // バックアップモードでない場合はアプリケーションが閉じられる。
                if (Global.IsBackupMode)
                {
                    // The process survives a failure inside the handler only in backup mode with
                    // no backup generation selected; every other case ends with exit code -1.
                    if (Global.SelectedBackupGenerationInfo == null)
                    {
                        return;
                    }
                }
                Environment.Exit(-1);
            }
        }

        /// <summary>
        ///  UnhandledExceptionイベント(Appドメイン上のエラーハンドラー)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Application_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                // ExceptionObject is typed as object, so ex is null when a non-Exception object
                // was thrown.
                System.Exception ex = e.ExceptionObject as Exception;

                HandleException(sender, ex);
            }
            catch (Exception)
            {
                // 上記処理中にエラーが発生した場合は、バックアップモードならば処理を正常に戻す。
                // バックアップモードでない場合はアプリケーションが閉じられる。
                if (Global.IsBackupMode)
                {
                    // Same survival rule as the dispatcher handler: only backup mode with no
                    // selected generation avoids Environment.Exit.
                    if (Global.SelectedBackupGenerationInfo == null)
                    {
                        return;
                    }
                }
                Environment.Exit(-1);
            }
        }

        /// <summary>
        /// 例外処理の分離
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ex"></param>
        private void HandleException(object sender, Exception ex)
        {
            //ログインから抜けた場合はアラートは出さない。
            bool IsAlreadyLogouted = ex is AlreadyLogoutedException;

            // プロキシ認証チェック
            if(ProxyAuthentication.IsProxyAuthenticationRequired(ex))
            {
                // プロキシサーバ認証が必要な例外
                bool isSetDefaultNetworkCredentials = true;
                // Both flags start true and turn false only when a probe call fails again with a
                // proxy-authentication error; a success or any other error leaves the credential
                // type counted as working.
                bool isSetDefaultCredentials = true;

                // 1.標準資格情報を設定
                System.Net.WebRequest.DefaultWebProxy.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                try
                {
                    // GetUserVersion serves only as a probe request through the default proxy; its
                    // result is not used.
                    CloudFileServer.VersionCheckServiceWeb.VersionCheckServiceClient client
                        = CloudFileServer.Lib.WcfServiceClientCreator.GetInstance().CreateVersionCheckServiceClient();
                    string userVersion = client.GetUserVersion();
                }
                catch (Exception exDefaultNetworkCredentials)
                {
                    // プロキシサーバ認証が必要な場合
                    if (ProxyAuthentication.IsProxyAuthenticationRequired(exDefaultNetworkCredentials))
                    {
                        isSetDefaultNetworkCredentials = false;
                    }
                }

                // 2.既定の資格情報を設定
                if(!isSetDefaultNetworkCredentials)
                {
                    // Second attempt, reached only when the network credentials were rejected by
                    // the proxy.
                    System.Net.WebRequest.DefaultWebProxy.Credentials = System.Net.CredentialCache.DefaultCredentials;
                    try
                    {
                        CloudFileServer.VersionCheckServiceWeb.VersionCheckServiceClient client
                            = CloudFileServer.Lib.WcfServiceClientCreator.GetInstance().CreateVersionCheckServiceClient();
                        string userVersion = client.GetUserVersion();
                    }
                    catch (Exception exCredentials)
                    {
                        // プロキシサーバ認証が必要な場合
                        if (ProxyAuthentication.IsProxyAuthenticationRequired(exCredentials))
                        {
                            isSetDefaultCredentials = false;
                        }
                    }
                }

                // 3.ダイアログで指定したユーザ名・パスワードを設定
                if (!isSetDefaultNetworkCredentials && !isSetDefaultCredentials)
                {
                    // ダイアログを表示
                    ProxyCredentialsDialog dialog = new ProxyCredentialsDialog();
                    // The dialog is modal to the main window; all its text comes from the
                    // resources.
                    dialog.Owner = System.Windows.Application.Current.MainWindow;
                    dialog.Title = CloudFileServer.Properties.Resources.MsgBoxCaption;
                    dialog.Message = CloudFileServer.Properties.Resources.MsgProxyAuthenticationOnProxyCredentialsDialog;
                    dialog.UserNameLabelContent = CloudFileServer.Properties.Resources.LabelUserNameOnProxyCredentialsDialog;
                    dialog.PasswordLabelContent = CloudFileServer.Properties.Resources.LabelPasswordOnProxyCredentialsDialog;
                    dialog.OkButtonContent = CloudFileServer.Properties.Resources.ButtonOkOnProxyCredentialsDialog;
                    dialog.CancelButtonContent = CloudFileServer.Properties.Resources.ButtonCancelOnProxyCredentialsDialog;

                    // If the dialog is cancelled, no credentials are applied and no credential
                    // type is saved.
                    if (dialog.ShowDialog() == true)
                    {
                        // The password is stored in settings only in encrypted form, and the
                        // credential type is recorded so that later code can pick the same method
                        // again.
                        ProxyAuthentication.SetProxyCredentials(dialog.UserName, dialog.Password);
                        CloudFileServer.Properties.Settings.Default.UserNameForProxy = dialog.UserName;
                        CloudFileServer.Properties.Settings.Default.PasswordForProxy =
                            CfsCommon.Lib.StringEncryptor.EncryptString(dialog.Password);

                        //ユーザ名、パスワード認証
                        CloudFileServer.Properties.Settings.Default.ProxyCredentialType
                            = (int)ProxyAuthentication.CredentialType.UsernamePassword;

                        CloudFileServer.Properties.Settings.Default.Save();
                    }
                }

                // These branches are exclusive with the dialog path: with both flags false, only
                // the dialog branch can save a setting.
                if (isSetDefaultNetworkCredentials)
                {
                    //ネットワークアカウント認証
                    CloudFileServer.Properties.Settings.Default.ProxyCredentialType
                        = (int)ProxyAuthentication.CredentialType.NetworkAccount;

                    CloudFileServer.Properties.Settings.Default.Save();
                }
                else if (isSetDefaultCredentials)
                {
                    //既定の認証情報
                    CloudFileServer.Properties.Settings.Default.ProxyCredentialType
                        = (int)ProxyAuthentication.CredentialType.DefaultCredential;

                    CloudFileServer.Properties.Settings.Default.Save();
                }
            }
            else if (NetworkInterface.GetIsNetworkAvailable())
            {
                //**** スタックトレースによる処理の抑止 ****

                // 会社情報の容量更新時にIISプロセスが再起動した場合は、サービスクラスが見つからないエラーとなるが、
                // 裏で再実行が行われる為、スルーする
                if (ex.StackTrace.Contains("CloudFileServer.Main.Service.MainService.UpdateSize(String companyCode)"))
                {
                    // Matching the stack trace text skips logging and the dialog entirely, because
                    // the failed size update is retried in the background.
                    return;
                }

                // The error is logged even for AlreadyLogoutedException; only the dialog below is
                // suppressed for it.
                Logger.SendErrorLog(ex, "**** 集約エラーハンドラ ****");
                string message = null;
                if (Global.IsBackupMode)
                {
                    // In backup mode a failure may mean the selected storage account has lost its
                    // backup generations, so the server is asked before a message is chosen.
                    CabinetOperationServiceWeb.CabinetOperationServiceClient client
                        = Lib.WcfServiceClientCreator.GetInstance().CreateCabinetOperationServiceClient();

                    //ストレージサーバからバックアップ世代情報が削除されていないかチェック
                    if (!client.IsAvailableBackupStorage(
                                Global.SelectedBackupGenerationStorageAccountName))
                    {
                        // 選択されていたストレージサーバのバックアップ世代情報が削除されていた場合はグローバル情報を更新

                        // 選択場所の一覧を削除
                        Global.BackupGenerationInfos = Global.BackupGenerationInfos.Where(
                                                            item =>
                                                                item.AccountName !=
                                                                CfsCommon.Lib.StringEncryptor.EncryptString(
                                                                    Global.SelectedBackupGenerationStorageAccountName)
                        ).ToList();
                        // Clearing the selection also changes the exception handlers above: with
                        // backup mode on and no selection, a later failure inside HandleException
                        // no longer exits the process.
                        Global.SelectedBackupGenerationInfo = null;

                        // 選択していたストレージサーバのバックアップ世代情報が削除された旨のメッセージを表示
                        message = CloudFileServer.Properties.Resources.MsgErrorSelectedBackupGenerationStorageIsNotAvailable;
                    }
                    else
                    {
                        // Storage is still available, so the failure is reported with the generic
                        // error message.
                        message = CloudFileServer.Properties.Resources.MsgError;
                    }
                }
                else
                {
                    message = CloudFileServer.Properties.Resources.MsgError;
                }

                // Every path from the network-available branch down to here has a message set; it
                // is shown only when the exception is not the already-logged-out kind.
                if (!IsAlreadyLogouted)
                {
                    CfsMessageBox.ShowError(CloudFileServer.Properties.Resources.MsgBoxCaption, message);
                }
            }
            else
            {
                // ネットワークOFFの時はエラーダイアログを出さない
            }
        }

        /// <summary>
        /// ヘッダ画像読み込み時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imageHeader_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // The sender is assumed to be the header Image this handler is attached to.
            Image image = sender as Image;

            // 日本語の画像
            if (System.Threading.Thread.CurrentThread.CurrentCulture.Name == "ja-JP")
            {
                // Culture is read from the current thread, so any culture other than ja-JP, not
                // only English, gets the English images.
                if (Global.IsBackupMode)
                {
                    image.Source = new BitmapImage(new Uri("pack://application:,,/Images/header_backup.png"));
                    // Width is fixed to 295 for every image except the Japanese normal header,
                    // which keeps the width declared in XAML.
                    image.Width = 295;
                }
                else
                {
                    image.Source = new BitmapImage(new Uri("pack://application:,,/Images/header.png"));
                }
            }
            else
            {
                // 英語の画像と長さ
                if (Global.IsBackupMode)
                {
                    image.Source = new BitmapImage(new Uri("pack://application:,,/Images/header_backup_en.png"));
                    image.Width = 295;
                }
                else
                {
                    image.Source = new BitmapImage(new Uri("pack://application:,,/Images/header_en.png"));
                    image.Width = 295;
                }
            }
        }

        private void StackPanelHeader_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // In normal mode the StackPanel keeps its XAML background; only backup mode sets the
            // image brush.
            if (Global.IsBackupMode)
            {
                StackPanel stackPanel = sender as StackPanel;
                ImageBrush brush = new ImageBrush();
                brush.ImageSource = new BitmapImage(new Uri("pack://application:,,/Images/header_backup_base.png"));
                stackPanel.Background = brush;
            }
        }

        private void imageHeaderLogo_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Only the backup logo is set here; in normal mode the logo declared in XAML stays.
            if (Global.IsBackupMode)
            {
                Image image = sender as Image;
                image.Source = new BitmapImage(new Uri("pack://application:,,/Images/header_backup_f_logo.png"));
            }
        }

    }
}
