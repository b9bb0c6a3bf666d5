using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// A position in source text: a 1-based line and a 1-based offset (column) on that line.
	/// The default value (line 0, offset 0) is Empty, the "no position" value.
	/// </summary>
	[Serializable]
	public partial struct SourcePoint : IComparable, IComparable<SourcePoint>, IEquatable<SourcePoint>
	{
		public static readonly SourcePoint Empty = new SourcePoint(0, 0);

		int _Line;
		int _Offset;
		[NonSerialized]
		SourcePointAnchor _Anchor;

		public SourcePoint(int line, int offset)
		{
			_Line = line;
			_Offset = offset;
			_Anchor = null;
		}
		public SourcePoint(SourcePoint source)
			: this(source.Line, source.Offset)
		{
		}

		/// <summary>The line; while the point is bound to code, where its edit point now is.</summary>
		public int Line { get { return _Anchor != null ? _Anchor.Line : _Line; } set { Set(value, Offset); } }
		public int Offset { get { return _Anchor != null ? _Anchor.Offset : _Offset; } set { Set(Line, value); } }
		public bool IsEmpty { get { return Line == 0 && Offset == 0; } }

		/// <summary>
		/// True while the point follows the edits of the document it was bound to. Copies of a bound
		/// point share its binding: they all follow the code until one of them removes it.
		/// </summary>
		public bool IsBoundToCode { get { return _Anchor != null && _Anchor.IsBound; } }
		/// <summary>
		/// Whether text inserted exactly at a bound point pushes the point after it; an unbound
		/// point has no anchor to push.
		/// </summary>
		public bool IsAnchorPushable
		{
			get { return IsBoundToCode && _Anchor.EditPoint.IsPushable; }
			set
			{
				if (IsBoundToCode)
					_Anchor.EditPoint.IsPushable = value;
			}
		}

		/// <summary>
		/// Ties the point to the document's code through an edit point, so that it moves with the
		/// document's edits; text inserted exactly at it pushes it after the text, unless its anchor
		/// is made not pushable (IsAnchorPushable, as the core's Tabify keeps a selection's start).
		/// Binding a bound point again counts one more binding, which one more RemoveBinding takes
		/// off. An empty point, or a document that makes no edit points, stays unbound.
		/// </summary>
		public void BindToCode(IDisposableEditPointFactory factory)
		{
			if (IsBoundToCode)
			{
				_Anchor.BindCount++;
				return;
			}
			if (factory == null || IsEmpty)
				return;
			IDisposableEditPoint editPoint = factory.CreateDisposableEditPoint(Line, Offset);
			if (editPoint != null)
			{
				editPoint.IsPushable = true;
				_Anchor = new SourcePointAnchor(editPoint);
			}
		}
		/// <summary>Takes off one binding; the last one keeps the point where the code has moved it.</summary>
		public void RemoveBinding()
		{
			if (_Anchor == null)
				return;
			if (--_Anchor.BindCount > 0)
				return;
			RemoveAllBindings();
		}
		/// <summary>Takes off every binding; the point keeps where the code has moved it.</summary>
		public void RemoveAllBindings()
		{
			if (_Anchor == null)
				return;
			_Anchor.Release();
			_Line = _Anchor.Line;
			_Offset = _Anchor.Offset;
			_Anchor = null;
		}
		/// <summary>An unbound copy of the point at its current place.</summary>
		public SourcePoint Clone()
		{
			return new SourcePoint(Line, Offset);
		}
		/// <summary>
		/// Turns this point, taken in a document, into a point in the text extracted from that
		/// document at <paramref name="origin"/>: the origin becomes (1,1).
		/// </summary>
		public SourcePoint ExtractFromDocument(SourcePoint origin)
		{
			if (IsEmpty || origin.IsEmpty)
				return this;
			int line = Line - origin.Line + 1;
			return new SourcePoint(line, line == 1 ? Offset - origin.Offset + 1 : Offset);
		}
		/// <summary>
		/// Turns this point, taken in a text that starts at <paramref name="origin"/> of a document,
		/// into a point in the document: the reverse of ExtractFromDocument.
		/// </summary>
		public SourcePoint RestoreToDocument(SourcePoint origin)
		{
			if (IsEmpty || origin.IsEmpty)
				return this;
			return new SourcePoint(Line + origin.Line - 1, Line == 1 ? Offset + origin.Offset - 1 : Offset);
		}

		/// <summary>Returns this point moved by the given number of lines and columns.</summary>
		public SourcePoint OffsetPoint(int lines, int offset)
		{
			return new SourcePoint(Line + lines, Offset + offset);
		}

		/// <summary>Moves the point; this copy of a bound point no longer follows the code.</summary>
		public void Set(int line, int offset)
		{
			_Anchor = null;
			_Line = line;
			_Offset = offset;
		}
		public void SetOffset(int offset)
		{
			Set(Line, offset);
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
			if (Line == start.Line)
				return new SourcePoint(end.Line, end.Offset + (Offset - start.Offset));
			return new SourcePoint(Line + (end.Line - start.Line), Offset);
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
			if (Line == end.Line)
				return new SourcePoint(start.Line, start.Offset + (Offset - end.Offset));
			return new SourcePoint(Line - (end.Line - start.Line), Offset);
		}

		public int CompareTo(SourcePoint other)
		{
			if (Line != other.Line)
				return Line < other.Line ? -1 : 1;
			if (Offset != other.Offset)
				return Offset < other.Offset ? -1 : 1;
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
			return Line == other.Line && Offset == other.Offset;
		}
		public override bool Equals(object obj)
		{
			return obj is SourcePoint && Equals((SourcePoint)obj);
		}
		public override int GetHashCode()
		{
			return (Line << 12) ^ Offset;
		}
		public override string ToString()
		{
			return string.Format("({0},{1})", Line, Offset);
		}

		public static bool operator ==(SourcePoint a, SourcePoint b) { return a.Equals(b); }
		public static bool operator !=(SourcePoint a, SourcePoint b) { return !a.Equals(b); }
		public static bool operator <(SourcePoint a, SourcePoint b) { return a.CompareTo(b) < 0; }
		public static bool operator >(SourcePoint a, SourcePoint b) { return a.CompareTo(b) > 0; }
		public static bool operator <=(SourcePoint a, SourcePoint b) { return a.CompareTo(b) <= 0; }
		public static bool operator >=(SourcePoint a, SourcePoint b) { return a.CompareTo(b) >= 0; }
	}

	/// <summary>
	/// The binding that copies of a bound SourcePoint share: the document's edit point while bound,
	/// and the place it last had once released.
	/// </summary>
	sealed class SourcePointAnchor
	{
		int _Line;
		int _Offset;

		public SourcePointAnchor(IDisposableEditPoint editPoint)
		{
			EditPoint = editPoint;
			BindCount = 1;
		}

		public IDisposableEditPoint EditPoint { get; private set; }
		public int BindCount { get; set; }
		public bool IsBound { get { return EditPoint != null; } }
		public int Line { get { return EditPoint != null ? EditPoint.Line : _Line; } }
		public int Offset { get { return EditPoint != null ? EditPoint.Offset : _Offset; } }

		public void Release()
		{
			if (EditPoint == null)
				return;
			_Line = EditPoint.Line;
			_Offset = EditPoint.Offset;
			EditPoint.Dispose();
			EditPoint = null;
			BindCount = 0;
		}
	}
}
