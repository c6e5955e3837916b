/*
 * Shows main and sub progress in a window whose two bars start indeterminate with their percentage
 * hidden. Each bar turns determinate and shows its percentage the first time its value is set
 * above zero, and a positive sub value also switches the main bar. Cancel puts both back to
 * indeterminate and raises Canceled. Complete and CloseDialog close the window.
 */
namespace CloudFileServer.Lib.Progress {
  using System;
  using System.Windows;
  using System.Windows.Controls;

  public partial class ProgressDialog : Window {
    public ProgressDialog() {
      InitializeComponent();
      this.progressMain.progressBar.IsIndeterminate = true;
      this.progressSub.progressBar.IsIndeterminate = true;

      this.progressMain.progress.Visibility = Visibility.Hidden;
      this.progressSub.progress.Visibility = Visibility.Hidden;

      //強制的にアクティベートして前面に持ってくる
      Activate();
    }

    public String MainProcess {
      get { return this.progressMain.Message; }
      set { this.progressMain.Message = value; }
    }

    public Double MainMax {
      get { return this.progressMain.Max; }
      set { this.progressMain.Max = value; }
    }

    public Double MainMin {
      get { return this.progressMain.Min; }
      set { this.progressMain.Min = value; }
    }

    public Double MainValue {
      get { return this.progressMain.Value; }
      set {
        //最初にValueに値がセットされたタイミングでIndeterminate状態を解除する
        if (value > 0 && this.progressMain.progressBar.IsIndeterminate) {
          this.progressMain.progressBar.IsIndeterminate = false;
          this.progressMain.progress.Visibility = Visibility.Visible;
        }
        this.progressMain.Value = value;
      }
    }

    public String SubProcess {
      get { return this.progressSub.Message; }
      set { this.progressSub.Message = value; }
    }

    public Double SubMax {
      get { return this.progressSub.Max; }
      set { this.progressSub.Max = value; }
    }

    public Double SubMin {
      get { return this.progressSub.Min; }
      set { this.progressSub.Min = value; }
    }

    public Double SubValue {
      get { return this.progressSub.Value; }
      set {
        //最初にValueに値がセットされたタイミングでIndeterminate状態を解除する
        if (value > 0 && this.progressSub.progressBar.IsIndeterminate) {
          this.progressSub.progressBar.IsIndeterminate = false;
          this.progressSub.progress.Visibility = Visibility.Visible;

          //サブプログレスバーの準備が出来ているのにメインがIndeterminateなのは想定しない
          //だから、ここに入ってきて、MainがIndeterminateだったら処理を入れておく
          if (this.progressMain.progressBar.IsIndeterminate) {
            this.progressMain.progressBar.IsIndeterminate = false;
            this.progressMain.progress.Visibility = Visibility.Visible;
          }
        }

        this.progressSub.Value = value;
      }
    }


    #region イベント

    //キャンセルイベント
    public event EventHandler Canceled;

    //キャンセルボタン
    private void btnCancel_Click(object sender, RoutedEventArgs e) {
      //一旦、通常(Indeterminate)に戻しておく
      this.progressMain.progressBar.IsIndeterminate = true;
      this.progressSub.progressBar.IsIndeterminate = true;
      this.progressMain.progress.Visibility = Visibility.Hidden;
      this.progressSub.progress.Visibility = Visibility.Hidden;

      // Raised after the bars are reset, so handlers see the indeterminate state. Without
      // subscribers nothing more happens and the window stays open.
      if (this.Canceled != null)
        this.Canceled(this, EventArgs.Empty);
    }

    private void ShowCloseButton() {
      // Swaps the cancel button for the close button in the same place.
      this.btnCancel.Visibility = Visibility.Hidden;
      this.btnClose.Visibility = Visibility.Visible;
    }

    //クローズボタン
    private void btnClose_Click(object sender, RoutedEventArgs e) {
      this.Close();
    }

    #endregion

    /// <summary>
    /// プログレスの完了
    /// </summary>
    public void Complete() {
      // The completion message is set just before the window closes.
      this.MainProcess = CloudFileServer.Properties.Resources.MsgComplete;
      this.Close();
    }

    /// <summary>
    /// ダイアログを閉じる
    /// </summary>
    public void CloseDialog() {
      this.Close();
    }
  }
}
