/*
 * Supplies a popup presenter for a completion session that shows an IntelliRushView, tells the
 * editor where to anchor it and passes mouse-wheel input to its view model. PresentationSpan maps
 * the applicable span of the selected completion set up to the view's top-level buffer so the
 * popup sits next to visible text. When the session is dismissed, the presenter unsubscribes and
 * removes one entry from the text view's property collection. That entry's key is found by
 * matching type names and is cached in a static field shared by all presenters. Every other mouse
 * event is ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Adornments;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Utilities;
using DevExpress.CodeRush.Intellisense.UI;
using DevExpress.CodeRush.Platform.Diagnostics;

namespace DevExpress.CodeRush.VSIntelliRush {
    public class IntelliRushPresenter : IPopupIntellisensePresenter, IIntellisensePresenter, IMouseProcessor {
        ICompletionSession session;
        IntelliRushView view;
        /// <summary>
        /// Shared by every instance and stays null until a matching key is found. A search that
        /// finds nothing is therefore repeated on the next dismissal, while a type that was found
        /// is reused without searching again.
        /// </summary>
        static Type theKey = null;

        public IntelliRushPresenter(ICompletionSession session, IntelliRushView view) {
            this.session = session;
            this.session.Dismissed += ehSessionDismissed;
            this.view = view;
        }
        /// <summary>
        /// Scans the property keys for a Type that is a generic Dictionary in
        /// System.Collections.Generic whose two type arguments have exactly the full names tested
        /// below, and returns the first match. A null collection, no match or any exception gives
        /// null, and the exception is logged.
        /// </summary>
        Type GetTargetKey(PropertyCollection properties) {
            try {
                if (properties == null)
                    return null;
                foreach (KeyValuePair<Object, Object> pair in properties.PropertyList) {
                    if (pair.Key is Type) {
                        Type oType = pair.Key as Type;
                        // "Dictionary`2" is the runtime name of a generic type with two type
                        // parameters, so any other Dictionary shape is skipped.
                        if (oType.IsGenericType && oType.IsClass && oType.Name == "Dictionary`2" && oType.Namespace == "System.Collections.Generic") {
                            Type[] genericArgTypes = oType.GetGenericArguments();
                            if (genericArgTypes != null && genericArgTypes.Length == 2)
                                if (genericArgTypes[0].FullName == "Microsoft.VisualStudio.Text.Utilities.WeakReferenceForDictionaryKey" && genericArgTypes[1].FullName == "Microsoft.VisualStudio.Text.Editor.Implementation.PopupAgent+PopupOrWindowContainer") {
                                    return oType;
                                }
                        }
                    }
                }
                return null;
            }
            catch (Exception ex) {
                Log.SendException(ex);
                return null;
            }
        }

        /// <summary>
        /// Unsubscribes first so the handler runs only once per session, even when the later steps
        /// return early or throw.
        /// </summary>
        void ehSessionDismissed(object sender, EventArgs e) {
            try {
                if (session != null)
                    session.Dismissed -= ehSessionDismissed;
                if (session == null || session.TextView == null || session.TextView.Properties == null)
                    return;
                if (theKey == null)
                    theKey = GetTargetKey(session.TextView.Properties);
                // Removes the entry from this view's own property collection, using the cached
                // type as the key.
                if (theKey != null)
                    session.TextView.Properties.RemoveProperty(theKey);
            }
            catch (Exception ex) {
                Log.SendException(ex);
            }
        }
        #region IIntellisensePresenter Members

        IIntellisenseSession IIntellisensePresenter.Session { get { return this.session; } }

        #endregion

        #region IPopupIntellisensePresenter Members

        /// <summary>
        /// Reads and writes the opacity of the view itself, so it needs a non-null view.
        /// </summary>
        public double Opacity { get { return SurfaceElement.Opacity; } set { SurfaceElement.Opacity = value; } }

        /// <summary>
        /// No popup styles are requested and they never change; PopupStylesChanged,
        /// SurfaceElementChanged and PresentationSpanChanged are not raised anywhere in this class.
        /// </summary>
        public PopupStyles PopupStyles { get { return PopupStyles.None; } }

        public event EventHandler<ValueChangedEventArgs<PopupStyles>> PopupStylesChanged;

        public event EventHandler SurfaceElementChanged;

        public Microsoft.VisualStudio.Text.ITrackingSpan PresentationSpan {
            // Returns null when there is no session, selected completion set or text view.
            // Otherwise it takes the applicable span in its own buffer's current snapshot and maps
            // it up to the view's top-level buffer with the span's tracking mode. It then returns
            // the first mapped piece as an edge-inclusive tracking span on that buffer's current
            // snapshot. For example, a span that maps to two pieces in the view buffer is anchored
            // only at the first piece, and a span that maps to nothing throws
            // InvalidOperationException.
            get {
                if (session == null || session.SelectedCompletionSet == null)
                    return null;
                if (session.TextView == null)
                    return null;
                ITrackingSpan visTrackingSpan = session.SelectedCompletionSet.ApplicableTo;
                Microsoft.VisualStudio.Text.SnapshotSpan baseSpan = visTrackingSpan.GetSpan(visTrackingSpan.TextBuffer.CurrentSnapshot);
                Microsoft.VisualStudio.Text.NormalizedSnapshotSpanCollection projectedSpans = session.TextView.BufferGraph.MapUpToBuffer(
                   baseSpan,
                   visTrackingSpan.TrackingMode,
                   session.TextView.TextBuffer);

                if (projectedSpans.Count <= 0)
                    throw new InvalidOperationException("Completion Session Applicable-To Span is invalid.  It doesn't map to a span in the session's text view.");

                Microsoft.VisualStudio.Text.SnapshotSpan visibleSpan = projectedSpans[0];
                return session.TextView.TextBuffer.CurrentSnapshot.CreateTrackingSpan(visibleSpan.Span, Microsoft.VisualStudio.Text.SpanTrackingMode.EdgeInclusive);
            }
        }

        public event EventHandler PresentationSpanChanged;

        /// <summary>
        /// The popup is placed through the space reservation manager with this name.
        /// </summary>
        public string SpaceReservationManagerName { get { return "completion"; } }

        public System.Windows.UIElement SurfaceElement { get { return this.view; } }

        #endregion

        /// <summary>
        /// Null when there is no view or when its DataContext is not an IntelliRushViewModel.
        /// </summary>
        public IntelliRushViewModel RootViewModel { get { return view == null ? null : view.DataContext as IntelliRushViewModel; } }

        #region IMouseProsessor Members

        void IMouseProcessor.PreprocessMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e) { }

        void IMouseProcessor.PostprocessMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e) { }

        void IMouseProcessor.PreprocessMouseRightButtonDown(System.Windows.Input.MouseButtonEventArgs e) { }

        void IMouseProcessor.PostprocessMouseRightButtonDown(System.Windows.Input.MouseButtonEventArgs e) { }

        void IMouseProcessor.PreprocessMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e) { }

        void IMouseProcessor.PostprocessMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e) { }

        void IMouseProcessor.PreprocessMouseRightButtonUp(System.Windows.Input.MouseButtonEventArgs e) { }

        void IMouseProcessor.PostprocessMouseRightButtonUp(System.Windows.Input.MouseButtonEventArgs e) { }

        void IMouseProcessor.PreprocessMouseUp(System.Windows.Input.MouseButtonEventArgs e) { }

        void IMouseProcessor.PostprocessMouseUp(System.Windows.Input.MouseButtonEventArgs e) { }

        void IMouseProcessor.PreprocessMouseDown(System.Windows.Input.MouseButtonEventArgs e) { }

        void IMouseProcessor.PostprocessMouseDown(System.Windows.Input.MouseButtonEventArgs e) { }

        void IMouseProcessor.PreprocessMouseMove(System.Windows.Input.MouseEventArgs e) { }

        void IMouseProcessor.PostprocessMouseMove(System.Windows.Input.MouseEventArgs e) { }

        /// <summary>
        /// Mouse wheel is the only mouse input acted on. It reaches the view model before the
        /// editor handles it, and nothing happens when no view model is set.
        /// </summary>
        void IMouseProcessor.PreprocessMouseWheel(System.Windows.Input.MouseWheelEventArgs e) {
            if (this.RootViewModel != null)
                this.RootViewModel.PreprocessMouseWheel(e);
        }

        void IMouseProcessor.PostprocessMouseWheel(System.Windows.Input.MouseWheelEventArgs e) { }

        void IMouseProcessor.PreprocessMouseEnter(System.Windows.Input.MouseEventArgs e) { }

        void IMouseProcessor.PostprocessMouseEnter(System.Windows.Input.MouseEventArgs e) { }

        void IMouseProcessor.PreprocessMouseLeave(System.Windows.Input.MouseEventArgs e) { }

        void IMouseProcessor.PostprocessMouseLeave(System.Windows.Input.MouseEventArgs e) { }

        void IMouseProcessor.PreprocessDragLeave(System.Windows.DragEventArgs e) { }

        void IMouseProcessor.PostprocessDragLeave(System.Windows.DragEventArgs e) { }

        void IMouseProcessor.PreprocessDragOver(System.Windows.DragEventArgs e) { }

        void IMouseProcessor.PostprocessDragOver(System.Windows.DragEventArgs e) { }

        void IMouseProcessor.PreprocessDragEnter(System.Windows.DragEventArgs e) { }

        void IMouseProcessor.PostprocessDragEnter(System.Windows.DragEventArgs e) { }

        void IMouseProcessor.PreprocessDrop(System.Windows.DragEventArgs e) { }

        void IMouseProcessor.PostprocessDrop(System.Windows.DragEventArgs e) { }

        void IMouseProcessor.PreprocessQueryContinueDrag(System.Windows.QueryContinueDragEventArgs e) { }

        void IMouseProcessor.PostprocessQueryContinueDrag(System.Windows.QueryContinueDragEventArgs e) { }

        void IMouseProcessor.PreprocessGiveFeedback(System.Windows.GiveFeedbackEventArgs e) { }

        void IMouseProcessor.PostprocessGiveFeedback(System.Windows.GiveFeedbackEventArgs e) { }

        #endregion

    }
}
