/*
 * A text change control panel that takes its button captions and locked-file notice from the
 * UI.TextReplacer resources and creates an interactive progress bar.
 */
using DevExpress.CodeRush.PlugInCore;

namespace DevExpress.Refactor.Core {
  public class InteractiveTextChangePanel : TextChangeControlPanel {
    public InteractiveTextChangePanel() {
    }
    protected override void LoadUserInterfaceText() {
      _ReplaceButtonText = UI.TextReplacer.AcceptDescription;
      _PreviousButtonText = UI.TextReplacer.ShowPreviousDescription;
      _NextButton = UI.TextReplacer.ShowNextDescription;
      _SuspendButtonText = UI.TextReplacer.SuspendDescription;
      _StopButtonText = UI.TextReplacer.StopDescription;
      _ReplaceAllButtonText = UI.TextReplacer.AcceptAllDescription;
      _LockedFileShortInformation = UI.TextReplacer.LockedFileShortInformation;
    }
    /// <summary>
    /// The width and height arrive from the caller and go to the progress bar unchanged.
    /// </summary>
    protected override HintProgressBar CreateProgressBar(int width, int height) {
      return new InteractiveHintProgressBar(width, height);
    }
  }
}
