/*
 * Static helpers that link the CodeRush TextView and TextDocument model to the Visual Studio WPF
 * editor, mostly through the adapters factory held by VisualStudioServices. Conversions run in
 * chains: a CodeRush view yields its IVsTextView, then the IWpfTextView, whose property bag holds
 * the extension manager; a WPF view goes back through its adapter to the CodeRush view lookup.
 * Most helpers return null, false or zero offsets rather than throwing when the factory, view or
 * visual is unavailable. Visibility checks compare line numbers against either the CodeRush view's
 * top and bottom lines or the first and last formatted WPF view lines.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.ZenmeRix.Wpf;
using Microsoft.VisualStudio.Editor;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Formatting;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;
using VsTextMgr = Microsoft.VisualStudio.TextManager.Interop;

namespace DevExpress.ZenmeRix.MefComponents {
    public class TextViewServices {
        public static WpfTextViewExtensionManager GetViewManager(TextView view) {
            if (view == null)
                return null;
            IWpfTextView wpfView = GetTextView(view);
            if (wpfView == null)
                return null;
            // GetProperty throws if the property bag has no entry under this key, unlike the null
            // returns above, so the manager must already be stored on the view.
            return wpfView.Properties.GetProperty<WpfTextViewExtensionManager>("CR_TextViewExtensionManager");
        }
        public static IWpfTextView GetTextView(TextView textView) {
            if (textView == null)
                return null;
            // Until the adapters factory is assigned, this lookup and the others that use the
            // factory yield null.
            IVsEditorAdaptersFactoryService factory = VisualStudioServices.VsEditorAdaptersFactoryService;
            if (factory != null)
                return factory.GetWpfTextView(textView.VsTextView);
            return null;
        }
        public static VsTextMgr.IVsTextView GetTextView(IWpfTextView textView) {
            if (textView == null)
                return null;
            IVsEditorAdaptersFactoryService factory = VisualStudioServices.VsEditorAdaptersFactoryService;
            if (factory != null)
                return factory.GetViewAdapter(textView);
            return null;
        }
        public static TextView GetZenmeRixTextView(IWpfTextView wpfTextView) {
            VsTextMgr.IVsTextView vsTextView = GetTextView(wpfTextView);
            if (vsTextView == null)
                return null;
            return DevExpress.CodeRush.Core.CodeRush.TextViews.FindTextView(vsTextView);
        }
        public static Point GetTextViewHostOffset(IWpfTextView view) {
            double xOffset, yOffset;
            GetTextViewHostOffset(view, out xOffset, out yOffset);
            return new Point((Coordinate)xOffset, (Coordinate)yOffset);
        }
        /// <summary>
        /// The offset is the view's top-left corner minus the host control's top-left, both in
        /// screen coordinates. For example, a view at (310,145) and a host at (300,100) give
        /// (10,45). Both values stay 0 for a visual with no presentation source, because
        /// PointToScreen would throw there. An exception in the host lookup, including a null host,
        /// is swallowed, and the values are left at 0.
        /// </summary>
        public static void GetTextViewHostOffset(IWpfTextView view, out double xOffset, out double yOffset) {
            xOffset = 0;
            yOffset = 0;
            if (view == null)
                return;
            FrameworkElement visual = view.VisualElement;
            if (visual == null || PresentationSource.FromDependencyObject(visual) == null)
                return;
            try {
                System.Windows.Point viewScreen = visual.PointToScreen(new System.Windows.Point(0, 0));
                System.Windows.Point hostScreen = VisualStudioServices.GetTextViewHost(view).HostControl.PointToScreen(new System.Windows.Point(0, 0));
                xOffset = viewScreen.X - hostScreen.X;
                yOffset = viewScreen.Y - hostScreen.Y;
            } catch { }
        }
        public static bool IsInView(TextView view, LanguageElement element) {
            if (view == null)
                return false;
            return IsInView(view, element.Range);
        }
        public static bool IsInView(TextView view, SourceRange range) {
            if (view == null)
                return false;
            return range.End.Line >= view.TopLine && range.Start.Line <= view.BottomLine;
        }
        public static bool IsInView(TextView view, SourcePoint point) {
            return IsInView(view, point.Line);
        }
        public static bool IsInView(TextView view, int line) {
            if (view == null)
                return false;
            return line >= view.TopLine && line <= view.BottomLine;
        }

        public static bool IsInView(IWpfTextView view, LanguageElement element) {
            if (view == null)
                return false;
            return IsInView(view.TextViewLines, element);
        }
        public static bool IsInView(IWpfTextView view, SourceRange range) {
            if (view == null)
                return false;
            return IsInView(view.TextViewLines, range);
        }
        public static bool IsInView(IWpfTextView view, SourcePoint point) {
            if (view == null)
                return false;
            return IsInView(view, point.Line);
        }
        public static bool IsInView(IWpfTextView view, int line) {
            if (view == null)
                return false;
            return IsInView(view.TextViewLines, line);
        }
        public static bool IsInView(IWpfTextViewLineCollection lines, LanguageElement element) {
            if (element == null)
                return false;
            return IsInView(lines, element.Range);
        }
        public static bool IsInView(IWpfTextViewLineCollection lines, SourceRange range) {
            // An empty range counts as not in view, even when its position is on screen.
            if (lines == null || range.IsEmpty)
                return false;
            // The cast selects one Count, because the collection inherits list interfaces over
            // both ITextViewLine and IWpfTextViewLine.
            int count = ((ICollection<ITextViewLine>)lines).Count;
            if (count == 0)
                return false;
            // The first and last formatted lines bound what is shown, and GetLineNumber turns each
            // into a number comparable with the range's lines. The zero-count check above keeps
            // the index count - 1 valid.
            IWpfTextViewLine firstLine = lines[0];
            IWpfTextViewLine lastLine = lines[count - 1];
            return range.End.Line >= firstLine.GetLineNumber() && range.Start.Line <= lastLine.GetLineNumber();
        }
        public static bool IsInView(IWpfTextViewLineCollection lines, SourcePoint point) {
            return IsInView(lines, point.Line);
        }
        public static bool IsInView(IWpfTextViewLineCollection lines, int line) {
            if (lines == null)
                return false;
            int count = ((ICollection<ITextViewLine>)lines).Count;
            if (count == 0)
                return false;
            IWpfTextViewLine firstLine = lines[0];
            IWpfTextViewLine lastLine = lines[count - 1];
            return line >= firstLine.GetLineNumber() && line <= lastLine.GetLineNumber();
        }
        /// <summary>
        /// EdgeInclusive makes the span grow when text is typed at either end, so a binding keeps
        /// covering insertions at its edges. The span is built on the current snapshot, so the
        /// range must describe that snapshot.
        /// </summary>
        public static ITrackingSpan CreateTrackingSpan(ITextView view, SourceRange range) {
            ITextSnapshot snapshot = GetCurrentSnapshot(view);
            return snapshot.CreateTrackingSpan(snapshot.GetSnapshotSpan(range).Span, SpanTrackingMode.EdgeInclusive);
        }
        public static ITextSnapshot GetCurrentSnapshot(ITextView view) {
            return view.TextBuffer.CurrentSnapshot;
        }
        /// <summary>
        /// A dispatcher is returned only for a visual attached to a presentation source, and
        /// Dispatch relies on that to choose where the action runs.
        /// </summary>
        public static Dispatcher GetDispatcher(IWpfTextView view) {
            if (view == null)
                return null;
            FrameworkElement visual = view.VisualElement;
            if (visual == null || PresentationSource.FromDependencyObject(visual) == null)
                return null;
            return view.VisualElement.Dispatcher;
        }
        /// <summary>
        /// With a dispatcher, the action is queued at Normal priority and this method returns
        /// before it runs. Without one, the action runs immediately on the calling thread, so
        /// callers must not rely on either ordering.
        /// </summary>
        public static void Dispatch(IWpfTextView view, System.Action action) {
            Dispatcher dispatcher = GetDispatcher(view);
            if (dispatcher == null)
                action.Invoke();
            else
                dispatcher.BeginInvoke(action, DispatcherPriority.Normal);
        }
        /// <summary>
        /// The buffer of the document's active WPF view is preferred. The method falls back to
        /// mapping the document's Visual Studio buffer adapter when there is no active view or it
        /// cannot be resolved.
        /// </summary>
        public static ITextBuffer GetTextBuffer(TextDocument document) {
            if (document == null)
                return null;
            TextView textView = document.ActiveView;
            if (textView == null)
                return GetDocumentBufferFromAdapter(document.VsTextBuffer);
            IWpfTextView wpfTextView = GetTextView(textView);
            if (wpfTextView == null)
                return GetDocumentBufferFromAdapter(document.VsTextBuffer);
            return wpfTextView.TextBuffer;
        }
        public static VsTextMgr.IVsTextBuffer GetTextBufferAdapter(ITextBuffer textBuffer) {
            IVsEditorAdaptersFactoryService factory = VisualStudioServices.VsEditorAdaptersFactoryService;
            if (factory != null)
                return factory.GetBufferAdapter(textBuffer);
            return null;
        }
        public static ITextBuffer GetDocumentBufferFromAdapter(VsTextMgr.IVsTextBuffer bufferAdapter) {
            IVsEditorAdaptersFactoryService factory = VisualStudioServices.VsEditorAdaptersFactoryService;
            if (factory != null)
                return factory.GetDocumentBuffer(bufferAdapter);
            return null;
        }
        /// <summary>
        /// This is the reverse of GetTextBuffer: the editor buffer is mapped to its adapter, which
        /// the CodeRush document list is searched for.
        /// </summary>
        public static TextDocument GetTextDocument(ITextBuffer textBuffer) {
            if (textBuffer == null)
                return null;
            VsTextMgr.IVsTextBuffer bufferAdapter = GetTextBufferAdapter(textBuffer);
            if (bufferAdapter == null)
                return null;
            // DevExpress.CodeRush.Core.CodeRush.Documents can be null, so it is checked before the lookup.
            if (DevExpress.CodeRush.Core.CodeRush.Documents == null)
                return null;
            return DevExpress.CodeRush.Core.CodeRush.Documents.FindTextDocument(bufferAdapter);
        }
        /// <summary>
        /// This check is stricter than the presentation-source checks above, because the visual
        /// must also be initialized and loaded. Any exception while probing the visual counts as
        /// invalid.
        /// </summary>
        public static bool HasValidVisual(IWpfTextView wpfTextView) {
            try {
                return wpfTextView != null
                    && wpfTextView.VisualElement != null
                    && wpfTextView.VisualElement.IsInitialized
                    && wpfTextView.VisualElement.IsLoaded
                    && PresentationSource.FromDependencyObject(wpfTextView.VisualElement) != null;
            } catch {
                return false;
            }
        }
    }
}
