/*
 * Computes the on-screen geometry of a span in one CRTextView, for use as an adornment frame. The
 * constructor resolves the line span into a virtual span in the view buffer's current snapshot.
 * CalculateTextSpanGeometry translates that span into the newest snapshot with the tracking mode
 * and asks GetRect for the rectangles at its start and end. GetRect combines character bounds from
 * the WPF view line with the point from GetPoint and trims the height according to the
 * line-alignment kind. CleanUp drops the view, after which geometry is zero and spans are empty.
 */
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.VisualStudio.TextEditor;
using Microsoft.CodeAnalysis.Text;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Formatting;
using System;
using System.Windows;

namespace DevExpress.CodeRush.VisualStudio.Adornments {
    class SpanCodeBinding : TextSpanFrame, IElementFrameWithSnapshotSpan {
        CRTextView textView;
        VirtualSnapshotSpan virtualSpan;
        IAlignedWithLine lineAligned;
        TextSpanTrackingMode trackingMode;

        public SpanCodeBinding(CRTextView textView, LinePositionSpan span, IAlignedWithLine lineAligned, TextSpanTrackingMode trackingMode) {
            this.textView = textView;
            // The span is fixed to the snapshot current at construction; later reads translate
            // forward from it.
            this.virtualSpan = GetVirtualSnapshotSpan(GetCurrentSnapshot(), span);
            this.HideInCollapsedSpan = true;
            this.lineAligned = lineAligned;
            this.trackingMode = trackingMode;
        }

        protected override TextSpanFrameGeometry CalculateTextSpanGeometry() {
            CRTextView crTextView = textView;
            if (crTextView == null)
                return TextSpanFrameGeometry.GetZeroGeometry();

            try {
                ITextSnapshot snapshot = GetCurrentSnapshot();
                if (snapshot == null)
                    return TextSpanFrameGeometry.GetZeroGeometry();

                // The translation uses the tracking mode but is not stored, so each call starts
                // from the constructor's snapshot again.
                VirtualSnapshotSpan vs = virtualSpan.TranslateTo(snapshot, trackingMode.ToSpanTrackingMode());
                VirtualSnapshotPoint x1y1 = vs.Start;
                VirtualSnapshotPoint x2y2 = vs.End;

                Rect start = GetRect(x1y1);
                // A zero-width span reuses the start rectangle instead of measuring the same point
                // twice.
                Rect end = start;
                if (x1y1 != x2y2)
                    end = GetRect(x2y2);

                TextSpanFrameGeometry result = new TextSpanFrameGeometry(start, end);
                Point pointOffset = crTextView.GetTextViewHostOffset();
                // The geometry is shifted back by the view host offset that CRTextView reports.
                result.Offset = new Point(-pointOffset.X, -pointOffset.Y);
                return result;
            } catch {
                return TextSpanFrameGeometry.GetZeroGeometry();
            }
        }

        protected ITextSnapshot GetCurrentSnapshot() {
            return textView?.VisualStudioWpfTextView?.TextBuffer?.CurrentSnapshot;
        }

        protected VirtualSnapshotSpan GetVirtualSnapshotSpan(ITextSnapshot textSnapshot, LinePositionSpan span) {
            ITextSnapshotLine line = textSnapshot.GetLineFromLineNumber(span.Start.Line);
            VirtualSnapshotPoint start = new VirtualSnapshotPoint(line, span.Start.Character);
            ITextSnapshotLine endLine = textSnapshot.GetLineFromLineNumber(span.End.Line);
            VirtualSnapshotPoint end = new VirtualSnapshotPoint(endLine, span.End.Character);
            return new VirtualSnapshotSpan(start, end);
        }

        protected virtual Point GetPoint(VirtualSnapshotPoint snapshotPoint) {
            if (textView?.TextBuffer == null)
                return new Point();

            // Virtual spaces are added to the column: the end of a 6-character line with 4 virtual
            // spaces gives column 10.
            textView.TextBuffer.GetLineAndCharacterFromPosition(snapshotPoint.Position.Position, out int lineNumber, out int col);
            col += snapshotPoint.VirtualSpaces;
            Point point = textView.GetVisualElementPoint(lineNumber, col);
            return point;
        }

        protected virtual Rect GetRect(VirtualSnapshotPoint snapshotPoint) {
            var wpfView = textView?.VisualStudioWpfTextView;
            if (wpfView == null)
                return new Rect();

            IWpfTextViewLine line = wpfView.GetTextViewLineContainingBufferPosition(snapshotPoint.Position);
            if (line == null)
                return new Rect();

            TextBounds charBounds;
            // When the formatted line does not contain the position, the bounds of the line's
            // first character are used instead.
            if (line.ContainsBufferPosition(snapshotPoint.Position))
                charBounds = line.GetCharacterBounds(snapshotPoint);
            else
                charBounds = line.GetCharacterBounds(line.Start);

            Point point = GetPoint(snapshotPoint);
            // A GetPoint result of (0,0) is treated as off-screen, so a point that really lies at
            // the origin also yields an empty rectangle.
            if (point == default(Point))//not in view
                return new Rect();

            // point and point2 start as the top-left and bottom-right corners of one character
            // cell.
            Point point2 = new Point(point.X + charBounds.Width, point.Y + charBounds.Height);

            // With a cell at y 100..120, TopSpace 4 and BottomSpace 3, FullLine gives 104..118,
            // TopLine gives 100..104, and BottomLine gives 118..120. A null lineAligned or an
            // unlisted kind keeps the whole cell.
            switch (lineAligned?.Geometry) {
                case TextLineGeometryKind.FullLine://capture the line the span is on
                    point.Offset(0, line.LineTransform.TopSpace);
                    point2.Offset(0, -line.LineTransform.BottomSpace + 1);
                    break;
                case TextLineGeometryKind.TopLine://capture the line the span is on above baseline
                    point2.Y = point.Y + line.LineTransform.TopSpace;
                    break;
                case TextLineGeometryKind.BottomLine://capture the line the span is on below baseline
                    point.Y = point2.Y - line.LineTransform.BottomSpace + 1;
                    break;
                case TextLineGeometryKind.ShowAllTextLines://capture just the text in the span
                    point2.Offset(0, -line.LineTransform.BottomSpace + 1);
                    break;
                case TextLineGeometryKind.ShowAllTextLinesFullLine:
                    point.Offset(0, line.LineTransform.TopSpace);
                    break;
            }

            // Math.Abs keeps width and height non-negative even when an offset moves one corner
            // past the other.
            return new Rect(point.X, point.Y, Math.Abs(point2.X - point.X), Math.Abs(point2.Y - point.Y));
        }

        public override void CleanUp() {
            this.textView = null;
            this.virtualSpan = default(VirtualSnapshotSpan);
        }

        public SnapshotSpan SnapshotSpan { get { return VirtualSnapshotSpan.SnapshotSpan; } }

        public VirtualSnapshotSpan VirtualSnapshotSpan {
            get {
                ITextSnapshot snapshot = GetCurrentSnapshot();
                if (snapshot == null)
                    return new VirtualSnapshotSpan();

                // Every read translates again from the constructor's snapshot, because the result
                // is not stored back.
                return virtualSpan.TranslateTo(snapshot);
            }
        }
        public override LinePositionSpan LineSpan {
            get {
                VirtualSnapshotSpan snapshotSpan = VirtualSnapshotSpan;
                // Equality with the default span detects a view with no snapshot.
                if (snapshotSpan == new VirtualSnapshotSpan())
                    return new LinePositionSpan();

                ITextSnapshotLine startLine = snapshotSpan.Snapshot.GetLineFromPosition(snapshotSpan.Start.Position.Position);
                // Column is the offset of the position within its line plus virtual spaces, as in
                // GetPoint.
                LinePosition startLinePos = new LinePosition(startLine.LineNumber, (int)(snapshotSpan.Start.Position - startLine.Start.Position + snapshotSpan.Start.VirtualSpaces));
                ITextSnapshotLine endLine = snapshotSpan.Snapshot.GetLineFromPosition(snapshotSpan.End.Position.Position);
                LinePosition endLinePos = new LinePosition(endLine.LineNumber, (int)(snapshotSpan.End.Position - endLine.Start.Position + snapshotSpan.End.VirtualSpaces));

                return new LinePositionSpan(startLinePos, endLinePos);
            }
        }
    }
}
