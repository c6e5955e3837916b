/*
 * Holds one progress snapshot for a main step and a sub step, each with a caption, range and
 * value. The constructor starts both at 0 within 0 to 1.
 */
namespace CloudFileServer.Lib.Progress {
  using System;

  public class ProgressData {
    public ProgressData() {
      MainMax = 1;
      MainMin = 0;
      MainValue = 0;
      SubMax = 1;
      SubMin = 0;
      SubValue = 0;
    }

    public String MainProcess { get; set; }

    public Double MainMax { get; set; }

    public Double MainMin { get; set; }

    public Double MainValue { get; set; }

    public String SubProcess { get; set; }

    public Double SubMax { get; set; }

    public Double SubMin { get; set; }

    public Double SubValue { get; set; }
  }
}
