/*
 * Window that shows a path in a text box, lets the user copy it as text, and closes with a true
 * result.
 */
using System;
using System.Windows;

namespace CloudFileServer.Lib.ShowPath {
    public partial class ShowPathDialog : Window {
        public ShowPathDialog() {
            InitializeComponent();
        }

        private void buttonCopy_Click(object sender, RoutedEventArgs e) {
            try {
                // Any clipboard exception is ignored, so a failed copy leaves the dialog open
                // without a message.
                Clipboard.SetData(DataFormats.Text, textBoxPath.Text);
            } catch (Exception) {
            }
        }

        private void buttonClose_Click(object sender, RoutedEventArgs e) {
            DialogResult = true;
            this.Close();
        }
    }
}
