/*
 * Shows a dialog with a message, an optional icon and one OK button; clicking OK just closes it
 * and records no result for the caller.
 */
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;


namespace NorvaBex.Lib.MessageBox
{
    /// <summary>
    /// Interaction logic for ConfirmDialogOK.xaml
    /// </summary>
    public partial class ConfirmDialogOK : Window
    {
        // ------------------------------------------------------------------------------------
        // Constructor
        // ------------------------------------------------------------------------------------
        #region Constructor

        public ConfirmDialogOK()
        {
            this.InitializeComponent();
        }

        #endregion --- Constructor ---


        // ------------------------------------------------------------------------------------
        // Property
        // ------------------------------------------------------------------------------------
        #region Property

        /// <summary>
        /// Icon
        /// </summary>
        public new System.Drawing.Icon Icon
        {
            // This is write-only and declared with new, so it hides Window.Icon only when set
            // through a ConfirmDialogOK reference; set through a Window reference, the title-bar
            // icon is set instead.
            set
            {
                // The using block disposes the caller's icon after conversion, so the caller must
                // not use it afterwards; a null value fails when Handle is read.
                using (System.Drawing.Icon icon = value)
                {
                    // Int32Rect.Empty converts the whole icon and FromEmptyOptions keeps its
                    // native size.
                    this.imageIcon.Source = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                }
            }
        }

        /// <summary>
        /// メッセージ
        /// </summary>
        public string Message
        {
            get { return this.textBlockMessage.Text; }
            set { this.textBlockMessage.Text = value; } 
        }
        #endregion --- Property ---


        // ------------------------------------------------------------------------------------
        // Event Handler
        // ------------------------------------------------------------------------------------
        #region Event Handler

        /// <summary>
        /// OKボタンクリック時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            // Closing is the only outcome, so the caller cannot tell how the window was closed.
            this.Close();
        }
        
        #endregion --- Event Handler ---
    }
}
