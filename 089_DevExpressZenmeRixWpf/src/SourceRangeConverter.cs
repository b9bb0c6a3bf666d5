/*
 * Converts between Visual Studio editor coordinates (snapshot positions, points, spans and
 * tracking spans) and one-based line/offset SourcePoint and SourceRange values. Snapshot line
 * numbers and columns are zero-based, so each conversion adds or subtracts one on both the line
 * and the offset. Going from source to snapshot coordinates, the code first resolves the snapshot
 * line and then adds the column to that line's start position. A line outside the snapshot is
 * reported by a sentinel value such as -1, a default struct or null.
 */
using DevExpress.CodeRush.StructuralParser; 

using System;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Operations;
using Microsoft.VisualStudio.Text.Formatting;

namespace DevExpress.ZenmeRix.Wpf {
    public static class SourceRangeConverter {
        static int ZeroBasedToOneBased(int value) {
            return value + 1;
        }
        static void ZeroBasedToOneBased(ref int line, ref int offset) {
            line = ZeroBasedToOneBased(line);
            offset = ZeroBasedToOneBased(offset);
        }
        static int OneBasedToZeroBased(int value) {
            return value - 1;
        }
        static void OneBasedToZeroBased(ref int line, ref int offset) {
            line = OneBasedToZeroBased(line);
            offset = OneBasedToZeroBased(offset);   
        }
        /// <summary>
        /// The offset is the column from the line start plus one: position 105 on a line starting
        /// at 100 gives offset 6.
        /// </summary>
        static int GetOffset(ITextSnapshotLine snapshotLine, int position) {
            return ZeroBasedToOneBased(position - snapshotLine.Start.Position);
        }
        static int GetOffset(ITextSnapshotLine line, SnapshotPoint point) {
            return GetOffset(line, point.Position);
        }
        static ITextSnapshotLine GetSnapshotLine(ITextSnapshot snapshot, int line) {
            if (line < 1)
                return null;
            if (snapshot == null)
                return null;
            int lineNumber = OneBasedToZeroBased(line);
            if (lineNumber >= snapshot.LineCount)
                return null;
            return snapshot.GetLineFromLineNumber(lineNumber);
        }
        /// <summary>
        /// Inverse of GetOffset: offset 6 on a line starting at 100 gives 105. The offset is not
        /// checked against the line length, so the result can run past the line end.
        /// </summary>
        static int GetPosition(ITextSnapshotLine snapshotLine, int offset) {
            return snapshotLine.Start.Position + OneBasedToZeroBased(offset);
        }
        static SourcePoint GetSourcePoint(ITextSnapshotLine snapshotLine, int position) {
            int line = GetLineNumber(snapshotLine);
            int offset = GetOffset(snapshotLine, position);
            return new SourcePoint(line, offset);
        }
        /// <summary>
        /// Fails for a null snapshot, an empty point or a line or offset below 1. A column beyond
        /// the line's length is placed in virtual space by the VirtualSnapshotPoint constructor.
        /// </summary>
        static bool GetVirtualSnapshotPoint(ITextSnapshot snapshot, SourcePoint point, out VirtualSnapshotPoint result) {
            result = new VirtualSnapshotPoint();
            if (snapshot == null || point.IsEmpty || point.Line < 1 || point.Offset < 1)
                return false;
            ITextSnapshotLine snapshotLine = GetSnapshotLine(snapshot, point.Line);
            if (snapshotLine == null)
                return false;
            result = new VirtualSnapshotPoint(snapshotLine, OneBasedToZeroBased(point.Offset));
            return true;
        }
        /// <summary>
        /// Both endpoints must convert; if either fails, the result stays the default span and
        /// false is returned.
        /// </summary>
        static bool GetVirtualSnapshotSpan(ITextSnapshot snapshot, SourceRange range, out VirtualSnapshotSpan result) {
            result = new VirtualSnapshotSpan();
            if (snapshot == null || range.IsEmpty)
                return false;
            VirtualSnapshotPoint start;
            if (!GetVirtualSnapshotPoint(snapshot, range.Start, out start))
                return false;
            VirtualSnapshotPoint end;
            if (!GetVirtualSnapshotPoint(snapshot, range.End, out end))
                return false;
            result = new VirtualSnapshotSpan(start, end);
            return true;
        }
        /// <summary>
        /// Turns the zero-based snapshot line number into a one-based source line.
        /// </summary>
        public static int GetLineNumber(ITextSnapshotLine snapshotLine) {
            return ZeroBasedToOneBased(snapshotLine.LineNumber);
        }
        /// <summary>
        /// Finds the snapshot line that holds the view line's start position.
        /// </summary>
        public static int GetLineNumber(this IWpfTextViewLine line) {
            return ZeroBasedToOneBased(line.Snapshot.GetLineNumberFromPosition(line.Start.Position));
        }

        /// <summary>
        /// A null snapshot gives SourcePoint.Empty; otherwise the offset is measured on the line
        /// that contains the position.
        /// </summary>
        public static SourcePoint GetSourcePoint(ITextSnapshot snapshot, int position) {
            if(snapshot == null)
                return SourcePoint.Empty;
            ITextSnapshotLine snapshotLine = snapshot.GetLineFromPosition(position);
            return GetSourcePoint(snapshotLine, position);
        }
        public static SourcePoint GetSourcePoint(SnapshotPoint snapshotPoint) {
            return GetSourcePoint(snapshotPoint.Snapshot, snapshotPoint.Position);
        }
        /// <summary>
        /// Virtual spaces are added to the position so the offset counts columns beyond the line
        /// end: a point at position 110 on a line starting at 100 with 3 virtual spaces gives
        /// offset 14.
        /// </summary>
        public static SourcePoint GetSourcePoint(VirtualSnapshotPoint snapshotPoint) {
            SnapshotPoint position = snapshotPoint.Position;
            ITextSnapshot snapshot = position.Snapshot;
            if(snapshot == null)
                return SourcePoint.Empty;
            return GetSourcePoint(snapshot.GetLineFromPosition(position.Position), position.Position + snapshotPoint.VirtualSpaces);
        }

        public static SourceRange GetSourceRange(VirtualSnapshotSpan snapshotSpan) {
            var start = GetSourcePoint(snapshotSpan.Start);
            var end = GetSourcePoint(snapshotSpan.End);
            return new SourceRange(start, end);
        }
        public static SourceRange GetSourceRange(SnapshotSpan snapshotSpan) {
            return GetSourceRange(snapshotSpan.Snapshot, snapshotSpan.Span);
        }
        /// <summary>
        /// Span.End is exclusive, so the end point sits one column past the last character of the
        /// span.
        /// </summary>
        public static SourceRange GetSourceRange(ITextSnapshot snapshot, Span span) {
            SourcePoint start = GetSourcePoint(snapshot, span.Start);
            SourcePoint end = GetSourcePoint(snapshot, span.End);
            return new SourceRange(start, end);
        }
        /// <summary>
        /// Maps the tracking span onto the buffer's current snapshot; a null span, buffer or
        /// snapshot gives SourceRange.Empty.
        /// </summary>
        public static SourceRange GetSourceRange(ITrackingSpan trackingSpan) {

            if (trackingSpan == null)
                return SourceRange.Empty;
            var buffer = trackingSpan.TextBuffer;
            if (buffer == null)
                return SourceRange.Empty;
            var snapshot = buffer.CurrentSnapshot;
            if (snapshot == null)
                return SourceRange.Empty;
            Span span = trackingSpan.GetSpan(snapshot);
            return GetSourceRange(snapshot, span);
        }

        /// <summary>
        /// Returns -1 for an empty point or a line outside the snapshot.
        /// </summary>
        public static int GetPosition(ITextSnapshot snapshot, SourcePoint point) {
            if (point.IsEmpty)
                return -1;
            ITextSnapshotLine snapshotLine = GetSnapshotLine(snapshot, point.Line);
            if (snapshotLine == null)
                return -1;
            return GetPosition(snapshotLine, point.Offset);
        }
        /// <summary>
        /// An empty point or a line outside the snapshot gives the default SnapshotPoint, whose
        /// Snapshot is null.
        /// </summary>
        public static SnapshotPoint GetSnapshotPoint(ITextSnapshot snapshot, SourcePoint point) {
            if (point.IsEmpty)
                return new SnapshotPoint();
            int position = GetPosition(snapshot, point);
            if (position < 0)
                return new SnapshotPoint();
            return new SnapshotPoint(snapshot, position);
        }
        
        /// <summary>
        /// Converts range.LogicalRange; returns null when either endpoint cannot be mapped.
        /// </summary>
        public static VirtualSnapshotSpan? GetVirtualSnapshotSpan(ITextSnapshot snapshot, SourceRange range) {
            range = range.LogicalRange;
            VirtualSnapshotSpan result;
            if (GetVirtualSnapshotSpan(snapshot, range, out result))
                return result;
            return null;
        }
        /// <summary>
        /// The virtual span is tried first. If it fails, for example because the end line lies past
        /// the snapshot, plain positions are computed instead. An unmappable start gives an empty
        /// span at position 0.
        /// </summary>
        public static SnapshotSpan GetSnapshotSpan(this ITextSnapshot snapshot, SourceRange range) {
            range = range.LogicalRange;
            VirtualSnapshotSpan virtualSpan;
            if (GetVirtualSnapshotSpan(snapshot, range, out virtualSpan))
                return virtualSpan.SnapshotSpan;

            int start = GetPosition(snapshot, range.Start);
            if (start < 0)
                return new SnapshotSpan(snapshot, new Span(0, 0));
            // When the end line lies past the last line, the end falls back to the end of the
            // snapshot.
            int end = snapshot.Length;
            if (OneBasedToZeroBased(range.End.Line) < snapshot.LineCount)
                end = GetPosition(snapshot, range.End);
            // The end is clamped to the snapshot length and to zero, so an empty snapshot gives end
            // 0.
            if (end > snapshot.Length)
                end = snapshot.Length;
            if (end < 0)
                end = 0;
            return new SnapshotSpan(snapshot, Span.FromBounds(start, end));
        }


        /// <summary>
        /// Both bounds are inclusive and only line numbers are compared, not offsets.
        /// </summary>
        public static bool ContainsLine(SourceRange range, int lineNumber) {
            return lineNumber >= range.Start.Line && lineNumber <= range.End.Line;
        }
    }
}
