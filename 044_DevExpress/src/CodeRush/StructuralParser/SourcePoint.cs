using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// A position in source text: a 1-based line and a 1-based offset (column) on that line.
	/// The default value (line 0, offset 0) is Empty, the "no position" value.
	/// </summary>
	[Serializable]
	public struct SourcePoint : IComparable, IComparable<SourcePoint>, IEquatable<SourcePoint>
	{
		public static readonly SourcePoint Empty = new SourcePoint(0, 0);

		int _Line;
		int _Offset;

		public SourcePoint(int line, int offset)
		{
			_Line = line;
			_Offset = offset;
		}
		public SourcePoint(SourcePoint source)
			: this(source._Line, source._Offset)
		{
		}

		public int Line { get { return _Line; } set { _Line = value; } }
		public int Offset { get { return _Offset; } set { _Offset = value; } }
		public bool IsEmpty { get { return _Line == 0 && _Offset == 0; } }

		/// <summary>Returns this point moved by the given number of lines and columns.</summary>
		public SourcePoint OffsetPoint(int lines, int offset)
		{
			return new SourcePoint(_Line + lines, _Offset + offset);
		}

		public void Set(int line, int offset)
		{
			_Line = line;
			_Offset = offset;
		}
		public void SetOffset(int offset)
		{
			_Offset = offset;
		}

		/// <summary>
		/// Where this point lands after the text of <paramref name="inserted"/> is inserted at its
		/// start: points before the insertion stay, points on the insertion line after it follow the
		/// inserted text's end, points on later lines move down by the inserted line count.
		/// </summary>
		internal SourcePoint AfterInsertion(SourceRange inserted)
		{
			SourcePoint start = inserted.Top;
			SourcePoint end = inserted.Bottom;
			if (this < start)
				return this;
			if (_Line == start._Line)
				return new SourcePoint(end._Line, end._Offset + (_Offset - start._Offset));
			return new SourcePoint(_Line + (end._Line - start._Line), _Offset);
		}
		/// <summary>
		/// Where this point lands after the text of <paramref name="deleted"/> is removed: points
		/// inside the deleted text collapse to its start, points after it move back.
		/// </summary>
		internal SourcePoint AfterDeletion(SourceRange deleted)
		{
			SourcePoint start = deleted.Top;
			SourcePoint end = deleted.Bottom;
			if (this <= start)
				return this;
			if (this <= end)
				return start;
			if (_Line == end._Line)
				return new SourcePoint(start._Line, start._Offset + (_Offset - end._Offset));
			return new SourcePoint(_Line - (end._Line - start._Line), _Offset);
		}

		public int CompareTo(SourcePoint other)
		{
			if (_Line != other._Line)
				return _Line < other._Line ? -1 : 1;
			if (_Offset != other._Offset)
				return _Offset < other._Offset ? -1 : 1;
			return 0;
		}
		int IComparable.CompareTo(object obj)
		{
			if (!(obj is SourcePoint))
				throw new ArgumentException("obj is not a SourcePoint");
			return CompareTo((SourcePoint)obj);
		}
		public bool Equals(SourcePoint other)
		{
			return _Line == other._Line && _Offset == other._Offset;
		}
		public override bool Equals(object obj)
		{
			return obj is SourcePoint && Equals((SourcePoint)obj);
		}
		public override int GetHashCode()
		{
			return (_Line << 12) ^ _Offset;
		}
		public override string ToString()
		{
			return string.Format("({0},{1})", _Line, _Offset);
		}

		public static bool operator ==(SourcePoint a, SourcePoint b) { return a.Equals(b); }
		public static bool operator !=(SourcePoint a, SourcePoint b) { return !a.Equals(b); }
		public static bool operator <(SourcePoint a, SourcePoint b) { return a.CompareTo(b) < 0; }
		public static bool operator >(SourcePoint a, SourcePoint b) { return a.CompareTo(b) > 0; }
		public static bool operator <=(SourcePoint a, SourcePoint b) { return a.CompareTo(b) <= 0; }
		public static bool operator >=(SourcePoint a, SourcePoint b) { return a.CompareTo(b) >= 0; }
	}
}
