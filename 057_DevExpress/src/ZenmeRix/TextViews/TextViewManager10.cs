/*
 * Wraps shell text views in WPF-based text view objects and reports that no IME composition is
 * ever active.
 */
using DevExpress.CodeRush.Core;
using Microsoft.VisualStudio.TextManager.Interop;
namespace DevExpress.ZenmeRix.TextViews
{
    public class TextViewManager10 : TextViewManager
    {
        public override object CreateTextView(IVsTextView view)
        {
            return new DevExpress.ZenmeRix.Wpf.TextViews.WpfTextView(view);
        }
        public override bool ImeCompositionActive
        {
            get { return false; }
        }
    }
}
