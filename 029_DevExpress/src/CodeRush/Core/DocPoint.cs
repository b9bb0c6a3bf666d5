using System;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// A place in a document as the views draw it: a row (line) and a column, each with the fraction
	/// of a row's height and of a column's width to move from their top left corner. Adornments hold
	/// their ends as DocPoints and dispose of them when they are removed.
	/// </summary>
	public partial class DocPoint : DisposableObject {
		int _Row;
		int _Column;
		float _PercentageOfRowHeight;
		float _PercentageOfColumnWidth;
		bool _IsDisposed;
		bool _IsDisposing;

		public DocPoint(int row, float percentageOfRowHeight, int column, float percentageOfColumnWidth) {
			_Row = row;
			_Column = column;
			_PercentageOfRowHeight = percentageOfRowHeight;
			_PercentageOfColumnWidth = percentageOfColumnWidth;
		}
		public DocPoint(int row, int column)
			: this(row, 0f, column, 0f) {
		}

		/// <summary>The top left corner of the source point's character.</summary>
		public static DocPoint From(SourcePoint point) {
			return new DocPoint(point.Line, point.Offset);
		}

		protected override void Dispose(bool disposing) {
			if (_IsDisposed)
				return;
			_IsDisposing = true;
			try {
				base.Dispose(disposing);
			}
			finally {
				_IsDisposing = false;
				_IsDisposed = true;
			}
		}

		public int Row { get { return _Row; } }
		public int Column { get { return _Column; } }
		public float PercentageOfRowHeight { get { return _PercentageOfRowHeight; } }
		public float PercentageOfColumnWidth { get { return _PercentageOfColumnWidth; } }
		public bool IsDisposed { get { return _IsDisposed; } }
		public bool IsDisposing { get { return _IsDisposing; } }

		public override string ToString() {
			return string.Format("({0} + {1}, {2} + {3})", _Row, _PercentageOfRowHeight, _Column, _PercentageOfColumnWidth);
		}
	}

	/// <summary>A range of a document between two DocPoints.</summary>
	public class DocRange {
		readonly DocPoint _Start;
		readonly DocPoint _End;

		public DocRange(DocPoint start, DocPoint end) {
			_Start = start;
			_End = end;
		}

		public DocPoint Start { get { return _Start; } }
		public DocPoint End { get { return _End; } }
	}
}
