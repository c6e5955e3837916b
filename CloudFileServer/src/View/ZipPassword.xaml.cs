/*
 * Dialog for entering and confirming the ZIP password of an export. On load it fills both boxes
 * with the password already held in the ExportData given to the constructor, so an existing value
 * passes the match check unchanged. OK sets DialogResult to true only when both boxes are filled
 * and identical, and Cancel sets it to false.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using NorvaBex.Lib;
using NorvaBex.Lib.MessageBox;
namespace CloudFileServer.View
{
    /// <summary>
    /// ZipPassword.xaml の相互作用ロジック
    /// </summary>
    public partial class ZipPassword : Window
    {
        private Export.ExportData _exportData = null;

        public ZipPassword(Export.ExportData exportData)
        {
            this.InitializeComponent();

            _exportData = exportData;
        }

        //
        // Handles the Loaded event of the window.
        //
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // A null exportData leaves both boxes empty.
            if (_exportData != null)
            {
                passwordBoxNewPassword.Password = _exportData.ZipPassword;
                passwordBoxNewPasswordConfirm.Password = _exportData.ZipPassword;
            }
        }

        //
        // Handles the Click event of the buttonOk control.
        //
        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            String strMessage = "";

            buttonOk.IsEnabled = false;
            try
            {
                if (string.IsNullOrEmpty(passwordBoxNewPassword.Password))
                {
                    // The messages are joined so one warning can list both missing fields.
                    strMessage += "パスワードを入力してください。";
                    strMessage += "\n";
                }

                if (string.IsNullOrEmpty(passwordBoxNewPasswordConfirm.Password))
                {
                    strMessage += "パスワード（確認）を入力してください。";
                }

                // A warning returns from inside try, so finally re-enables OK and the dialog stays
                // open with no result set.
                if (!string.IsNullOrEmpty(strMessage))
                {
                    CfsMessageBox.ShowWarning(CloudFileServer.Properties.Resources.MsgBoxCaption, strMessage);
                    return;
                }

                // パスワードと確認用のパスワードの一致チェック
                if (!passwordBoxNewPassword.Password.Equals(passwordBoxNewPasswordConfirm.Password))
                {
                    CfsMessageBox.ShowWarning(CloudFileServer.Properties.Resources.MsgBoxCaption, "パスワードが一致していません。");
                    return;
                }
            }
            finally
            {
                buttonOk.IsEnabled = true;
            }

            // Reached only after both checks pass; when the window was opened with ShowDialog,
            // that call returns true.
            this.DialogResult = true;
            this.Close();
        }

        //
        // Handles the Click event of the buttonCancel control.
        //
        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            // A shown-modal caller gets false and the window closes.
            this.DialogResult = false;
            this.Close();
        }
    }
}
