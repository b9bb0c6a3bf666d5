using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A line and offset as the IElement ranges (TextRange) hold them; converts to and from SourcePoint.</summary>
	[Serializable]
	public struct TextPoint : IComparable<TextPoint>, IEquatable<TextPoint>
	{
		public static readonly TextPoint Empty = new TextPoint(0, 0);

		readonly int _Line;
		readonly int _Offset;

		public TextPoint(int line, int offset)
		{
			_Line = line;
			_Offset = offset;
		}

		public int Line { get { return _Line; } }
		public int Offset { get { return _Offset; } }
		public bool IsEmpty { get { return _Line == 0 && _Offset == 0; } }

		public int CompareTo(TextPoint other) { return ((SourcePoint)this).CompareTo(other); }
		public bool Equals(TextPoint other) { return _Line == other._Line && _Offset == other._Offset; }
		public override bool Equals(object obj) { return obj is TextPoint && Equals((TextPoint)obj); }
		public override int GetHashCode() { return ((SourcePoint)this).GetHashCode(); }
		public override string ToString() { return ((SourcePoint)this).ToString(); }

		public static bool operator ==(TextPoint a, TextPoint b) { return a.Equals(b); }
		public static bool operator !=(TextPoint a, TextPoint b) { return !a.Equals(b); }
		public static implicit operator SourcePoint(TextPoint point) { return new SourcePoint(point._Line, point._Offset); }
		public static implicit operator TextPoint(SourcePoint point) { return new TextPoint(point.Line, point.Offset); }
	}
}
