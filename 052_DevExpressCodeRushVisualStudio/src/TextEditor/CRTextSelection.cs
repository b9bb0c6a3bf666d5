/*
 * Adapts a Visual Studio editor selection to the CodeRush ITextSelection interface on behalf of a
 * CRTextView. The constructor subscribes to the native SelectionChanged event and re-raises it as
 * Changed, and UnregisterEvents detaches that handler again. Offset properties read buffer
 * positions straight from the selection points. Line positions are built from the containing line
 * plus any virtual spaces. Selection modes are translated both ways, with Box kept as Box and
 * every other mode treated as Stream.
 */
using System;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.VisualStudio.Services;
using Microsoft.CodeAnalysis.Text;
using Microsoft.VisualStudio.Text;

namespace DevExpress.CodeRush.VisualStudio.TextEditor {
    class CRTextSelection : ITextSelection {
        CRTextView crTextView;
        Microsoft.VisualStudio.Text.Editor.ITextSelection textSelection;

        public CRTextSelection(CRTextView crTextView, Microsoft.VisualStudio.Text.Editor.ITextSelection textSelection) : base() {
            this.crTextView = crTextView;
            this.textSelection = textSelection;
            // This subscription stays in place until UnregisterEvents removes it.
            this.textSelection.SelectionChanged += TextSelection_SelectionChanged;
        }
        /// <summary>
        /// Exceptions thrown by Changed subscribers are logged, so they do not propagate back into
        /// the editor's event raising.
        /// </summary>
        private void TextSelection_SelectionChanged(object sender, EventArgs e) {
            try {
                Changed?.Invoke(this, e);
            }
            catch(Exception ex) {
                DevExpress.CodeRush.Platform.Diagnostics.Log.SendException(ex);
            }
        }
        /// <summary>
        /// The column is the point's offset within its line plus its virtual spaces: a point at
        /// offset 25 on a line starting at 20, with 3 virtual spaces, gives character 8.
        /// </summary>
        LinePosition CalculateLinePosition(VirtualSnapshotPoint virtualSnapshotPoint) {
            ITextSnapshotLine line = virtualSnapshotPoint.Position.GetContainingLine();
            return new LinePosition(line.LineNumber, virtualSnapshotPoint.Position.Position - line.Start.Position + virtualSnapshotPoint.VirtualSpaces);
        }
        internal void UnregisterEvents() {
            textSelection.SelectionChanged -= TextSelection_SelectionChanged;
        }
        public void Select(int anchorPointPosition, int activePointPosition) {
            ServiceExtensions.Select(textSelection, anchorPointPosition, activePointPosition);
        }
        public void Select(TextSpan span, bool isReserved) {
            ServiceExtensions.Select(textSelection, span, isReserved);
        }
        /// <summary>
        /// Lines are resolved against the view's current snapshot, and a character past the line's
        /// end becomes virtual space.
        /// </summary>
        public void Select(LinePosition start, LinePosition end) {
            ITextSnapshot snapshot = textSelection.TextView.TextSnapshot;
            var snapshotPointStart = new VirtualSnapshotPoint(snapshot.GetLineFromLineNumber(start.Line), start.Character);
            var snapshotPointEnd = new VirtualSnapshotPoint(snapshot.GetLineFromLineNumber(end.Line), end.Character);

            textSelection.Select(snapshotPointStart, snapshotPointEnd);
        }
        public void SetMode(TextSelectionMode mode) {
            // Any CodeRush mode other than Box is mapped to Stream.
            textSelection.Mode = mode == TextSelectionMode.Box ? Microsoft.VisualStudio.Text.Editor.TextSelectionMode.Box : Microsoft.VisualStudio.Text.Editor.TextSelectionMode.Stream;
        }
        public void Clear() {
            textSelection.Clear();
        }
        /// <summary>
        /// These offsets ignore virtual spaces, unlike StartLinePosition and EndLinePosition.
        /// </summary>
        public int ActivePointPosition {
            get { return textSelection.ActivePoint.Position.Position; }
        }
        public int AnchorPointPosition {
            get { return textSelection.AnchorPoint.Position.Position; }
        }
        public int EndPosition {
            get { return textSelection.End.Position.Position; }
        }
        public bool IsEmpty {
            get { return textSelection.IsEmpty; }
        }
        public bool IsReversed {
            get { return textSelection.IsReversed; }
        }
        public int StartPosition {
            get { return textSelection.Start.Position.Position; }
        }
        public TextSelectionMode Mode {
            get { return textSelection.Mode == Microsoft.VisualStudio.Text.Editor.TextSelectionMode.Box ? TextSelectionMode.Box : TextSelectionMode.Stream; }
        }
        public LinePosition StartLinePosition {
            // An empty selection reports LinePosition.Zero rather than the caret's line and
            // column.
            get { return IsEmpty ? LinePosition.Zero : CalculateLinePosition(textSelection.Start); }
        }
        public LinePosition EndLinePosition {
            get { return IsEmpty ? LinePosition.Zero : CalculateLinePosition(textSelection.End); }
        }
        public event EventHandler Changed;
        /// <summary>
        /// The saved selection is created from the owning view's native text view, not from this
        /// wrapper's selection object.
        /// </summary>
        public ITextSavedSelection Save() {
            return new CRTextSavedSelection(crTextView.VisualStudioTextView);
        }
        public ITextView TextView {
            get { return crTextView; }
        }
    }
}
