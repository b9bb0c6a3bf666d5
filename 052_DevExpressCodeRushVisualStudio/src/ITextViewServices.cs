/*
 * Lists the open text views and finds the objects kept for a view, whether it is given as a WPF
 * view, a Visual Studio view or a CodeRush view. It also exposes the active view and raises events
 * when views are attached or detached.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.TextEditor;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.TextManager.Interop;

namespace DevExpress.CodeRush.VisualStudio
{
    internal interface ITextViewServices
    {
        IEnumerable<IVsTextView> GetAllViews();
        ITextViewObjects GetTextViewObjects(IWpfTextView wpfTextView);
        ITextViewObjects GetTextViewObjects(IVsTextView wpfTextView);
        ITextViewObjects GetTextViewObjects(DevExpress.CodeRush.TextEditor.ITextView wpfTextView);
        IVsTextView ActiveView { get; }

        event EventHandler<TextViewEventArgs> ViewAttached;
        event EventHandler<TextViewEventArgs> ViewDetached;
    }
}
