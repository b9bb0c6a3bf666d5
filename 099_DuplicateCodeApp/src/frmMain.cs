using System.Drawing;
using System.Windows.Forms;
using CR_DuplicateCodeUI;
using DevExpress.CodeRush.StaticAnalysisTools.DuplicateCode;
using DevExpress.CodeRush.StructuralParser;

namespace DuplicateCodeApp {
  /// <summary>
  /// The duplicate-code program's window: 006's duplicate-code view over the stand-alone engine
  /// that the console runs. The view's refresh asks for a solution file and searches it
  /// (OpenSolution searches a given file); the clusters found are listed in the view. The
  /// options are the stand-alone tool's (StandAloneDuplicateCodeOptions).
  /// </summary>
  public class frmMain : Form, IDuplicateCodeOwnerWindow {
    readonly StandAloneDuplicateCodeAnalysisEngine _Engine = new StandAloneDuplicateCodeAnalysisEngine();
    readonly DuplicateCodeUIControl _View = new DuplicateCodeUIControl();

    public frmMain() {
      Text = "Duplicate Code";
      ClientSize = new Size(900, 600);
      _View.Dock = DockStyle.Fill;
      _View.ShowMenuBar = true;
      Controls.Add(_View);
      _Engine.Start();
      _View.SetServices(this, _Engine);
    }

    /// <summary>
    /// Parses the solution and starts the search on it; the view lists the result when the search
    /// is done.
    /// </summary>
    public void OpenSolution(string solutionPath) {
      SolutionElement solution = new FileSolutionInfo(solutionPath).Load(_View);
      if (solution != null)
        _Engine.ForceAnalysis(_View, solution);
    }

    protected override void OnFormClosed(FormClosedEventArgs e) {
      _View.SaveOptions();
      _Engine.Stop();
      base.OnFormClosed(e);
    }

    bool IDuplicateCodeOwnerWindow.IsVisible {
      get { return Visible; }
    }
    DuplicateCodeOptions IDuplicateCodeOwnerWindow.LoadOptions() {
      return StandAloneDuplicateCodeOptions.LoadOptions().ToDuplicateCodeOptions();
    }
    void IDuplicateCodeOwnerWindow.SaveOptions(DuplicateCodeOptions options) {
      StandAloneDuplicateCodeOptions.FromDuplicateCodeOptions(options).Save();
    }
  }
}
