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
    /// Interaction logic for ConfirmDialogForDirectEdit.xaml
    /// </summary>
    public partial class ConfirmDialogForDirectEdit : Window
    {
        #region Public Constructors

        /// <summary>
        /// constructor method.
        /// </summary>
        public ConfirmDialogForDirectEdit()
        {
            InitializeComponent();
            // The box is always collapsed and never checked here, so buttonYes_Click always yields
            // Yes, never YesWithSnapshot.
            this.checkBoxWithSnapshot.Visibility = System.Windows.Visibility.Collapsed;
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
                // The assigned Icon is disposed after conversion; the caller gives up ownership of
                // it.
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
        /// Defaults to No until a button sets it; closing the window without a
        /// button returns that value.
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
            // IsChecked.Value throws if the check box ever reaches the null (indeterminate) state.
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
        /// No button click event handler.
        /// </summary>
        /// <param name="sender">change event sender</param>
        /// <param name="e">change event object</param>
        private void buttonNo_Click(object sender, RoutedEventArgs e)
        {
            Result = ConfirmDialogResult.No;

            this.Close();
        }

        #endregion Private Methods
    }
}
