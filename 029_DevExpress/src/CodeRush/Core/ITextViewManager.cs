/*
 * Creates a TextView from a Visual Studio IVsTextView and reports whether IME composition is
 * active.
 */
using Microsoft.VisualStudio.TextManager.Interop;

namespace DevExpress.CodeRush.Core {

  public interface ITextViewManager {
    TextView CreateTextView(IVsTextView view);
    bool ImeCompositionActive { get; }
  }
}
