using System.Security;
using System.Windows;


namespace NorvaBex.Lib.Proxy
{
    /// <summary>
    /// Interaction logic for ProxyCredentialsDialog.xaml
    /// </summary>
    public partial class ProxyCredentialsDialog : Window
    {
        // ------------------------------------------------------------------------------------
        // Constructor
        // ------------------------------------------------------------------------------------
        #region Constructor

        public ProxyCredentialsDialog()
        {
            // Builds the named controls from the XAML; every property below reads or writes them,
            // so it must run first.
            this.InitializeComponent();
        }
        
        #endregion

        // ------------------------------------------------------------------------------------
        // Properties
        // ------------------------------------------------------------------------------------
        #region Properties

        /// <summary>
        /// Message.
        /// </summary>
        public string Message { set { this.textBlockMessage.Text = value; } }

        /// <summary>
        /// User Name.
        /// </summary>
        public string UserName { get { return this.textBoxUserName.Text; } }

        /// <summary>
        /// Password.
        /// </summary>
        public string Password { get { return this.passwordBoxPassword.Password; } }

        /// <summary>
        /// "User Name" Label Content.
        /// </summary>
        public string UserNameLabelContent { set { this.labelUserName.Content = value; } }

        /// <summary> 
        /// "Password" Label Content.
        /// </summary>
        public string PasswordLabelContent { set { this.labelPassword.Content = value; } }

        /// <summary>
        /// "OK" Button Content.
        /// </summary>
        public string OkButtonContent { set { this.buttonOk.Content = value; } }

        
        /// <summary>
        /// "Cancel" Button Content.
        /// </summary>
        public string CancelButtonContent { set { this.buttonCancel.Content = value; } }

        #endregion --- Properties ---        

        // ------------------------------------------------------------------------------------
        // Event Handler
        // ------------------------------------------------------------------------------------
        #region Event Handler

        /// <summary>
        /// "OK" Button Clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            // This is what ShowDialog returns to the caller, so only OK yields true. Setting it
            // throws InvalidOperationException unless the window was opened with ShowDialog.
            this.DialogResult = true;
            this.Close();
        }


        /// <summary>
        /// "Cancel" Button Clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing from the title bar also makes ShowDialog return false, so callers cannot
            // tell it apart from Cancel.
            this.DialogResult = false;
            this.Close();
        }


        /// <summary>
        /// "User Name" TextBox Loaded.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBoxUserName_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus is set on Loaded because the box cannot take keyboard focus before it is in
            // the visual tree; the user can type the name at once.
            this.textBoxUserName.Focus();
        }
        
        #endregion --- Event Handler ---
    }
}
