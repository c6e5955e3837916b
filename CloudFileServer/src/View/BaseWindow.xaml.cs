/*
 * Main window that restores its saved position and size, then loads the login page into its frame
 * once the frame is ready. On close it refuses to exit while any export job is running or
 * checking, and otherwise saves its bounds to user settings.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using CloudFileServer.Properties;
using CloudFileServer.Data;
using System.Windows.Navigation;
using CloudFileServer.Export;
using System.ComponentModel;
using Microsoft.Win32;

namespace CloudFileServer.View {
    /// <summary>
    /// BaseWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class BaseWindow : Window {
        public BaseWindow() {
            InitializeComponent();

            this.Left = Settings.Default.BaseWindowInitLeft;
            this.Top = Settings.Default.BaseWindowInitTop;
            this.Width = Settings.Default.BaseWindowInitWidth;
            this.Height = Settings.Default.BaseWindowInitHeight;
        }

        private void frameBase_Loaded(object sender, RoutedEventArgs e) {
            // Registers this window as the application's main window once the frame has loaded.
            Application.Current.MainWindow = this;

            // Goes through MakeWindowTitle so the backup label appears when IsBackupMode is
            // already set.
            Title = Global.MakeWindowTitle(Properties.Resources.TitleLogin);
            frameBase.NavigationService.Navigate(new Uri("view/Login.xaml", UriKind.Relative));
        }
        private void Window_Closing(object sender, CancelEventArgs e) {
            // The first job found running or checking cancels the close and returns, so the window
            // bounds are not saved in that case.
            foreach (ExportData exportData in Global.ExportDataList) {
                //エクスポート実行中は終了できない
                if (exportData.ExportStatus == ExportStatus.Ruuning) {
                    StringBuilder errMsg = new StringBuilder();
                    errMsg.AppendLine("エクスポートが実行中のため、終了できません。");
                    errMsg.AppendLine("終了の前に停止してください。");
                    MessageBox.Show(errMsg.ToString(), Properties.Resources.MsgBoxCaption, MessageBoxButton.OK, MessageBoxImage.Warning);
                    e.Cancel = true;
                    return;
                }
                //差分・更新チェック中は終了できない
                if (exportData.ExportStatus == ExportStatus.Checking) {
                    StringBuilder errMsg = new StringBuilder();
                    errMsg.AppendLine("差分・更新チェックが実行中のため、終了できません。");
                    errMsg.AppendLine("終了の前に停止してください。");
                    MessageBox.Show(errMsg.ToString(), Properties.Resources.MsgBoxCaption, MessageBoxButton.OK, MessageBoxImage.Warning);
                    e.Cancel = true;
                    return;
                }
            }

            // Bounds are saved only in the Normal state, so the bounds of a maximized or minimized
            // window are never stored as the next start position.
            if (this.WindowState == WindowState.Normal) {
                Settings.Default.BaseWindowInitLeft = this.Left;
                Settings.Default.BaseWindowInitTop = this.Top;
                Settings.Default.BaseWindowInitWidth = this.Width;
                Settings.Default.BaseWindowInitHeight = this.Height;

                Settings.Default.Save();
            }
        }
    }
}
