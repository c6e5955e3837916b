/*
 * Wraps the window's progress bar: minimum, maximum and current value pass straight through to it,
 * and UpdateUI runs an action on the window's UI thread.
 */
namespace CloudFileServer.Lib.SimpleProgress {
    /// <summary>
    /// ProgressDialog
    /// </summary>
    public partial class ProgressDialog {
        public ProgressDialog() {
            InitializeComponent();
        }

        public double ProgressMinimumValue {
            get {
                return progressBar.Minimum;
            }
            set {
                progressBar.Minimum = value;
            }
        }

        public double ProgressMaximumValue {
            get {
                return progressBar.Maximum;
            }
            set {
                progressBar.Maximum = value;
            }
        }

        public double ProgressValue {
            get {
                return progressBar.Value;
            }
            set {
                // WPF coerces a value outside Minimum..Maximum into that range.
                progressBar.Value = value;
            }
        }

        /// <summary>
        /// Lets worker threads change the properties above; Dispatcher.Invoke blocks the caller
        /// until the action finishes on the UI thread.
        /// </summary>
        public void UpdateUI(System.Action action) {
            if (this.Dispatcher.CheckAccess()) {
                //UIスレッドなら、直接処理を実行
                action.Invoke();
            } else {
                //UIスレッド以外なら、Invoke で処理を実行
                this.Dispatcher.Invoke(action);
            }
        }
    }
}
