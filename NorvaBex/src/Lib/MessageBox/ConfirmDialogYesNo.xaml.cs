/*
 * Asks a yes/no question in a window and returns the answer as a MessageBoxResult. The caller sets
 * Message and Icon, then calls the hiding ShowDialog, which puts focus on No, blocks until the
 * window closes and returns Result. The Yes and No handlers record their choice before closing.
 * The close handler turns a Result still at None into No, so a closed dialog yields only Yes or
 * No.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;


namespace NorvaBex.Lib.MessageBox
{
    /// <summary>
    /// Interaction logic for ConfirmDialogYesNo.xaml
    /// </summary>
    public partial class ConfirmDialogYesNo : Window
    {
        /// <summary>
        /// ダイアログの結果
        /// </summary>
        public MessageBoxResult Result;


        // ------------------------------------------------------------------------------------
        // Constructor
        // ------------------------------------------------------------------------------------
        #region Constructor

        public ConfirmDialogYesNo()
        {
            this.InitializeComponent();
        }

        #endregion --- Constructor ---


        // ------------------------------------------------------------------------------------
        // Properties
        // ------------------------------------------------------------------------------------
        #region Properties

        /// <summary>
        /// Icon
        /// </summary>
        public new System.Drawing.Icon Icon
        {
            // As in the OK dialog, this setter disposes the icon it is given, so pass one the
            // caller no longer needs.
            set
            {
                using (System.Drawing.Icon icon = value)
                {
                    this.imageIcon.Source = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                }
            }
        }


        /// <summary>
        /// Message
        /// </summary>
        public string Message
        {
            get { return this.textBlockMessage.Text; }
            set { this.textBlockMessage.Text = value; }
        }
        #endregion --- Properties ---


        #region public methods

        /// <summary>
        /// ダイアログを表示する
        /// </summary>
        /// <returns>ダイアログの結果</returns>
        public new MessageBoxResult ShowDialog()
        {
            // Focus is requested on No before the window is shown, so the negative choice is the
            // button that starts focused.
            this.buttonNo.Focus();
            // The base call blocks until the window closes; its bool? result is ignored because
            // the answer is kept in Result.
            base.ShowDialog();
            return this.Result;
        }

        #endregion --- public methods ---


        // ------------------------------------------------------------------------------------
        // Event Handler
        // ------------------------------------------------------------------------------------
        #region Event Handler

        /// <summary>
        /// Yesボタンクリック時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonYes_Click(object sender, RoutedEventArgs e)
        {
            // Result is set before Close so the close handler sees a value other than None and
            // keeps it.
            this.Result = MessageBoxResult.Yes;
            this.Close();
        }


        /// <summary>
        /// Noボタンクリック時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonNo_Click(object sender, RoutedEventArgs e)
        {
            this.Result = MessageBoxResult.No;
            this.Close();
        }


        /// <summary>
        /// このウィンドウが閉ざされた時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closed(object sender, EventArgs e)
        {
            // None here means neither button handler ran, for example when the window was closed
            // from the title bar or with Alt+F4, so that close counts as No.
            if (this.Result == MessageBoxResult.None)
            {
                this.Result = MessageBoxResult.No;
            }
        }
        #endregion --- Event Handler ---
    }
}
