/*
 * Loads a solution file by parsing it through TestSolutionInfo, passing itself as the parser's
 * progress callback. Load wraps the parse with a start message and a timing message. The caller's
 * ITaskProgress is held in a field only while GetSolution runs, and the IProgressCallback members
 * forward to it through that field. Outside a load every callback does nothing and Canceled
 * reports false.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using DevExpress.ZenmeRix.StandAlone;

namespace DuplicateCodeApp {
  public class FileSolutionInfo : ISolutionInfo, IProgressCallback {
    public FileSolutionInfo(string solutionFilePath) {
      _SolutionFilePath = solutionFilePath;
    }
    #region ISolutionInfo members
    private string _SolutionFilePath;
    private SolutionElement ParseSolution(string solutionPath, ITaskProgress progress) {
      TestSolutionInfo solutionInfo = new TestSolutionInfo(solutionPath);
      DevExpress.ZenmeRix.Win32.HighResolutionTimer timer = DevExpress.ZenmeRix.Win32.HighResolutionTimer.StartNew();
      if (progress != null)
        progress.ShowMessage("Parsing solution...");
      // This is set before GetSolution so that parser callbacks made during the parse reach the
      // caller's progress object.
      _TaskProgress = progress;  
      SolutionElement result = solutionInfo.GetSolution(this);
      // Stop returns the elapsed time, which the message below reports in seconds.
      double time = timer.Stop();
      if (progress != null) {
        progress.ShowMessage(string.Format("Done in {0} sec.", time));
        // An empty message leaves a blank line after the timing output.
        progress.ShowMessage(string.Empty);
      }
      _TaskProgress = null;
      return result;
    }
    public SolutionElement Load(ITaskProgress progress) {
      return ParseSolution(_SolutionFilePath, progress);
    }
    #endregion
    #region IProgressCallback implementation
    private ITaskProgress _TaskProgress;
    #region IProgressCallback Members
    void IProgressCallback.Message(string message) {
      if (_TaskProgress != null)
        _TaskProgress.ShowMessage(message);
    }

    void IProgressCallback.Message(string format, params string[] args) {
      // The text is formatted here because ITaskProgress.ShowMessage accepts only a finished
      // string.
      if (_TaskProgress != null)
        _TaskProgress.ShowMessage(string.Format(format, args));
    }

    void IProgressCallback.Start(int count) {
      if (_TaskProgress != null)
        _TaskProgress.Start(count);
    }

    void IProgressCallback.UpdateProgress() {
      if (_TaskProgress != null)
        _TaskProgress.UpdateProgress();
    }

    void IProgressCallback.ProgressMessage(string msg) {
      if (_TaskProgress != null)
        _TaskProgress.ProgressMessage(msg);
    }

    bool IProgressCallback.Canceled {
      get {
        // With no load in progress this is false, so the parser is never told to stop.
        return _TaskProgress != null && _TaskProgress.IsCancelled;
      }
    }
    #endregion
    #endregion
  }
}
