/*
 * Editor line transform source that reports, for each formatted line, the transform the CodeRush
 * view holds for that line's number. When the Visual Studio view closes, it removes its singleton
 * property, unsubscribes and clears its references. After that, every query returns the identity
 * transform.
 */
using System;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.VisualStudio.TextEditor;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Formatting;

namespace DevExpress.CodeRush.VisualStudio.LineTransformations {
    class WpfTextViewLineTransformSource : ILineTransformSource {
        IWpfTextView wpfTextView;
        CRTextView view;

        public WpfTextViewLineTransformSource(CRTextView view) {
            this.view = view;
            if(view != null && view.VisualStudioWpfTextView != null)
                this.wpfTextView = view.VisualStudioWpfTextView;

            if (this.wpfTextView != null) {
                wpfTextView.Closed += OnWpfTextViewClosed;
            }
        }

        void OnWpfTextViewClosed(object sender, EventArgs e) {
            try {
                if (wpfTextView != null && wpfTextView.Properties != null) {
                    var key = typeof(WpfTextViewLineTransformSource);
                    if (wpfTextView.Properties.ContainsProperty(key))
                        wpfTextView.Properties.RemoveProperty(key);
                    wpfTextView.Closed -= OnWpfTextViewClosed;
                }
                wpfTextView = null;
                view = null;
            }
            catch (Exception ex) {
                Log.SendException(ex);
            }
        }

        public LineTransform GetLineTransform(ITextViewLine line, double yPosition, ViewRelativePosition placement) {
            if (line == null || view == null)
                return new LineTransform(1.0d);
            try {
                // Lines are looked up by the snapshot line number of their start position. Any
                // exception falls back to the identity transform instead of reaching the editor's
                // layout.
                int lineNumber = line.Snapshot.GetLineNumberFromPosition(line.Start.Position);
                return view.GetLineTransformation(lineNumber);
            }
            catch {
                return new LineTransform(1.0d);
            }
        }
    }
}
