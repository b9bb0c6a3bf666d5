using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// A span of source text from Start to End, both inclusive. Start may follow End (a selection
	/// made backwards); Top and Bottom give the ends in text order. The default value is Empty.
	/// </summary>
	[Serializable]
	public partial struct SourceRange : IEquatable<SourceRange>
	{
		public static readonly SourceRange Empty = new SourceRange(SourcePoint.Empty, SourcePoint.Empty);

		/// <summary>The ends, fields so that callers can move one in place (range.Start.Line = ...).</summary>
		public SourcePoint Start;
		public SourcePoint End;

		public SourceRange(SourcePoint start, SourcePoint end)
		{
			Start = start;
			End = end;
		}
		public SourceRange(SourcePoint point)
			: this(point, point)
		{
		}
		public SourceRange(int startLine, int startOffset, int endLine, int endOffset)
			: this(new SourcePoint(startLine, startOffset), new SourcePoint(endLine, endOffset))
		{
		}
		public SourceRange(SourceRange source)
			: this(source.Start, source.End)
		{
		}

		/// <summary>The end that comes first in the text.</summary>
		public SourcePoint Top { get { return Start <= End ? Start : End; } }
		/// <summary>The end that comes last in the text.</summary>
		public SourcePoint Bottom { get { return Start <= End ? End : Start; } }
		public bool IsEmpty { get { return Start.IsEmpty && End.IsEmpty; } }
		/// <summary>True when the range holds no text: both ends at the same place.</summary>
		public bool IsPoint { get { return Start == End; } }
		/// <summary>The number of lines the range touches; 0 for Empty.</summary>
		public int LineCount { get { return IsEmpty ? 0 : Bottom.Line - Top.Line + 1; } }
		/// <summary>The height of the range in lines, as callers that draw it name LineCount.</summary>
		public int Height { get { return LineCount; } }

		public bool Contains(SourcePoint point)
		{
			return point >= Top && point <= Bottom;
		}
		public bool Contains(int line, int offset)
		{
			return Contains(new SourcePoint(line, offset));
		}
		public bool Contains(SourceRange range)
		{
			return Contains(range.Top) && Contains(range.Bottom);
		}
		/// <summary>Contains for a range whose start is known to come before its end: no reordering.</summary>
		public bool FastContains(SourceRange range)
		{
			return Start <= range.Start && range.End <= End;
		}
		/// <summary>True when the two ranges share at least one point.</summary>
		public bool IntersectsWith(SourceRange range)
		{
			return !(range.Bottom < Top || range.Top > Bottom);
		}
		public bool StartsAfter(SourcePoint point) { return Top > point; }
		public bool StartsAfter(int line, int offset) { return StartsAfter(new SourcePoint(line, offset)); }
		/// <summary>True when this range starts after the other one ends.</summary>
		public bool StartsAfter(SourceRange range) { return Top > range.Bottom; }
		public bool StartsBefore(SourcePoint point) { return Top < point; }
		public bool StartsBefore(SourceRange range) { return Top < range.Top; }
		public bool StartsBefore(int line, int offset) { return StartsBefore(new SourcePoint(line, offset)); }
		public bool EndsBefore(SourcePoint point) { return Bottom < point; }
		/// <summary>True when this range ends before the other one starts.</summary>
		public bool EndsBefore(SourceRange range) { return Bottom < range.Top; }
		public bool EndsBefore(int line, int offset) { return EndsBefore(new SourcePoint(line, offset)); }
		public bool EndsAfter(SourcePoint point) { return Bottom > point; }
		public bool EndsAfter(SourceRange range) { return Bottom > range.Bottom; }

		/// <summary>Returns this range moved by the given number of lines and columns.</summary>
		public SourceRange OffsetRange(int lines, int offset)
		{
			return new SourceRange(Start.OffsetPoint(lines, offset), End.OffsetPoint(lines, offset));
		}

		/// <summary>
		/// Moves this range as text is inserted at the start of <paramref name="inserted"/>. Text
		/// inserted where the range starts goes before it; text inserted where it ends goes after it.
		/// </summary>
		public void AdjustForInsertion(SourceRange inserted)
		{
			if (inserted.IsEmpty || inserted.IsPoint)
				return;
			SourcePoint at = inserted.Top;
			bool point = IsPoint;
			SourcePoint top = Top, bottom = Bottom;
			SourcePoint newTop = top.AfterInsertion(inserted);
			SourcePoint newBottom = (bottom > at || point) ? bottom.AfterInsertion(inserted) : bottom;
			SetEnds(newTop, newBottom);
		}
		/// <summary>
		/// Moves this range as the text of <paramref name="deleted"/> is removed; the part of the
		/// range inside the deleted text is removed with it.
		/// </summary>
		public void AdjustForDeletion(SourceRange deleted)
		{
			if (deleted.IsEmpty || deleted.IsPoint)
				return;
			SetEnds(Top.AfterDeletion(deleted), Bottom.AfterDeletion(deleted));
		}
		void SetEnds(SourcePoint top, SourcePoint bottom)
		{
			if (Start <= End)
			{
				Start = top;
				End = bottom;
			}
			else
			{
				Start = bottom;
				End = top;
			}
		}

		/// <summary>
		/// Ties both ends to the document's code, so that the range follows the document's edits
		/// (see SourcePoint.BindToCode); copies of the range share the binding.
		/// </summary>
		public void BindToCode(IDisposableEditPointFactory factory)
		{
			Start.BindToCode(factory);
			End.BindToCode(factory);
		}
		public bool IsBoundToCode { get { return Start.IsBoundToCode || End.IsBoundToCode; } }
		/// <summary>Takes off one binding of each end; the range keeps where the code has moved it.</summary>
		public void RemoveBinding()
		{
			Start.RemoveBinding();
			End.RemoveBinding();
		}
		/// <summary>Takes off every binding of both ends; the range keeps where the code has moved it.</summary>
		public void RemoveAllBindings()
		{
			Start.RemoveAllBindings();
			End.RemoveAllBindings();
		}
		/// <summary>This range of a document as a range in the text extracted from it at <paramref name="origin"/>.</summary>
		public SourceRange ExtractFromDocument(SourcePoint origin)
		{
			return new SourceRange(Start.ExtractFromDocument(origin), End.ExtractFromDocument(origin));
		}
		/// <summary>This range of a text that starts at <paramref name="origin"/> of a document as a range in the document.</summary>
		public SourceRange RestoreToDocument(SourcePoint origin)
		{
			return new SourceRange(Start.RestoreToDocument(origin), End.RestoreToDocument(origin));
		}

		/// <summary>The smallest range that covers both; an empty range adds nothing.</summary>
		public static SourceRange Union(SourceRange first, SourceRange second)
		{
			if (first.IsEmpty)
				return second;
			if (second.IsEmpty)
				return first;
			SourcePoint top = first.Top < second.Top ? first.Top : second.Top;
			SourcePoint bottom = first.Bottom > second.Bottom ? first.Bottom : second.Bottom;
			return new SourceRange(top, bottom);
		}

		public bool Equals(SourceRange other)
		{
			return Start == other.Start && End == other.End;
		}
		public override bool Equals(object obj)
		{
			return obj is SourceRange && Equals((SourceRange)obj);
		}
		public override int GetHashCode()
		{
			return Start.GetHashCode() ^ (End.GetHashCode() << 7);
		}
		public override string ToString()
		{
			return string.Format("[{0}-{1}]", Start, End);
		}

		public static bool operator ==(SourceRange a, SourceRange b) { return a.Equals(b); }
		public static bool operator !=(SourceRange a, SourceRange b) { return !a.Equals(b); }
	}
}
