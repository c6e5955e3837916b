using System.Media;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using DrawingIcon = System.Drawing.Icon;

namespace CloudFileServer.Lib.Confirm
{
    /// <summary>
    /// ConfirmDialogForSnapshotUpgrade.xaml の相互作用ロジック
    /// </summary>
    public partial class ConfirmDialogForSnapshotUpgrade : Window
    {
        /// <summary>
        /// ダイアログの戻り値
        /// </summary>
        public ConfirmDialogForSnapshotUpgradeResult Result;

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public ConfirmDialogForSnapshotUpgrade()
        {
            InitializeComponent();
        }

        /// <summary>
        /// アイコンを設定する。
        /// </summary>
        public DrawingIcon Icon
        {
            set
            {
                // The setter takes ownership of the icon. The icon is disposed once the image is
                // built, so callers must not reuse it, and a null icon throws when Handle is read.
                using (value)
                {
                    imageIcon.Source = Imaging.CreateBitmapSourceFromHIcon(
                        value.Handle,
                        Int32Rect.Empty,
                        BitmapSizeOptions.FromEmptyOptions());
                }
            }
        }

        /// <summary>
        /// メッセージ
        /// </summary>
        public string Message
        {
            get
            {
                return textBlockMessage.Text;
            }

            set
            {
                textBlockMessage.Text = value;
            }
        }

        /// <summary>
        /// ダイアログを表示する。
        /// </summary>
        /// <returns>クリックしたボタン</returns>
        public new ConfirmDialogForSnapshotUpgradeResult ShowDialog()
        {
            // 確認ダイアログ用で決められた音を鳴らす
            SystemSounds.Asterisk.Play();

            // ダイアログを表示する。
            Result = ConfirmDialogForSnapshotUpgradeResult.No;
            base.ShowDialog();

            // Closing from the title bar leaves Result as No. This hides Window.ShowDialog, so a
            // call through a Window reference skips the sound.
            return Result;
        }

        #region プライベートイベントハンドラ

        /// <summary>
        /// 「YES」ボタン押下イベント
        /// </summary>
        /// <param name="sender">イベントソース</param>
        /// <param name="e">イベント引数</param>
        private void buttonYes_Click(object sender, RoutedEventArgs e)
        {
            // The check box is not three-state, so IsChecked holds true or false. A null would
            // make .Value throw.
            if (checkBoxWithDeleteUpgradeVersion.IsChecked.Value)
            {
                Result = ConfirmDialogForSnapshotUpgradeResult.YesWithDeleteUpgradeVersion;
            }
            else
            {
                Result = ConfirmDialogForSnapshotUpgradeResult.Yes;
            }

            Close();
        }

        /// <summary>
        /// 「NO」ボタン押下イベント
        /// </summary>
        /// <param name="sender">イベントソース</param>
        /// <param name="e">イベント引数</param>
        private void buttonNo_Click(object sender, RoutedEventArgs e)
        {
            Result = ConfirmDialogForSnapshotUpgradeResult.No;

            Close();
        }

        #endregion
    }
}
