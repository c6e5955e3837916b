/*
 * Relays ProgressData snapshots to a ProgressDialog by copying every field onto it on the dialog's
 * dispatcher thread. Completion and errors leave the dialog unchanged.
 */
namespace CloudFileServer.Lib.Progress {
  using System;

  public class ProgressObserver : IObserver<ProgressData> {
    private ProgressDialog _ui;

    public ProgressObserver(ProgressDialog ui) {
      _ui = ui;
    }

    #region IObserver<ProgressData> メンバ

    public void OnCompleted() {
    }

    public void OnError(Exception error) {
    }

    //progressDataが送られてきたらUIに反映させる
    public void OnNext(ProgressData value) {
      UpdateUI(() => {
        _ui.MainProcess = value.MainProcess;
        // Max and Min are set before Value, so the bar's coercion of Value into its range uses the
        // new range.
        _ui.MainMax = value.MainMax;
        _ui.MainMin = value.MainMin;
        _ui.MainValue = value.MainValue;

        _ui.SubProcess = value.SubProcess;
        _ui.SubMax = value.SubMax;
        _ui.SubMin = value.SubMin;
        _ui.SubValue = value.SubValue;
      });
    }

    private void UpdateUI(Action action) {
      // On the UI thread the update runs inline; from any other thread Invoke blocks the caller
      // until it finishes.
      if (_ui.Dispatcher.CheckAccess())
        action();
      else
        _ui.Dispatcher.Invoke(action);
    }

    #endregion
  }
}
