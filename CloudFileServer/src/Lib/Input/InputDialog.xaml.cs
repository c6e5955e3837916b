/*
 * Asks the user for one line of text. Message and Value read and write the prompt and input text
 * boxes. OK runs Validate, and the dialog closes with DialogResult true only when it passes;
 * Cancel closes with DialogResult false. Focus and full selection go to the input box when it
 * loads and again after a failed check.
 */
using System.Windows;

namespace CloudFileServer.Lib.Input
{
    /// <summary>
    /// InputDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class InputDialog : Window
    {
        /// <summary>
        /// Validator
        /// </summary>
        public IValidator Validator { private get; set; }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public InputDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// メッセージ
        /// </summary>
        public string Message
        {
            get
            {
                return textMessage.Text;
            }

            set
            {
                textMessage.Text = value;
            }
        }

        /// <summary>
        /// 入力値
        /// </summary>
        public string Value
        {
            get
            {
                return textInput.Text;
            }

            set
            {
                // A value set before the dialog is shown is pre-filled; the load handler then
                // selects it all, so typing replaces it.
                textInput.Text = value;
            }
        }

        #region イベントハンドラ

        /// <summary>
        /// 「OK」押下イベント
        /// </summary>
        /// <param name="sender">イベントソース</param>
        /// <param name="e">イベント引数</param>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // 検証を行う。
            if (Validate())
            {
                // OK
                DialogResult = true;
                Close();
            }
        }

        /// <summary>
        /// 「キャンセル」押下イベント
        /// </summary>
        /// <param name="sender">イベントソース</param>
        /// <param name="e">イベント引数</param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // キャンセル
            DialogResult = false;
            // Cancel skips the Validator, so invalid text can still be dismissed.
            Close();
        }

        /// <summary>
        /// 「入力エリア」ロードイベント
        /// </summary>
        /// <param name="sender">イベントソース</param>
        /// <param name="e">イベント引数</param>
        private void textInput_Loaded(object sender, RoutedEventArgs e)
        {
            // フォーカスを設定する。
            SetFocus();
        }

        #endregion

        #region プライベートメソッド

        /// <summary>
        /// オブジェクトの検証を行う。
        /// </summary>
        /// <returns>検証の成否</returns>
        private bool Validate()
        {
            // With no Validator set, any input, including an empty string, is accepted.
            if (Validator != null)
            {
                // 検証を行う。
                Validator.Value = textInput.Text;
                // The text is handed over just before the check, so the validator sees exactly
                // what was typed when OK was pressed. Reason is read only after a failed check.
                if (!Validator.Validate())
                {
                    // エラー
                    NorvaBex.Lib.MessageBox.CfsMessageBox.ShowWarning(
                        Properties.Resources.MsgBoxCaption,
                        Validator.Reason);

                    // メッセージを表示したら、フォーカスは外れるので、戻しておく。
                    SetFocus();

                    // DialogResult stays unset, so the dialog remains open for correction.
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// フォーカスを設定する。
        /// </summary>
        private void SetFocus()
        {
            // フォーカス
            textInput.Focus();

            // 選択
            textInput.SelectAll();
        }

        #endregion
    }
}
