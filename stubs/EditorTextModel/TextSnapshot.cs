// Stand-in for the IDE editor's text model (not served): an immutable text of a buffer's version, its lines, and
// tracking points and spans that follow the buffer's changes from version to version, either way.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Utilities;

namespace EditorTextModel {
	public sealed class TextSnapshot : ITextSnapshot {
		readonly string text;
		readonly int[] lineStarts;

		internal TextSnapshot(TextBuffer buffer, TextVersion version, string text) {
			TextBuffer = buffer;
			Version = version;
			this.text = text;
			List<int> starts = new List<int> { 0 };
			for (int i = 0; i < text.Length; i++) {
				if (text[i] == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
					i++;
				if (text[i] == '\r' || text[i] == '\n')
					starts.Add(i + 1);
			}
			lineStarts = starts.ToArray();
		}

		public ITextBuffer TextBuffer { get; }
		public IContentType ContentType => TextBuffer.ContentType;
		public ITextVersion Version { get; }
		public int Length => text.Length;
		public int LineCount => lineStarts.Length;
		public char this[int position] => text[position];
		public IEnumerable<ITextSnapshotLine> Lines => Enumerable.Range(0, LineCount).Select(GetLineFromLineNumber);

		public string GetText(Span span) => text.Substring(span.Start, span.Length);
		public string GetText(int startIndex, int length) => text.Substring(startIndex, length);
		public string GetText() => text;
		public char[] ToCharArray(int startIndex, int length) => text.ToCharArray(startIndex, length);
		public void CopyTo(int sourceIndex, char[] destination, int destinationIndex, int count) => text.CopyTo(sourceIndex, destination, destinationIndex, count);
		public void Write(TextWriter writer, Span span) => writer.Write(GetText(span));
		public void Write(TextWriter writer) => writer.Write(text);

		public ITrackingPoint CreateTrackingPoint(int position, PointTrackingMode trackingMode) => Version.CreateTrackingPoint(position, trackingMode);
		public ITrackingPoint CreateTrackingPoint(int position, PointTrackingMode trackingMode, TrackingFidelityMode trackingFidelity) => Version.CreateTrackingPoint(position, trackingMode, trackingFidelity);
		public ITrackingSpan CreateTrackingSpan(Span span, SpanTrackingMode trackingMode) => Version.CreateTrackingSpan(span, trackingMode);
		public ITrackingSpan CreateTrackingSpan(Span span, SpanTrackingMode trackingMode, TrackingFidelityMode trackingFidelity) => Version.CreateTrackingSpan(span, trackingMode, trackingFidelity);
		public ITrackingSpan CreateTrackingSpan(int start, int length, SpanTrackingMode trackingMode) => Version.CreateTrackingSpan(start, length, trackingMode);
		public ITrackingSpan CreateTrackingSpan(int start, int length, SpanTrackingMode trackingMode, TrackingFidelityMode trackingFidelity) => Version.CreateTrackingSpan(start, length, trackingMode, trackingFidelity);

		public int GetLineNumberFromPosition(int position) {
			if (position < 0 || position > text.Length)
				throw new ArgumentOutOfRangeException(nameof(position));
			int index = Array.BinarySearch(lineStarts, position);
			return index >= 0 ? index : ~index - 1;
		}
		public ITextSnapshotLine GetLineFromPosition(int position) => GetLineFromLineNumber(GetLineNumberFromPosition(position));
		public ITextSnapshotLine GetLineFromLineNumber(int lineNumber) {
			if (lineNumber < 0 || lineNumber >= lineStarts.Length)
				throw new ArgumentOutOfRangeException(nameof(lineNumber));
			int start = lineStarts[lineNumber];
			int endIncludingBreak = lineNumber + 1 < lineStarts.Length ? lineStarts[lineNumber + 1] : text.Length;
			int end = endIncludingBreak;
			if (lineNumber + 1 < lineStarts.Length)
				end -= end - 2 >= start && text[end - 1] == '\n' && text[end - 2] == '\r' ? 2 : 1;
			return new TextSnapshotLine(this, lineNumber, start, end, endIncludingBreak);
		}
	}

	sealed class TextSnapshotLine : ITextSnapshotLine {
		readonly int start, end, endIncludingBreak;
		public TextSnapshotLine(ITextSnapshot snapshot, int lineNumber, int start, int end, int endIncludingBreak) {
			Snapshot = snapshot;
			LineNumber = lineNumber;
			this.start = start;
			this.end = end;
			this.endIncludingBreak = endIncludingBreak;
		}
		public ITextSnapshot Snapshot { get; }
		public int LineNumber { get; }
		public SnapshotPoint Start => new SnapshotPoint(Snapshot, start);
		public SnapshotPoint End => new SnapshotPoint(Snapshot, end);
		public SnapshotPoint EndIncludingLineBreak => new SnapshotPoint(Snapshot, endIncludingBreak);
		public SnapshotSpan Extent => new SnapshotSpan(Snapshot, start, end - start);
		public SnapshotSpan ExtentIncludingLineBreak => new SnapshotSpan(Snapshot, start, endIncludingBreak - start);
		public int Length => end - start;
		public int LengthIncludingLineBreak => endIncludingBreak - start;
		public int LineBreakLength => endIncludingBreak - end;
		public string GetText() => Snapshot.GetText(start, end - start);
		public string GetTextIncludingLineBreak() => Snapshot.GetText(start, endIncludingBreak - start);
		public string GetLineBreakText() => Snapshot.GetText(end, endIncludingBreak - end);
	}
}
