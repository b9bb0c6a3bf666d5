/*
 * A source-control dialog whose legend factory returns the interactive legend.
 */
using DevExpress.CodeRush.Core;

namespace DevExpress.Refactor.Core {
  public class InteractiveSourceControlDialog : SourceControlDialog {
    protected override SCCHintLegend CreateSCCLegend() {
      return new InteractiveSCCHintLegend();
    }
  }
}
