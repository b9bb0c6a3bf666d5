/*
 * Holds one adornment together with its WPF visual and an optional snapshot span. SetSnapshot
 * re-anchors that span on a newer snapshot, leaving span-less adornments untouched.
 */
using System;
using System.Windows;
using DevExpress.ZenmeRix.Adornments;
using Microsoft.VisualStudio.Text;

namespace DevExpress.ZenmeRix.MefComponents {
    public class AdornmentData {
        #region Members
        internal AdornmentData(AdornmentBase adornment, SnapshotSpan? span, UIElement visual) {
            this.Adornment = adornment;
            this.Span = span;
            this.Visual = visual;
        }
        #endregion

        internal void SetSnapshot(ITextSnapshot snapshot) {
            if (!Span.HasValue)
                return;
            // Edge-inclusive tracking means text inserted exactly at either end of the span
            // becomes part of it, so the span grows rather than being pushed aside.
            Span = Span.Value.TranslateTo(snapshot, SpanTrackingMode.EdgeInclusive);
        }
        internal AdornmentBase Adornment { get; private set; }
        internal SnapshotSpan? Span { get; private set; }
        internal UIElement Visual { get; private set; }
    }
}
