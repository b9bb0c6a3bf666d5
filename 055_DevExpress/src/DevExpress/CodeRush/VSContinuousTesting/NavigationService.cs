/*
 * Opens a file in Visual Studio, then places the caret at a 1-based line and column and scrolls it
 * to the center of the view.
 */
namespace DevExpress.CodeRush.VSContinuousTesting {
    using System.ComponentModel.Composition;
    using DevExpress.CodeRush.ContinuousTesting.Core;
    using DevExpress.CodeRush.VisualStudio;
    using Microsoft.VisualStudio.Text.Editor;
    using Microsoft.VisualStudio.TextManager.Interop;

    [Export(typeof(INavigationService))]
    public class NavigationService : INavigationService {
        [Import]
        public IVsServices VsServices{ get; set; }

        public void NavigateTo(string filePath, int line, int offset) {
            if (string.IsNullOrEmpty(filePath))
                return;

            // The freshly opened file is expected to become the active view; if either view is
            // missing, the method stops before moving the caret.
            VsServices.OpenCodeFile(filePath);

            IWpfTextView wpfTextView = VsServices.GetActiveWpfTextView();
            if (wpfTextView == null)
                return;

            IVsTextView textView = VsServices.GetActiveVsTextView();
            if (textView == null)
                return;

            textView.SetCaretPos(line - 1, offset - 1);
            wpfTextView.Caret.EnsureVisible();
            wpfTextView.ViewScroller.EnsureSpanVisible(
                wpfTextView.GetTextElementSpan(wpfTextView.Caret.Position.BufferPosition),
                EnsureSpanVisibleOptions.AlwaysCenter);
        }
    }
}
