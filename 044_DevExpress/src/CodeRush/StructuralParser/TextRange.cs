using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// The range of an element in one of its files, as the IElement interface reports it
	/// (FirstRange, FirstNameRange, Ranges). It holds the same points as a SourceRange and converts
	/// to and from one.
	/// </summary>
	[Serializable]
	public struct TextRange : IEquatable<TextRange>
	{
		public static readonly TextRange Empty = new TextRange(TextPoint.Empty, TextPoint.Empty);

		TextPoint _Start;
		TextPoint _End;

		public TextRange(TextPoint start, TextPoint end)
		{
			_Start = start;
			_End = end;
		}
		public TextRange(int startLine, int startOffset, int endLine, int endOffset)
			: this(new TextPoint(startLine, startOffset), new TextPoint(endLine, endOffset))
		{
		}

		public TextPoint Start { get { return _Start; } }
		public TextPoint End { get { return _End; } }
		public bool IsEmpty { get { return _Start.IsEmpty && _End.IsEmpty; } }
		public int LineCount { get { return ToSourceRange().LineCount; } }

		public bool Contains(TextPoint point) { return ToSourceRange().Contains(point); }
		public bool Contains(int line, int offset) { return ToSourceRange().Contains(line, offset); }
		public bool Contains(TextRange range) { return ToSourceRange().Contains(range.ToSourceRange()); }
		/// <summary>True where the range starts before the point (line, offset).</summary>
		public bool StartsBefore(int line, int offset) { return _Start.Line < line || (_Start.Line == line && _Start.Offset < offset); }
		/// <summary>True where the range starts after the point (line, offset).</summary>
		public bool StartsAfter(int line, int offset) { return _Start.Line > line || (_Start.Line == line && _Start.Offset > offset); }
		/// <summary>True where the range ends before the point (line, offset).</summary>
		public bool EndsBefore(int line, int offset) { return _End.Line < line || (_End.Line == line && _End.Offset < offset); }

		public SourceRange ToSourceRange()
		{
			return new SourceRange(_Start, _End);
		}
		public TextRange Clone()
		{
			return this;
		}

		public static TextRange Union(TextRange first, TextRange second)
		{
			return SourceRange.Union(first.ToSourceRange(), second.ToSourceRange());
		}

		public bool Equals(TextRange other) { return _Start == other._Start && _End == other._End; }
		public override bool Equals(object obj) { return obj is TextRange && Equals((TextRange)obj); }
		public override int GetHashCode() { return ToSourceRange().GetHashCode(); }
		public override string ToString() { return ToSourceRange().ToString(); }

		public static bool operator ==(TextRange a, TextRange b) { return a.Equals(b); }
		public static bool operator !=(TextRange a, TextRange b) { return !a.Equals(b); }
		public static implicit operator TextRange(SourceRange range) { return new TextRange(range.Start, range.End); }
		public static implicit operator SourceRange(TextRange range) { return range.ToSourceRange(); }
	}
}
