using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Utilities;

namespace DevExpress.ZenmeRix.Wpf.Tests {
	/// <summary>
	/// An editor snapshot over a string whose lines end with "\n": the positions and lines the
	/// converter asks for.
	/// </summary>
	sealed class TextSnapshot : ITextSnapshot {
		readonly string _Text;
		readonly List<int> _LineStarts = new List<int> { 0 };

		public TextSnapshot(string text) {
			_Text = text;
			for (int i = 0; i < text.Length; i++)
				if (text[i] == '\n')
					_LineStarts.Add(i + 1);
		}
		public int Length { get { return _Text.Length; } }
		public int LineCount { get { return _LineStarts.Count; } }
		public char this[int position] { get { return _Text[position]; } }
		public string GetText(Span span) { return _Text.Substring(span.Start, span.Length); }
		public string GetText(int startIndex, int length) { return _Text.Substring(startIndex, length); }
		public string GetText() { return _Text; }
		public int GetLineNumberFromPosition(int position) {
			int line = _LineStarts.Count - 1;
			while (_LineStarts[line] > position)
				line--;
			return line;
		}
		public ITextSnapshotLine GetLineFromPosition(int position) { return GetLineFromLineNumber(GetLineNumberFromPosition(position)); }
		public ITextSnapshotLine GetLineFromLineNumber(int lineNumber) {
			int start = _LineStarts[lineNumber];
			int next = lineNumber + 1 < _LineStarts.Count ? _LineStarts[lineNumber + 1] : _Text.Length;
			int breakLength = next > start && _Text[next - 1] == '\n' ? 1 : 0;
			return new Line(this, lineNumber, start, next - start - breakLength, breakLength);
		}

		public ITextBuffer TextBuffer { get { throw new NotSupportedException(); } }
		public IContentType ContentType { get { throw new NotSupportedException(); } }
		public ITextVersion Version { get { throw new NotSupportedException(); } }
		public IEnumerable<ITextSnapshotLine> Lines { get { throw new NotSupportedException(); } }
		public char[] ToCharArray(int startIndex, int length) { throw new NotSupportedException(); }
		public void CopyTo(int sourceIndex, char[] destination, int destinationIndex, int count) { throw new NotSupportedException(); }
		public ITrackingPoint CreateTrackingPoint(int position, PointTrackingMode trackingMode) { throw new NotSupportedException(); }
		public ITrackingPoint CreateTrackingPoint(int position, PointTrackingMode trackingMode, TrackingFidelityMode trackingFidelity) { throw new NotSupportedException(); }
		public ITrackingSpan CreateTrackingSpan(Span span, SpanTrackingMode trackingMode) { throw new NotSupportedException(); }
		public ITrackingSpan CreateTrackingSpan(Span span, SpanTrackingMode trackingMode, TrackingFidelityMode trackingFidelity) { throw new NotSupportedException(); }
		public ITrackingSpan CreateTrackingSpan(int start, int length, SpanTrackingMode trackingMode) { throw new NotSupportedException(); }
		public ITrackingSpan CreateTrackingSpan(int start, int length, SpanTrackingMode trackingMode, TrackingFidelityMode trackingFidelity) { throw new NotSupportedException(); }
		public void Write(System.IO.TextWriter writer, Span span) { throw new NotSupportedException(); }
		public void Write(System.IO.TextWriter writer) { throw new NotSupportedException(); }

		sealed class Line : ITextSnapshotLine {
			readonly TextSnapshot _Snapshot;
			readonly int _Start;
			public Line(TextSnapshot snapshot, int lineNumber, int start, int length, int lineBreakLength) {
				_Snapshot = snapshot;
				LineNumber = lineNumber;
				_Start = start;
				Length = length;
				LineBreakLength = lineBreakLength;
			}
			public ITextSnapshot Snapshot { get { return _Snapshot; } }
			public int LineNumber { get; private set; }
			public int Length { get; private set; }
			public int LineBreakLength { get; private set; }
			public int LengthIncludingLineBreak { get { return Length + LineBreakLength; } }
			public SnapshotPoint Start { get { return new SnapshotPoint(_Snapshot, _Start); } }
			public SnapshotPoint End { get { return new SnapshotPoint(_Snapshot, _Start + Length); } }
			public SnapshotPoint EndIncludingLineBreak { get { return new SnapshotPoint(_Snapshot, _Start + LengthIncludingLineBreak); } }
			public SnapshotSpan Extent { get { return new SnapshotSpan(Start, End); } }
			public SnapshotSpan ExtentIncludingLineBreak { get { return new SnapshotSpan(Start, EndIncludingLineBreak); } }
			public string GetText() { return _Snapshot.GetText(_Start, Length); }
			public string GetTextIncludingLineBreak() { return _Snapshot.GetText(_Start, LengthIncludingLineBreak); }
			public string GetLineBreakText() { return _Snapshot.GetText(_Start + Length, LineBreakLength); }
		}
	}
}
