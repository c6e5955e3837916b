/*
 * Shows the running assembly's four-part version in an about window that closes on OK.
 */
using System;
using System.Windows;
using System.Windows.Controls;
namespace CloudFileServer.View
{
    /// <summary>
    /// Version.xaml の相互作用ロジック
    /// </summary>
    public partial class Version : Window
    {
        //
        // Version constructor.
        //
        public Version()
        {
            this.InitializeComponent();

            System.Reflection.Assembly myAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            System.Version _version = myAssembly.GetName().Version;
            labelBuildVersion.Content = "" + "( " + GetVersion(_version) + " )";
        }

        //
        // Handles the Click event of the buttonOk control.
        //
        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        // バージョンからビルド番号を返す。
        private string GetVersion(System.Version version)
        {
            // Joins all four parts in order with dots, including a zero Build or Revision.
            return version.Major.ToString() + "." + version.Minor.ToString() + "." + version.Build.ToString() + "." + version.Revision.ToString();
        }
    }
}
