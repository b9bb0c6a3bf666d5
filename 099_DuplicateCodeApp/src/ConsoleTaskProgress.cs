/*
 * Implements ITaskProgress for the console: ShowMessage prints each message on its own line, the
 * other progress calls do nothing, and Cancel sets a flag that IsCancelled reports.
 */
using System;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;

namespace DuplicateCodeApp {
  public class ConsoleTaskProgress : ITaskProgress {
    /// <summary>
    /// Only Cancel sets this and nothing clears it, so a cancelled instance stays cancelled.
    /// </summary>
    private bool _IsCancelled;
    #region Members from ITaskProgress
    public void Start(int count) {
    }

    public void UpdateProgress() {
    }

    public void ShowMessage(string msg) {
      Console.WriteLine(msg);
    }

    public void Cancel() {
      _IsCancelled = true;
    }

    public void ProgressMessage(string msg) {
    }

    public bool IsCancelled {
      get { return _IsCancelled; }
    }
    #endregion

    #region Members from ITaskProgress
    public void Stop() {
    }
    #endregion
  }
}
