/*
 * Holds fixed line layout values: the space above and below a line, a vertical scale and a right
 * offset. The shorter constructors set any value they don't take to zero. IsEmpty treats both a
 * scale of 1 and a scale of 0 as no change.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.Core
{
	public struct LineTransformation
	{
		private double _BottomSpace;
		private double _Right;
		private double _TopSpace;
		private double _VerticalScale;

		/// <summary>
		/// new LineTransformation(1.0) has the same values as Empty, so IsEmpty returns true for
		/// it.
		/// </summary>
		public LineTransformation(double verticalScale) : this(0.0D, 0.0D, verticalScale, 0.0D)
		{
		}

		public LineTransformation(double topSpace, double bottomSpace, double verticalScale) : this(topSpace, bottomSpace, verticalScale, 0.0D)
		{
		}

		public LineTransformation(double topSpace, double bottomSpace, double verticalScale, double right)
		{
			_TopSpace = topSpace;
			_BottomSpace = bottomSpace;
			_VerticalScale = verticalScale;
			_Right = right;
		}

		public double BottomSpace
		{
			get { return _BottomSpace; }
		}

		public double Right
		{
			get { return _Right; }
		}

		public double TopSpace
		{
			get { return _TopSpace; }
		}

		public double VerticalScale
		{
			get { return _VerticalScale; }
		}

		public bool IsEmpty
		{
			get
			{
				// A default-constructed struct has a scale of 0, so accepting 0 here lets
				// default(LineTransformation) count as empty, just as Empty with its scale of 1
				// does.
				return _TopSpace == 0.0D
					   && _BottomSpace == 0.0D
					   && (_VerticalScale == 1.0D
						   || _VerticalScale == 0.0D)
					   && _Right == 0.0D;
			}
		}

		public static LineTransformation Empty
		{
			get { return new LineTransformation(0.0D, 0.0D, 1.0D, 0.0D); }
		}
	}
}
