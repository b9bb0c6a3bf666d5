/*
 * Abstract text view manager: wraps native text views and reports IME composition state; Start and
 * Stop default to no-ops.
 */
using DevExpress.CodeRush.VSCore;
using Microsoft.VisualStudio.TextManager.Interop;

namespace DevExpress.ZenmeRix.TextViews {
	public abstract class TextViewManager {
    public virtual void Start() { }
    public virtual void Stop() { }
    public abstract object CreateTextView(IVsTextView view);
    public abstract bool ImeCompositionActive { get; }
	}
}
