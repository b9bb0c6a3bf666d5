/*
 * Binds a span, given as line and character positions, to a Visual Studio text buffer and keeps it
 * current as the buffer is edited. The constructor turns the line span into a virtual snapshot
 * span and a tracking span, and subscribes to the buffer's Changing event. That handler records
 * the snapshot from before each edit and clears the cached line span. Properties translate the
 * stored spans into the current or previous snapshot on demand, and the line span is recomputed
 * lazily. CleanUp detaches from the buffer, after which the snapshot-based properties return empty
 * spans or -1, and CreateElementFrame hands the current line span to a SpanCodeBinding for one
 * view.
 */
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.VisualStudio.TextEditor;
using Microsoft.CodeAnalysis.Text;
using Microsoft.VisualStudio.Text;
using System;
using ITextBuffer = Microsoft.VisualStudio.Text.ITextBuffer;
using ITrackingSpan = Microsoft.VisualStudio.Text.ITrackingSpan;

namespace DevExpress.CodeRush.VisualStudio.Adornments {
    class BufferCodeBinding : IAdornmentTextSpanBinding {
        /// <summary>
        /// Snapshot from just before the latest edit, set in Buffer_Changing; while it is null,
        /// GetPreviousSnapshot falls back to the current snapshot, so PreviousTextSpan equals
        /// TextSpan.
        /// </summary>
        ITextSnapshot previousSnapshot;
        ITextBuffer buffer;
        ITrackingSpan span;
        /// <summary>
        /// Kept beside the tracking span because it can carry virtual spaces past the end of a
        /// line; each read of VirtualSnapshotSpan replaces it with its translation into the current
        /// snapshot.
        /// </summary>
        VirtualSnapshotSpan virtualSpan;
        TextSpanTrackingMode trackingMode;
        /// <summary>
        /// The default value means "not computed", so a span that really is (0,0)-(0,0) is
        /// recomputed on every read of TextLineSpan.
        /// </summary>
        LinePositionSpan cachedTextLineSpan;

        public ITextBuffer Buffer { get { return buffer; } }
        public SnapshotSpan SnapshotSpan { get { return VirtualSnapshotSpan.SnapshotSpan; } }
        public VirtualSnapshotSpan VirtualSnapshotSpan { 
            get {
                ITextSnapshot snapshot = GetCurrentSnapshot();
                if (snapshot == null)
                    return new VirtualSnapshotSpan();

                // Storing the result back means the next translation starts from this newer
                // snapshot rather than the original one.
                virtualSpan = virtualSpan.TranslateTo(snapshot);
                return virtualSpan;
            }
        }
        public LinePositionSpan TextLineSpan { get { EnsureValidTextLineSpan(); return cachedTextLineSpan; } }
        public TextSpan PreviousTextSpan {
            get {
                ITextSnapshot snapshot = GetPreviousSnapshot();
                if (snapshot == null)
                    return new TextSpan();
                SnapshotSpan snapSpan = span.GetSpan(snapshot);
                return TextSpan.FromBounds(snapSpan.Start.Position, snapSpan.End.Position);
            }
        }
        public TextSpan TextSpan {
            get {
                ITextSnapshot snapshot = GetCurrentSnapshot();
                if (snapshot == null)
                    return new TextSpan();
                SnapshotSpan snapSpan = span.GetSpan(snapshot);
                return TextSpan.FromBounds(snapSpan.Start.Position, snapSpan.End.Position);
            }
        }
        public int StartLine {
            get {
                ITextSnapshot snapshot = GetCurrentSnapshot();
                if (snapshot == null)
                    return -1;
                // Line numbers come from the tracking span, so virtual spaces never affect
                // StartLine or EndLine.
                return span.GetSpan(snapshot).Start.GetContainingLine().LineNumber;
            }
        }

        public int EndLine {
            get {
                ITextSnapshot snapshot = GetCurrentSnapshot();
                if (snapshot == null)
                    return -1;
                return span.GetSpan(snapshot).End.GetContainingLine().LineNumber;
            }
        }

        public BufferCodeBinding(ITextBuffer buffer, LinePositionSpan span, TextSpanTrackingMode trackingMode) {
            this.buffer = buffer;
            // The buffer holds this handler until CleanUp removes it, so an unreleased binding
            // stays reachable from the buffer.
            this.buffer.Changing += Buffer_Changing;
            this.trackingMode = trackingMode;

            // A character beyond the end of its line becomes virtual spaces, and the tracking span
            // gets only the real positions: on a 6-character line starting at 100, characters 4 to
            // 10 give positions 104 and 106, so the span has length 2.
            virtualSpan = GetVirtualSnapshotSpan(GetCurrentSnapshot(), span);
            this.span = buffer.CurrentSnapshot.CreateTrackingSpan(virtualSpan.Start.Position.Position,
                                                                  virtualSpan.End.Position.Position - virtualSpan.Start.Position.Position,
                                                                  trackingMode.ToSpanTrackingMode());
            // Forces the first TextLineSpan read to compute from the virtual span.
            InvalidateTextLineSpan();
        }

        ITextSnapshot GetCurrentSnapshot() {
            return buffer?.CurrentSnapshot;
        }

        ITextSnapshot GetPreviousSnapshot() {
            return previousSnapshot ?? GetCurrentSnapshot();
        }

        void Buffer_Changing(object sender, TextContentChangingEventArgs e) {
            try {
                // Any edit can shift line and column positions, so the cached line span is dropped
                // here and recomputed on the next read.
                previousSnapshot = e.Before;
                InvalidateTextLineSpan();
            } catch (Exception ex) {
                Log.SendException(ex);
            }
        }

        VirtualSnapshotSpan GetVirtualSnapshotSpan(ITextSnapshot textSnapshot, LinePositionSpan span) {
            // GetLineFromLineNumber throws for a line number outside the snapshot, so the span
            // must fit the buffer's current line count.
            ITextSnapshotLine line = textSnapshot.GetLineFromLineNumber(span.Start.Line);
            VirtualSnapshotPoint start = new VirtualSnapshotPoint(line, span.Start.Character);
            ITextSnapshotLine endLine = textSnapshot.GetLineFromLineNumber(span.End.Line);
            VirtualSnapshotPoint end = new VirtualSnapshotPoint(endLine, span.End.Character);
            return new VirtualSnapshotSpan(start, end);
        }

        bool IsValidTextLineSpan() {
            return cachedTextLineSpan != default(LinePositionSpan);
        }

        LinePositionSpan GetTextLineSpan() {
            // Reading the property also advances the stored virtualSpan to the current snapshot.
            VirtualSnapshotSpan snapshotSpan = VirtualSnapshotSpan;
            if (snapshotSpan.Snapshot == null)
                return new LinePositionSpan();

            int startPosition = snapshotSpan.Start.Position.Position;
            ITextSnapshotLine startLine = snapshotSpan.Snapshot.GetLineFromPosition(startPosition);
            int startLineStart = startLine.Start.Position;
            // Column is the offset within the line plus virtual spaces: a line starting at 100
            // with the point at 106 and 4 virtual spaces gives column 10.
            LinePosition startLinePos = new LinePosition(startLine.LineNumber, startPosition + snapshotSpan.Start.VirtualSpaces - startLineStart);

            int endPosition = snapshotSpan.End.Position.Position;
            // An empty span, with both ends at the same position and the same virtual spaces,
            // reuses the start for both ends.
            if (startPosition == endPosition && snapshotSpan.Start.VirtualSpaces == snapshotSpan.End.VirtualSpaces)
                return new LinePositionSpan(startLinePos, startLinePos);
            ITextSnapshotLine endLine = snapshotSpan.Snapshot.GetLineFromPosition(endPosition);
            int endLineStart = endLine.Start.Position;
            LinePosition endLinePos = new LinePosition(endLine.LineNumber, endPosition + snapshotSpan.End.VirtualSpaces - endLineStart);

            return new LinePositionSpan(startLinePos, endLinePos);
        }

        void InvalidateTextLineSpan() {
            cachedTextLineSpan = default(LinePositionSpan);
        }

        void EnsureValidTextLineSpan() {
            if (IsValidTextLineSpan())
                return;
            cachedTextLineSpan = GetTextLineSpan();
        }

        public void CleanUp() {
            if (buffer != null)
                buffer.Changing -= Buffer_Changing;
            buffer = null;
            previousSnapshot = null;
            // cachedTextLineSpan is left as it was, so TextLineSpan can still return the last
            // computed value after cleanup.
            virtualSpan = default(VirtualSnapshotSpan);
        }

        public IElementFrame CreateElementFrame(ITextView textView) {
            return CreateElementFrame(textView, null);
        }

        public IElementFrame CreateElementFrame(ITextView textView, IAlignedWithLine alignedWithLine) {
            // Frames can only be built for CRTextView views; any other view gets null.
            CRTextView crTextView = textView as CRTextView;
            if (crTextView == null)
                return null;

            // The frame receives line and column values, not this binding's spans, and resolves
            // them against its view's snapshot when it is constructed.
            return new SpanCodeBinding(crTextView, TextLineSpan, alignedWithLine, trackingMode);
        }

        public bool IsInView(ITextViewCached viewCached) {
            if (buffer == null)
                return false;

            LinePositionSpan spanLines = TextLineSpan;
            viewCached.GetTopAndBottomLines(out int firstLine, out int lastLine);
            if (spanLines.Start.Line > lastLine)
                return false;
            if (spanLines.End.Line < firstLine)
                return false;
            return true;
        }

        /// <summary>
        /// True only when the given span overlaps this binding's span without lying wholly inside
        /// it: for a binding at 10..20, 15..25 gives true and 12..14 gives false. Any other version
        /// value gives false.
        /// </summary>
        public bool IsInSpan(TextSpan span, TextVersion version) {
            switch (version) {
                case TextVersion.Current:
                    TextSpan thisSpan = TextSpan;
                    return span.IntersectsWith(thisSpan) && !thisSpan.Contains(span);

                case TextVersion.Previous:
                    TextSpan prevSpan = PreviousTextSpan;
                    return span.IntersectsWith(prevSpan) && !prevSpan.Contains(span);
            }
            return false;
        }
    }
}
