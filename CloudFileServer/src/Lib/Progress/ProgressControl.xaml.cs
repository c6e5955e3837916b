/*
 * Shows a message, a progress bar and a percentage text as one WPF user control. Max, Min and
 * Value write straight through to the inner ProgressBar and recompute the percentage only when the
 * new value differs. Message is a dependency property bound two-way to the message TextBlock.
 * Initialize resets the bar to 0 within 0 to 10 and clears the message.
 */
namespace CloudFileServer.Lib.Progress {
  using System;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Shapes;
  using System.Windows.Data;

  public partial class ProgressControl : UserControl {

    private const String DEFAULT_MESSAGE = null;
    private const Double DEFAULT_MIN = 0;
    private const Double DEFAULT_MAX = 10;
    private const Double DEFAULT_VALUE = 0;

    public ProgressControl() {
      InitializeComponent();
      Initialize();

      //Xaml上で Text="{Binding Path=Message,Mode=TwoWay}" とすると初期化が動かなくなる。
      //Message関数内部でtextに対して初期化作業が動くため。
      Binding binding = new Binding("Message");
      binding.Source = this;
      binding.Mode = BindingMode.TwoWay;
      this.message.SetBinding(TextBlock.TextProperty, binding);

    }

    //初期状態に戻す
    public void Initialize() {
      this.message.Text = DEFAULT_MESSAGE;
      this.progressBar.Minimum = DEFAULT_MIN;
      this.progressBar.Maximum = DEFAULT_MAX;
      this.progressBar.Value = DEFAULT_VALUE;

      this.UpdateProgress();
    }

    ///
    /// プロパティ
    /// 
    public static readonly DependencyProperty MessageProperty =
        DependencyProperty.Register("Message", typeof(String),
        typeof(ProgressControl));

    public String Message {
      get {
        return (string)GetValue(MessageProperty);
      }
      set {
        SetValue(MessageProperty, value);
      }
    }

    public Double Max {
      get {
        return this.progressBar.Maximum;
      }
      set {
        // Assigning the current value again skips the percentage update.
        if (value != this.progressBar.Maximum) {
          this.progressBar.Maximum = value;
          this.UpdateProgress();
        }
      }
    }

    public Double Min {
      get {
        return this.progressBar.Minimum;
      }
      set {
        if (value != this.progressBar.Minimum) {
          this.progressBar.Minimum = value;
          this.UpdateProgress();
        }
      }
    }

    public Double Value {
      get {
        return this.progressBar.Value;
      }
      set {
        if (value != this.progressBar.Value) {
          this.progressBar.Value = value;
          this.UpdateProgress();
        }
      }
    }

    ///
    /// Progressの値を更新する
    /// 
    private void UpdateProgress() {
      // Casting to decimal throws if a bound is NaN or infinite. Min 0, Max 10, Value 3 gives 0.3,
      // which P0 shows as a whole-number percentage such as 30%. When Max equals Min the text
      // shows 0% instead of dividing by zero.
      decimal min = (decimal)this.progressBar.Minimum;
      decimal max = (decimal)this.progressBar.Maximum;
      decimal val = (decimal)this.progressBar.Value;

      decimal range = max - min;
      decimal percent = 0;
      if (range != 0) percent = ((val - min) / (max - min));
      this.progress.Text = percent.ToString("P0");

      // Forces a layout pass so the new text is measured at once.
      this.UpdateLayout();
    }

  }
}
