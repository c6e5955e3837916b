/*
 * Runs the sign-in page of a WPF client. It takes a server address, user ID and password, checks
 * for a newer deployed version, and authenticates through a WCF auth service in either normal or
 * backup mode. On success it fills the shared Global state, saves the server address and moves to
 * the password-change, main or one-time-password page. The constructor builds the encrypted MAC
 * address list once, and every login click reuses it. Two fields carry failed attempts across
 * clicks so the page can ask the server to lock an account. The mode radio buttons write
 * Global.IsBackupMode, which the login click reads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using CfsCommon.Data;
using CfsCommon.Lib;
using CfsUserEntity;
using NorvaBex.Lib.MessageBox;
using NorvaBex.Lib.Proxy;
using CloudFileServer.AzureStorage;
using CloudFileServer.AzureStorage.TableStorage;
using CloudFileServer.CabinetAuthServiceWeb;
using CloudFileServer.CabinetOperationServiceWeb;
using CloudFileServer.Data;
using CloudFileServer.Lib;
using CloudFileServer.Lib.Logger;
using CloudFileServer.Properties;
using CloudFileServer.VersionCheckServiceWeb;

namespace CloudFileServer.View
{
    /// <summary>
    ///     Login.xaml の相互作用ロジック
    /// </summary>
    public partial class Login
    {
        /// <summary>
        /// Auth service client, replaced on every login click after the existing clients are
        /// cleared; it is kept in a field so the failure branch can reuse it for LockAccount.
        /// </summary>
        private CabinetAuthServiceClient svcClient = null;
        /// <summary>
        /// Operation service client, created only after a successful login; it is used to read the
        /// server's UTC time.
        /// </summary>
        private CabinetOperationServiceClient client = null;
        /// <summary>
        /// Encrypted, upper-cased MAC addresses of the local network interfaces, sent with every
        /// login call; the list stays null when the constructor finds no network.
        /// </summary>
        private List<string> macAddresses = null;
        /// <summary>
        /// Number of consecutive ID-or-password failures for lastAuthenticateUserId; it is compared
        /// with the server's AccountLockCount to decide when to lock the account.
        /// </summary>
        private int continuationFailedByAuthenticationCount = 0;
        /// <summary>
        /// User ID that the failure count belongs to; null means no failure run is being tracked.
        /// </summary>
        private string lastAuthenticateUserId = null;
        /// <summary>
        /// Whether the option rows (mode and language) are expanded; buttonOption_Click toggles it,
        /// and the language handler reads it to pick the option button's caption.
        /// </summary>
        private bool isOptionOpen = false;

        public Login()
        {
            this.InitializeComponent();
            // The CommonView carries the page title for bindings, and the window title is built
            // separately through Global.MakeWindowTitle.
            this.DataContext = new CommonView() { Title = Properties.Resources.TitleLogin };
            this.WindowTitle = Global.MakeWindowTitle(Properties.Resources.TitleLogin);

            // 339 is the collapsed grid height that buttonOption_Click also restores; 407 is the
            // expanded one.
            this.gridLogin.Height = 339;
            this.imageBrushBackground.ImageSource = new BitmapImage(new Uri("pack://application:,,/Images/cfs_tool_ja.png"));

            // With no network available, only the error is shown, and macAddresses and the
            // language and mode controls are left unset.
            if (!System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
            {
                CfsMessageBox.ShowError(Properties.Resources.MsgBoxCaption, Properties.Resources.MsgNetworkUnavailable);
            }
            else
            {
                // mac address
                macAddresses = new List<string>();
                // Each interface's physical address is taken as a hex string without separators,
                // so interfaces with no address give an empty string and are skipped.
                foreach (System.Net.NetworkInformation.NetworkInterface nic in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
                {
                    string macAddress = nic.GetPhysicalAddress().ToString();
                    // Besides empty addresses, one fixed address string is excluded from the list;
                    // all other values are upper-cased and then encrypted before they are stored.
                    if (macAddress != string.Empty && !macAddress.Equals("00000000000000E0"))
                    {
                        macAddresses.Add(StringEncryptor.EncryptString(macAddress.ToUpper()));
                    }
                }

                // mode
                if (this.isOptionOpen)
                {
                    this.labelMode.Visibility = Visibility.Visible;
                    this.radioButtonModeNormal.Visibility = Visibility.Visible;
                    this.radioButtonModeBackup.Visibility = Visibility.Visible;
                    this.labelLanguage.Visibility = Visibility.Visible;
                    this.comboBoxLanguage.Visibility = Visibility.Visible;
                    this.buttonOption.Content = CloudFileServer.Properties.Resources.ButtonOptionClose;
                    // Rows 6 and 7 of the login grid hold the mode and language controls; a
                    // MaxHeight of 30 shows them and 0 collapses them, so the grid height and the
                    // visibility flags must change together with these rows.
                    this.gridLogin.RowDefinitions[6].MaxHeight = 30;
                    this.gridLogin.RowDefinitions[7].MaxHeight = 30;
                }
                else
                {
                    this.labelMode.Visibility = Visibility.Hidden;
                    this.radioButtonModeNormal.Visibility = Visibility.Hidden;
                    this.radioButtonModeBackup.Visibility = Visibility.Hidden;
                    this.labelLanguage.Visibility = Visibility.Hidden;
                    this.comboBoxLanguage.Visibility = Visibility.Hidden;
                    this.buttonOption.Content = CloudFileServer.Properties.Resources.ButtonOptionOpen;
                    this.gridLogin.RowDefinitions[6].MaxHeight = 0;
                    this.gridLogin.RowDefinitions[7].MaxHeight = 0;
                }

                // The item strings "English" and "Japanese" are compared literally in the login,
                // language and option handlers, so renaming them here would break those checks.
                List<string> languageList = new List<string> { "English", "Japanese" };
                this.comboBoxLanguage.ItemsSource = languageList;

                // Only the exact culture name "ja-JP" preselects Japanese; any other culture,
                // including other Japanese variants, falls back to English.
                if (CultureInfo.CurrentCulture.Name.Equals("ja-JP"))
                {
                    this.comboBoxLanguage.SelectedIndex = 1;
                }
                else
                {
                    this.comboBoxLanguage.SelectedIndex = 0;
                }

                // The radio buttons are set from the current Global.IsBackupMode, so the page
                // reflects the mode left by an earlier session.
                if (Global.IsBackupMode)
                {
                    this.radioButtonModeBackup.IsChecked = true;
                }
                else
                {
                    this.radioButtonModeNormal.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Runs one whole login attempt: it validates input, normalises the server address, checks
        /// the version, authenticates, checks clock skew, loads the encryption password and
        /// navigates. Every early return still passes through the finally block, which resets the
        /// cursor and re-enables the page.
        /// </summary>
        private void buttonLogin_Click(object sender, RoutedEventArgs e)
        {
            // 多重クリック防止
            this.IsEnabled = false;
            // DoEvents lets the dispatcher process pending work, so the disabled state is applied
            // before the blocking service calls start.
            this.DoEvents();

            this.Cursor = Cursors.Wait;
            try
            {

                // Proxy credentials are applied only when the stored type is 0 or UsernamePassword
                // and both the user name and the encrypted password are non-empty; the password is
                // decrypted just before use.
                if ((Settings.Default.ProxyCredentialType == 0 || Settings.Default.ProxyCredentialType == (int)ProxyAuthentication.CredentialType.UsernamePassword)
                            && !string.IsNullOrEmpty(Settings.Default.UserNameForProxy) && !string.IsNullOrEmpty(Settings.Default.PasswordForProxy))
                {
                    ProxyAuthentication.SetProxyCredentials(Settings.Default.UserNameForProxy, StringDecryptor.DecryptString(Settings.Default.PasswordForProxy));
                }

                // 既存のクライアントを破棄 
                WcfServiceClientCreator.GetInstance().ClearServiceClient();

                // Global情報をクリアしておく。
                Global.Clear();
                // ログイン前は StorageAccount オブジェクトを生成できないので静的クラスを初期化
                StorageAccount.Clear();

                // The domain is checked after Global and StorageAccount are cleared, so even a
                // rejected attempt leaves no earlier session state behind.
                if (string.IsNullOrEmpty(this.comboBoxDomain.Text.Trim()))
                {
                    CfsMessageBox.ShowWarning(Properties.Resources.MsgBoxCaption, Properties.Resources.MsgNoDomain);
                    this.IsEnabled = true;
                    this.comboBoxDomain.Focus();
                    return;
                }

                string domain = this.comboBoxDomain.Text.Trim();
                if (!domain.StartsWith("https://"))
                {
                    domain = "https://" + domain;
                }
                Uri uri;
                if (Uri.TryCreate(domain, UriKind.RelativeOrAbsolute, out uri))
                {
                    domain = uri.Authority;
                }
                else
                {
                    domain = "a";
                }
                // The service clients created below are built after this setting is written, which
                // is why the address is stored before the auth client is created.
                Settings.Default.UriAddressForLocalReleaseBuild = "https://" + domain + "/";

                // サーバークライアント生成（クライアントホストを再作成）
                this.svcClient = WcfServiceClientCreator.GetInstance().CreateCabinetAuthServiceClient();
                // The version is checked against the chosen server before the ID and password are
                // validated, so an outdated client is stopped even when the fields are empty.
                if (!this.CheckVersion())
                {
                    CfsMessageBox.ShowWarning(Properties.Resources.MsgBoxCaption, Properties.Resources.MsgNewVersionExists);
                    // This return leaves the entered ID and password in place; the finally block
                    // still re-enables the page.
                    return;
                }

                if (string.IsNullOrEmpty(this.textBoxId.Text))
                {
                    CfsMessageBox.ShowWarning(Properties.Resources.MsgBoxCaption, Properties.Resources.MsgNoID);
                    this.IsEnabled = true;
                    this.textBoxId.Focus();
                    return;
                }

                if (string.IsNullOrEmpty(this.passwordBoxPassword.Password))
                {
                    CfsMessageBox.ShowWarning(Properties.Resources.MsgBoxCaption, Properties.Resources.MsgNoPassword);
                    this.IsEnabled = true;
                    this.passwordBoxPassword.Focus();
                    return;
                }

                // An ID that fails the configured pattern gets the same message as a wrong
                // password, and it never reaches the server or the failure counter.
                if (!Regex.IsMatch(this.textBoxId.Text, Settings.Default.UserIdRegex))
                {
                    CfsMessageBox.ShowWarning(Properties.Resources.MsgBoxCaption, Properties.Resources.MsgLoginFailedByAuthentication);
                    this.passwordBoxPassword.Password = "";
                    this.IsEnabled = true;
                    this.passwordBoxPassword.Focus();
                    return;
                }
                
                // loginInfoBackup is filled only in backup mode, and the later read of
                // BackupGenerationInfos depends on that.
                LoginInfoUser loginInfoUser = null;
                LoginInfoBackup loginInfoBackup = null;
                try
                {
                    if (Global.IsBackupMode)
                    {
                        // In both modes the password is encrypted with StringEncryptor, the MAC
                        // list is sent, and the same two trailing arguments (false and an empty
                        // string) are passed; backup login wraps the user result inside a backup
                        // result.
                        loginInfoBackup = this.svcClient.LoginBackup(
                            Settings.Default.CompanyCode, this.textBoxId.Text,
                            StringEncryptor.EncryptString(this.passwordBoxPassword.Password), this.macAddresses.ToArray(), false, string.Empty);
                        loginInfoUser = loginInfoBackup.LoginInfoUser;
                    }
                    else
                    {
                        loginInfoUser = this.svcClient.LoginUser(
                            Settings.Default.CompanyCode, this.textBoxId.Text,
                            StringEncryptor.EncryptString(this.passwordBoxPassword.Password), this.macAddresses.ToArray(), false, string.Empty);
                    }
                }
                catch (Exception ex)
                {
                    // プロキシ認証要求でリトライするために必要
                    if (ProxyAuthentication.IsProxyAuthenticationRequired(ex))
                    {
                        // Rethrowing leaves the finally block to restore the cursor and re-enable
                        // the page.
                        throw;
                    }
                    else
                    {
                        // Any other exception, such as a transport or service fault, is shown as
                        // an authentication failure; the password is cleared and the error is
                        // logged, but the failure counter is not changed.
                        CfsMessageBox.ShowWarning(Properties.Resources.MsgBoxCaption, Properties.Resources.MsgLoginFailedByAuthentication);
                        this.passwordBoxPassword.Password = "";
                        // ログ出力
                        Logger.SendErrorLog(ex, "****ログイン時エラー****");
                        return;
                    }
                }

                // A successful call always returns a LoginUser; whether sign-in succeeded is read
                // from LoginStatus, and the reason from LoginStatusCode.
                LoginUser loginUser = loginInfoUser.LoginUser;

                // ログイン成功
                if (loginUser.LoginStatus)
                {
                    // 言語切替　
                    try
                    {
                        // The culture is taken from the language combo box; Japanese explicitly
                        // sets a Gregorian calendar on the date format.
                        CultureInfo culture;
                        if (this.comboBoxLanguage.SelectedItem.ToString().Equals("Japanese"))
                        {
                            culture = new CultureInfo("ja-JP");
                            culture.DateTimeFormat.Calendar = new GregorianCalendar();
                        }
                        else
                        {
                            culture = new CultureInfo("en-US");
                        }
                        // Both the formatting culture and the resource (UI) culture are set on the
                        // current UI thread, so resource strings loaded later follow the chosen
                        // language.
                        Thread.CurrentThread.CurrentCulture = culture;
                        Thread.CurrentThread.CurrentUICulture = culture;
                    }
                    catch
                    {
                        // 言語切替が失敗してもログイン自体は許可する
                    }

                    // Global holds the session state that the next pages read; in backup mode the
                    // generation list is copied to a List so that First() can be used below.
                    Global.LoginInfoUser = loginInfoUser;
                    Global.LoginUser = loginUser;
                    if (Global.IsBackupMode)
                    {
                        Global.BackupGenerationInfos = loginInfoBackup.BackupGenerationInfos.ToList();
                    }

                    // サーバークライアント生成（クライアントホストを再作成）
                    this.client = WcfServiceClientCreator.GetInstance().CreateCabinetOperationServiceClient();

                    // サーバー時刻(UTC)
                    DateTime utcNowServer = this.client.ServerUtcNow();  
                    // PC時刻(UTC)
                    DateTime utcNowLocal = DateTime.UtcNow; 
                    // サーバー日時とクライアント日時が12分以上ずれたらエラーにする
                    if (utcNowServer < utcNowLocal.AddMinutes(-12) || utcNowServer > utcNowLocal.AddMinutes(12))
                    {
                        // The rejected attempt logs both times, clears the password and skips
                        // navigation, so the user stays on the login page.
                        Logger.SendDebugLog("****ログイン時クライアント時刻エラー****", string.Format("クライアントPC時間（UTC）：{0}、サーバー時間（UTC）：{1}", utcNowLocal.ToString(), utcNowServer.ToString()));
                        this.passwordBoxPassword.Password = "";
                        this.IsEnabled = true;
                        this.passwordBoxPassword.Focus();
                        CfsMessageBox.ShowWarning(Properties.Resources.MsgBoxCaption, Properties.Resources.MsgLoginFailedByClientTime);
                    }
                    else
                    {
                        try
                        {
                            if (Global.IsBackupMode)
                            {
                                // Backup mode always opens the first generation in the list, then
                                // fetches and decrypts the encryption password for that
                                // generation's storage account through a new operation client.
                                Global.SelectedBackupGenerationInfo = Global.BackupGenerationInfos.First();
                                // 暗号化・復号化パスワードを取得（バックアップモードのときは該当世代にアクセスして暗号化・復号化パスワードを取得する）
                                Global.CryptPassword = StringDecryptor.DecryptString(
                                    WcfServiceClientCreator.GetInstance().CreateCabinetOperationServiceClient().GetCryptPasswordSpecifyAccountName(
                                        Settings.Default.CompanyCode, Global.SelectedBackupGenerationStorageAccountName));
                                // Opening files for direct editing on double-click is turned off
                                // in backup mode.
                                Global.IsDirectEditWhenFileDoubleClicked = false;

                            }
                            else
                            {
                                // 暗号化・復号化パスワードを取得（通常モードのときはログイン情報から取得する）
                                string cryptPassword = Global.CryptPassword;
                                
                                // 前回ログアウト時に失敗したローカルログのアップロードがまだできていない場合、ここで最大10回実行する
                                Logger.UploadLocalLog();
                                // The login log line reads Global.UserDto.Id, so any failure to
                                // read it here is caught below like a password failure.
                                Logger.LogToLocal(string.Format("ユーザーID[{0}]でログイン", Global.UserDto.Id));
                            }
                        }
                        catch (Exception ex)
                        {
                            // プロキシ認証要求でリトライするために必要
                            if (ProxyAuthentication.IsProxyAuthenticationRequired(ex))
                            {
                                // As with the login call, a proxy-authentication failure is
                                // rethrown instead of being shown as a login error.
                                throw;
                            }
                            else
                            {
                                // パスワードの取得に失敗した場合はログイン成功とせず、エラーにする
                                CfsMessageBox.ShowWarning(Properties.Resources.MsgBoxCaption, Properties.Resources.MsgLoginFailedByAuthentication);
                                // Although the server accepted the credentials, the session is
                                // treated as failed. Global still holds the login data until the
                                // next attempt clears it.
                                this.passwordBoxPassword.Password = "";
                                this.IsEnabled = true;
                                this.passwordBoxPassword.Focus();
                                Logger.SendErrorLog(ex, "****ログイン時、暗号化・復号化パスワード取得エラー****");
                                return;
                            }
                        }

                        // オブジェクト外パレットでドラッグ中にログイン操作切り替えてもドラッグ移動しないように対策
                        Global.IsProcessing = false;
                        // Direct-edit tracking starts empty for each new session.
                        Global.DirectEditingFiles = new Dictionary<string, FileData>();

                        // ワンタイムパスワードが使用できないユーザの場合
                        if (Global.LoginUser.TwoFactorAuthFlag == 0)
                        {
                            // パスワードの変更が必要な場合
                            if (loginUser.LoginStatusCode == LoginStatusCode.InvalidPassword)
                            {
                                // A user without one-time passwords goes to the password page when
                                // the server flags the password as invalid or expired; the status
                                // code is passed on so that page knows which case applies.
                                var password = new Password(this, LoginStatusCode.InvalidPassword);
                                NavigationService.Navigate(password);
                            }
                            else if (loginUser.LoginStatusCode == LoginStatusCode.PasswordExpired)
                            {
                                var password = new Password(this, LoginStatusCode.PasswordExpired);
                                NavigationService.Navigate(password);
                            }
                            else
                            {
                                // Main gets a reference to this page.
                                var main = new Main(this);
                                NavigationService.Navigate(main);
                            }
                        }
                        // ワンタイムパスワードが使用できるユーザの場合
                        else
                        {
                            // Any non-zero TwoFactorAuthFlag sends the user to the
                            // one-time-password page, whatever the login status code is.
                            var mfaLogin = new MfaLogin();
                            NavigationService.Navigate(mfaLogin);
                        }

                        // The address is saved only after a successful login. It is added to the
                        // saved list if it is new, made the default that Page_Loaded fills in next
                        // time, and persisted with Save.
                        if (!Settings.Default.UriAddressListForApplication.Contains(Settings.Default.UriAddressForLocalReleaseBuild))
                        {
                            Settings.Default.UriAddressListForApplication.Add(Settings.Default.UriAddressForLocalReleaseBuild);
                        }
                        Settings.Default.UriAddressForApplication = Settings.Default.UriAddressForLocalReleaseBuild;
                        Settings.Default.Save();
                    }
                }
                else
                {
                    // Each failure type shows its own message. Filtering, expiry, double-login,
                    // lock and unknown failures reset the failure run, while Maintaining,
                    // BackupOptionInvalid and ThereIsNoBackup leave it unchanged.
                    switch (loginUser.LoginStatusCode)
                    {
                        case LoginStatusCode.LoginFailedByIpFiltering:
                            CfsMessageBox.ShowWarning(Properties.Resources.MsgBoxCaption, Properties.Resources.MsgLoginFailedByIpFiltering);
                            this.continuationFailedByAuthenticationCount = 0;
                            this.lastAuthenticateUserId = null;
                            break;
                        case LoginStatusCode.LoginFailedByMacFiltering:
                            CfsMessageBox.ShowWarning(Properties.Resources.MsgBoxCaption, Properties.Resources.MsgLoginFailedByMacFiltering);
                            this.continuationFailedByAuthenticationCount = 0;
                            this.lastAuthenticateUserId = null;
                            break;
                        case LoginStatusCode.LoginFailedByExpiredUserId:
                            CfsMessageBox.ShowWarning(Properties.Resources.MsgBoxCaption, Properties.Resources.MsgLoginFailedByExpiredAccount);
                            this.continuationFailedByAuthenticationCount = 0;
                            this.lastAuthenticateUserId = null;
                            break;
                        case LoginStatusCode.LoginFailedByDoubleLogin:
                            CfsMessageBox.ShowWarning(Properties.Resources.MsgBoxCaption, Properties.Resources.MsgLoginFailedByDoubleLogin);
                            this.continuationFailedByAuthenticationCount = 0;
                            this.lastAuthenticateUserId = null;
                            break;
                        case LoginStatusCode.LoginFailedByIdLock:
                            CfsMessageBox.ShowWarning(Properties.Resources.MsgBoxCaption, Properties.Resources.MsgLoginFailedByAccountLock);
                            this.continuationFailedByAuthenticationCount = 0;
                            this.lastAuthenticateUserId = null;
                            break;
                        case LoginStatusCode.LoginFailedByIpAndMacFiltering:
                            CfsMessageBox.ShowWarning(Properties.Resources.MsgBoxCaption, Properties.Resources.MsgLoginFailedByIpAndMacFiltering);
                            this.continuationFailedByAuthenticationCount = 0;
                            this.lastAuthenticateUserId = null;
                            break;
                        // Only this code advances the failure run, and only when the server
                        // reports a non-zero AccountLockCount.
                        case LoginStatusCode.LoginFailedByIdOrPassword:
                            CfsMessageBox.ShowWarning(Properties.Resources.MsgBoxCaption, Properties.Resources.MsgLoginFailedByAuthentication);

                            // 不正回数加算
                            if (loginUser.AccountLockCount != 0)
                            {
                                // The run is per user ID. A first failure or a different ID starts
                                // at 1, and the same ID increments it: with AccountLockCount 3,
                                // three failures in a row for "user1" reach 3, but "user1",
                                // "user2", "user1" ends at 1.
                                if (this.lastAuthenticateUserId == null)
                                {
                                    this.lastAuthenticateUserId = this.textBoxId.Text;
                                    continuationFailedByAuthenticationCount = 1;
                                }
                                else
                                {
                                    if (this.textBoxId.Text.Equals(this.lastAuthenticateUserId))
                                    {
                                        continuationFailedByAuthenticationCount++;
                                    }
                                    else
                                    {
                                        this.lastAuthenticateUserId = this.textBoxId.Text;
                                        continuationFailedByAuthenticationCount = 1;
                                    }
                                }
                                
                                // 連続して不正が実施されていたらアカウントロック
                                if (this.continuationFailedByAuthenticationCount == loginUser.AccountLockCount)
                                {
                                    // The lock is requested when the count is exactly equal to the
                                    // limit, so later failures on the same ID go past it without
                                    // another request; the lock message appears only when the
                                    // server confirms the lock.
                                    bool isLocked = this.svcClient.LockAccount(Settings.Default.CompanyCode, this.textBoxId.Text);
                                    if (isLocked)
                                    {
                                        CfsMessageBox.ShowWarning(Properties.Resources.MsgBoxCaption, Properties.Resources.MsgAccountLock, this.textBoxId.Text, loginUser.AccountLockCount);
                                    }
                                }
                            }
                            break;
                        case LoginStatusCode.Maintaining:
                            CfsMessageBox.ShowWarning(Properties.Resources.MsgBoxCaption, Properties.Resources.MsgMaintaining);
                            break;
                        case LoginStatusCode.BackupOptionInvalid:
                            CfsMessageBox.ShowWarning(Properties.Resources.MsgBoxCaption, Properties.Resources.MsgBackupOptionInvalid);
                            break;
                        case LoginStatusCode.ThereIsNoBackup:
                            CfsMessageBox.ShowWarning(Properties.Resources.MsgBoxCaption, Properties.Resources.MsgThereIsNoBackup);
                            break;
                        default:
                            CfsMessageBox.ShowWarning(Properties.Resources.MsgBoxCaption, Properties.Resources.MsgLoginFailedByAuthentication);
                            this.continuationFailedByAuthenticationCount = 0;
                            this.lastAuthenticateUserId = null;
                            break;
                    }

                    // Every failure status clears the password and puts focus back on it, keeping
                    // the user ID for another try.
                    this.passwordBoxPassword.Password = "";
                    this.IsEnabled = true;
                    this.passwordBoxPassword.Focus();
                }
            }
            finally
            {
                // The finally block runs on every path, including rethrown proxy exceptions, so
                // the page is never left disabled with a wait cursor.
                this.Cursor = null;
                this.DoEvents();
                this.IsEnabled = true;
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing the most recent back-stack entry means the back journal cannot return to
            // the page shown before login.
            this.NavigationService.RemoveBackEntry();
            if (Application.Current.MainWindow is BaseWindow)
            {
                Application.Current.MainWindow.Title = Global.MakeWindowTitle(CloudFileServer.Properties.Resources.TitleLogin);
            }

            // ComboBoxにアクセス先一覧を反映
            string[] domainList = new string[Settings.Default.UriAddressListForApplication.Count];
            // The saved address collection is copied into an array, so changes to the combo box
            // items do not touch the settings collection; buttonDeleteDomain_Click updates both
            // sides separately.
            Settings.Default.UriAddressListForApplication.CopyTo(domainList, 0);
            this.comboBoxDomain.ItemsSource = domainList;

            // When a last-used address exists it is filled in and focus goes to the ID box;
            // otherwise the user starts at the address box.
            if (Settings.Default.UriAddressForApplication != null && Settings.Default.UriAddressForApplication != "")
            {
                this.comboBoxDomain.Text = Settings.Default.UriAddressForApplication;
                this.textBoxId.Focus();
            }
            else
            {
                this.comboBoxDomain.Focus();
            }
        }

        private void textBoxId_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Runs a nested dispatcher loop until ExitFrames, queued at Background priority, stops it.
        /// Any pending work above Background priority, such as layout and rendering, is processed
        /// first.
        /// </summary>
        private void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(this.ExitFrames), frame);
            Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// Setting Continue to false ends the frame pushed by DoEvents, and PushFrame returns.
        /// </summary>
        private object ExitFrames(object f)
        {
            ((DispatcherFrame)f).Continue = false;

            return null;
        }

        /// <summary>
        /// Applies the chosen language at once. It sets the thread cultures, then forces each bound
        /// label and button to re-read its content so the resource strings are loaded again in the
        /// new culture.
        /// </summary>
        private void comboBoxLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CultureInfo culture;
            if (this.comboBoxLanguage.SelectedItem.ToString().Equals("Japanese"))
            {
                culture = new CultureInfo("ja-JP");
            }
            else
            {
                culture = new CultureInfo("en-US");
            }
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;

            this.labelMode.GetBindingExpression(ContentControl.ContentProperty).UpdateTarget();
            this.radioButtonModeNormal.GetBindingExpression(ContentControl.ContentProperty).UpdateTarget();
            this.radioButtonModeBackup.GetBindingExpression(ContentControl.ContentProperty).UpdateTarget();
            this.labelDomain.GetBindingExpression(ContentControl.ContentProperty).UpdateTarget();
            // The option button's caption is set from code instead of through a binding, so it is
            // reassigned here to match isOptionOpen in the new language.
            if (this.isOptionOpen)
            {
                this.buttonOption.Content = CloudFileServer.Properties.Resources.ButtonOptionClose;
            }
            else
            {
                this.buttonOption.Content = CloudFileServer.Properties.Resources.ButtonOptionOpen;
            }
            this.labelId.GetBindingExpression(ContentControl.ContentProperty).UpdateTarget();
            this.labelPassword.GetBindingExpression(ContentControl.ContentProperty).UpdateTarget();
            this.labelLanguage.GetBindingExpression(ContentControl.ContentProperty).UpdateTarget();
            this.buttonLogin.GetBindingExpression(ContentControl.ContentProperty).UpdateTarget();
            

            // The custom message box is given button captions in the new language, so later
            // dialogs match the page.
            CfsMessageBox.SetButtonLabel(Properties.Resources.ButtonYes, Properties.Resources.ButtonNo, Properties.Resources.ButtonOk);

            // ウィンドウタイトル変更。MainWindowから参照し直さないとInvalidOperationExceptionが発生する場合がある。
            if (Application.Current.MainWindow is BaseWindow)
            {
                // An InvalidOperationException here is ignored, so a failed title update does not
                // stop the language change.
                try
                {
                    Application.Current.MainWindow.Title = Global.MakeWindowTitle(CloudFileServer.Properties.Resources.TitleLogin);
                }
                catch (InvalidOperationException)
                {
                }
            }
        }

        /// <summary>
        /// Decides whether local logging is on. If Global.IsOutputLocalLog is already true it
        /// returns true; otherwise it reads the company's setting row for the selected backup
        /// generation's storage account, where a missing row or "0" gives false and any other value
        /// gives true.
        /// </summary>
        private bool GetIsOutputLocalLogSetting()
        {
            // ※ログを出力する設定値のみDBから取得する
            try
            {
                if (!Global.IsOutputLocalLog)
                {
                    MUserSettingsTable mUserSettingsTable = new MUserSettingsTable(Global.SelectedBackupGenerationStorageAccountName);
                    MUserSettingsEntity entity = mUserSettingsTable.SearchByPartitionKey(Global.UserDto.CompanyCode, MUserSettingsTable.ROW_KEY_DEF_IS_OUTPUT_LOCAL_LOG);


                    // ログレベル設定がなければfalseを返す
                    if (entity == null)
                    {
                        return false;
                    }
                    return entity.Value == "0" ? false : true;
                }
                return Global.IsOutputLocalLog;
            }
            catch (Exception ex)
            {
                // On a table error, local logging is forced on so the error itself can be written
                // locally before it is rethrown.
                Global.IsOutputLocalLog = true;
                Logger.LogToLocal(ex, "ログイン直後mUserSettingsテーブル検索エラー");
                throw;
            }
        }

        private void radioButtonModeNormal_Checked(object sender, RoutedEventArgs e)
        {
            Global.IsBackupMode = false;
        }

        private void radioButtonModeBackup_Checked(object sender, RoutedEventArgs e)
        {
            Global.IsBackupMode = true;
        }

        private void buttonDeleteDomain_Click(object sender, RoutedEventArgs e)
        {
            // Blank or whitespace text does nothing, and declining the confirmation also does
            // nothing.
            if (this.comboBoxDomain.Text.Trim() != "")
            {
                if (MessageBox.Show(Properties.Resources.MsgConfirmDeleteDomain, Properties.Resources.MsgBoxCaption, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    bool isSelectedDomainStored = false;
                    List<string> updatedDomainList = new List<string>();
                    // Every item equal to the trimmed text is dropped from the displayed list, and
                    // the flag records whether the text was actually a saved entry.
                    foreach (string domain in comboBoxDomain.ItemsSource)
                    {
                        if (domain != this.comboBoxDomain.Text.Trim())
                        {
                            updatedDomainList.Add(domain);
                        }
                        else
                        {
                            isSelectedDomainStored = true;
                        }
                    }

                    // Settingsを更新する
                    if (isSelectedDomainStored)
                    {
                        // Settings change only when the text matched a saved entry. The saved
                        // default is cleared as well if it was the deleted address, so Page_Loaded
                        // no longer fills it in.
                        Settings.Default.UriAddressListForApplication.Remove(this.comboBoxDomain.Text.Trim());
                        if (Settings.Default.UriAddressForApplication == this.comboBoxDomain.Text.Trim())
                        {
                            Settings.Default.UriAddressForApplication = "";
                        }
                        Settings.Default.Save();
                    }
                    // The combo box gets the filtered list and empty text even when the typed
                    // address was not in the list.
                    this.comboBoxDomain.ItemsSource = updatedDomainList.ToArray();
                    this.comboBoxDomain.Text = "";
                }
            }
        }

        private void buttonOption_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the option panel. Height, background image, visibility, caption and the
            // MaxHeight of rows 6 and 7 are all switched together between the expanded (407) and
            // collapsed (339) layouts.
            this.isOptionOpen = !this.isOptionOpen;
            if (this.isOptionOpen)
            {
                this.gridLogin.Height = 407;
                // The background image is picked from the open state and the selected language;
                // any item other than "Japanese" uses the English image.
                if ("Japanese".Equals(this.comboBoxLanguage.SelectedItem))
                {
                    this.imageBrushBackground.ImageSource = new BitmapImage(new Uri("pack://application:,,/Images/cfs_desk_user_open_ja.png"));
                }
                else
                {
                    this.imageBrushBackground.ImageSource = new BitmapImage(new Uri("pack://application:,,/Images/cfs_desk_user_open_en.png"));
                }
                this.labelMode.Visibility = Visibility.Visible;
                this.radioButtonModeNormal.Visibility = Visibility.Visible;
                this.radioButtonModeBackup.Visibility = Visibility.Visible;
                this.labelLanguage.Visibility = Visibility.Visible;
                this.comboBoxLanguage.Visibility = Visibility.Visible;
                this.buttonOption.Content = CloudFileServer.Properties.Resources.ButtonOptionClose;
                this.gridLogin.RowDefinitions[6].MaxHeight = 30;
                this.gridLogin.RowDefinitions[7].MaxHeight = 30;
            }
            else
            {
                this.gridLogin.Height = 339;
                if ("Japanese".Equals(this.comboBoxLanguage.SelectedItem))
                {
                    this.imageBrushBackground.ImageSource = new BitmapImage(new Uri("pack://application:,,/Images/cfs_desk_user_ja.png"));
                }
                else
                {
                    this.imageBrushBackground.ImageSource = new BitmapImage(new Uri("pack://application:,,/Images/cfs_desk_user_en.png"));
                }
                this.labelMode.Visibility = Visibility.Hidden;
                this.radioButtonModeNormal.Visibility = Visibility.Hidden;
                this.radioButtonModeBackup.Visibility = Visibility.Hidden;
                this.labelLanguage.Visibility = Visibility.Hidden;
                this.comboBoxLanguage.Visibility = Visibility.Hidden;
                this.buttonOption.Content = CloudFileServer.Properties.Resources.ButtonOptionOpen;
                this.gridLogin.RowDefinitions[6].MaxHeight = 0;
                this.gridLogin.RowDefinitions[7].MaxHeight = 0;
            }
        }

        // ランチャー実行かチェックし、新バージョンがないかチェック
        private bool CheckVersion()
        {
            // 確認処理のエラーは無視して続行する
            bool isValid = true;
            // The server version is compared only for network-deployed installs, so a locally run
            // build always passes.
            if (System.Deployment.Application.ApplicationDeployment.IsNetworkDeployed)
            {
                try
                {
                    System.Version currentVersion = System.Deployment.Application.ApplicationDeployment.CurrentDeployment.CurrentVersion;
                    VersionCheckServiceClient  client = WcfServiceClientCreator.GetInstance().CreateVersionCheckServiceClient();
                    string version = client.GetUserVersion();
                    if (version != null)
                    {
                        string[] splitVersion = version.Split('.');
                        if (splitVersion.Length == 4)
                        {
                            // A non-numeric part makes int.Parse throw; the catch below turns
                            // that, like any service error, into a passing check.
                            int v1 = int.Parse(splitVersion[0]);
                            int v2 = int.Parse(splitVersion[1]);
                            int v3 = int.Parse(splitVersion[2]);
                            int v4 = int.Parse(splitVersion[3]);

                            if (v1 > currentVersion.Major ||
                                (v1 == currentVersion.Major && v2 > currentVersion.Minor) ||
                                (v1 == currentVersion.Major && v2 == currentVersion.Minor && v3 > currentVersion.Build) ||
                                (v1 == currentVersion.Major && v2 == currentVersion.Minor && v3 == currentVersion.Build && v4 > currentVersion.Revision))
                            {
                                isValid = false;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // 新バージョンが存在しないか、取得に失敗した場合は次に進む
                }
            }
            // true lets the login continue; false makes the caller show the new-version warning
            // and stop.
            return isValid;
        }
    }
}
