namespace CloudFileServer.Lib.Confirm
{
    #region Namespace

    using System.Drawing;
    using System.Media;
    using System.Windows;
    using System.Windows.Interop;
    using System.Windows.Media.Imaging;

    #endregion

    /// <summary>
    /// Interaction logic for ConfirmDialog.xaml
    /// </summary>
    public partial class ConfirmDialog : Window
    {
        #region Public Constructors
        
        /// <summary>
        /// The argument only takes effect while Global.SnapshotFlag is set; otherwise the snapshot
        /// box is always collapsed, so the Yes buttons can only yield a WithSnapshot result when
        /// the flag is on and the caller passed Visible.
        /// </summary>
        public ConfirmDialog(System.Windows.Visibility checkBoxWithSnapshotVisibility)
        {
            InitializeComponent();

            // No is the default, so closing the window with the title bar button reports No rather
            // than Yes.
            Result = ConfirmDialogResult.No;

            if (Global.SnapshotFlag)
            {
                this.checkBoxWithSnapshot.Visibility = checkBoxWithSnapshotVisibility;
                // Both branches start the box unchecked; a hidden box stays unchecked, so Yes
                // never returns a WithSnapshot result while it is hidden.
                if (this.checkBoxWithSnapshot.Visibility == System.Windows.Visibility.Visible)
                {
                    this.checkBoxWithSnapshot.IsChecked = false;
                }
                else
                {
                    this.checkBoxWithSnapshot.IsChecked = false;
                }
            }
            else
            {
                this.checkBoxWithSnapshot.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        #endregion Public Constructors
	
        #region Public Properties

        /// <summary>
        /// set icon.
        /// </summary>
        public Icon Icon
        {
            set
            {
                // The incoming icon is disposed once its bitmap is copied, so callers must not use
                // the Icon instance after assigning it.
                using (Icon icon = value)
                {
                    imageIcon.Source = Imaging.CreateBitmapSourceFromHIcon(icon.Handle,
                        System.Windows.Int32Rect.Empty,
                        BitmapSizeOptions.FromEmptyOptions());
                }
            }
        }

        /// <summary>
        /// get message.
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
        /// Set by the button handlers before Close; closing the window without a button leaves
        /// No.
        /// </summary>
        public ConfirmDialogResult Result = ConfirmDialogResult.No;
        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// show modal dialog.
        /// </summary>
        /// <returns>return dialog result.</returns>
        public ConfirmDialogResult ShowDialog()
        {
            // play the question sound.
            SystemSounds.Asterisk.Play();

            // show modal dialog. 
            base.ShowDialog();

            //return the result.		 
            return this.Result;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Yes button click event handler.
        /// </summary>
        /// <param name="sender">change event sender</param>
        /// <param name="e">change event object</param>
        private void buttonYes_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable; .Value assumes the box stays two-state, because a third
            // (null) state would throw here.
            if (checkBoxWithSnapshot.IsChecked.Value)
            {
                Result = ConfirmDialogResult.YesWithSnapshot;
            }
            else
            {
                Result = ConfirmDialogResult.Yes;
            }

            this.Close();
        }

        /// <summary>
        /// AllYes button click event handler.
        /// </summary>
        /// <param name="sender">change event sender</param>
        /// <param name="e">change event object</param>
        private void buttonAllYes_Click(object sender, RoutedEventArgs e)
        {
            // Same rule as Yes: the snapshot choice is carried into the AllYes result.
            if (checkBoxWithSnapshot.IsChecked.Value)
            {
                Result = ConfirmDialogResult.AllYesWithSnapshot;
            }
            else
            {
                Result = ConfirmDialogResult.AllYes;
            }

            this.Close();
        }

        /// <summary>
        /// No button click event handler.
        /// </summary>
        /// <param name="sender">change event sender</param>
        /// <param name="e">change event object</param>
        private void buttonNo_Click(object sender, RoutedEventArgs e)
        {
            Result = ConfirmDialogResult.No;

            this.Close();
        }

        /// <summary>
        /// AllNo button click event handler.
        /// </summary>
        /// <param name="sender">change event sender</param>
        /// <param name="e">change event object</param>
        private void buttonAllNo_Click(object sender, RoutedEventArgs e)
        {
            Result = ConfirmDialogResult.AllNo;

            this.Close();
        }

        #endregion Private Methods
    }
}
