/*
 * Hooks into the WPF editor's mouse pipeline so add-in listeners can see, and veto, left button
 * presses and wheel turns. The editor asks the exported provider for one processor per code
 * document view, and the provider hands each processor the imported IVSEvents. For a left press or
 * a wheel turn, the processor wraps the WPF event in EditorMouseEventArgs and raises it through
 * IVSEvents. If Cancel is set afterwards, it marks the WPF event handled. Right presses go only to
 * the base.
 */
using Microsoft.VisualStudio.Text.Editor;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using Microsoft.VisualStudio.Utilities;

namespace DevExpress.CodeRush.VisualStudio
{
    public class MouseProcessor : MouseProcessorBase
    {
        readonly IVSEvents vsEvents;
        readonly IWpfTextView textView;
        public MouseProcessor(IVSEvents vsEvents, IWpfTextView textView)
        {
            this.vsEvents = vsEvents;
            this.textView = textView;
        }
        private IWpfTextView GetActiveTextView()
        {
            // This returns null when no services instance exists, and GetEditorMouseEventArgs then
            // treats that as having no view.
            IVsServices vsServices = VSServices.Instance;
            return vsServices?.GetActiveWpfTextView();
        }

        private EditorMouseEventArgs GetEditorMouseEventArgs(System.Windows.Input.MouseEventArgs e)
        {
            // Uses the view this processor was created for, or the active view from the services
            // singleton when none was given.
            IWpfTextView view = textView ?? GetActiveTextView();
            if (view == null)
                return null;
            var args = new EditorMouseEventArgs(view, e);
            return args;
        }

        private void ProcessMouseEvent(MouseButtonEventArgs e, out bool cancel)
        {
            // Cancel starts false, so the event goes on as normal when no view is found or when no
            // listener asks to cancel.
            cancel = false;
            EditorMouseEventArgs args = GetEditorMouseEventArgs(e);
            if (args == null)
                return;
            // Listeners receive this same args object and may set Cancel on it, and that value is
            // read back once they return.
            vsEvents.RaiseVSEditorMouseDown(args);
            cancel = args.Cancel;
        }

        private void ProcessMouseWheel(MouseWheelEventArgs e, out bool cancel)
        {
            cancel = false;
            EditorMouseEventArgs args = GetEditorMouseEventArgs(e);
            if (args == null)
                return;
            vsEvents.RaiseVSEditorMouseWheel(args);
            cancel = args.Cancel;
        }

        public override void PreprocessMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.PreprocessMouseLeftButtonDown(e);
            bool cancel;
            ProcessMouseEvent(e, out cancel);
            // Marking the routed event handled is how a listener's veto is passed back to the
            // editor.
            if (cancel)
                e.Handled = true;
        }
        public override void PreprocessMouseRightButtonDown(MouseButtonEventArgs e)
        {
            base.PreprocessMouseRightButtonDown(e);
            // NOTICE: we currently don't have a right mouse down event we can handle
        }
        public override void PreprocessMouseWheel(MouseWheelEventArgs e)
        {
            base.PreprocessMouseWheel(e);
            bool cancel;
            ProcessMouseWheel(e, out cancel);
            if (cancel)
                e.Handled = true;
        }
    }

    [Export(typeof(IMouseProcessorProvider))]
    [TextViewRole(PredefinedTextViewRoles.Document)]
    [ContentType("code")]
    [Name("TestRunnerProcessorProvider")]
    [Order(Before = "VisualStudioMouseProcessor")]
    class MouseProcessorProvider : IMouseProcessorProvider
    {
        [Import]
        private IVSEvents VSEvents { get; set; }

        public IMouseProcessor GetAssociatedProcessor(IWpfTextView wpfTextView)
        {
            // Each view gets its own processor holding that view, so its events use that view
            // rather than the active one.
            return new MouseProcessor(VSEvents, wpfTextView);
        }
    }
}
