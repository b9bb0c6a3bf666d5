/*
 * Event data that wraps an optional WPF text view. The internal constructors go through the
 * virtual ClearValues and SetValues, so derived argument types can reset or fill their extra state
 * the same way.
 */
using System;
using Microsoft.VisualStudio.Text.Editor;

namespace DevExpress.CodeRush.VisualStudio {
    public class EditorEventArgs : EventArgs {
        IWpfTextView wpfView;

        internal EditorEventArgs() {
            ClearValues();
        }
        internal EditorEventArgs(IWpfTextView view) {
            SetValues(view);
        }
        protected internal virtual void ClearValues() {
            wpfView = null;
        }
        protected internal virtual void SetValues(IWpfTextView view) {
            this.wpfView = view;
        }
        /// <summary>
        /// Falls back to a fixed message when no view is assigned, so a cleared instance still
        /// yields readable text.
        /// </summary>
        public override string ToString() {
            if (wpfView != null) {
                return wpfView.ToString();
            }
            return "TextView is not assigned.";
        }

        public IWpfTextView TextView { get { return wpfView; } }
    }
}
