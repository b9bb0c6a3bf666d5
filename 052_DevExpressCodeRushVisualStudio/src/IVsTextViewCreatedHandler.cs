/*
 * Handles a text view given as both its IVsTextView adapter and its WPF view.
 */
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.TextManager.Interop;

namespace DevExpress.CodeRush.VisualStudio
{
    public interface IVsTextViewCreatedHandler
    {
        void Handle(IVsTextView textViewAdapter, IWpfTextView wpfView);
    }
}
