/*
 * Draws a frame around a block of source lines in a text view by wrapping a range binding from the
 * adornments binding manager. The constructor creates that binding and records its location. Each
 * CalculateGeometry call compares the binding's current location with the stored one to get a
 * scroll shift. It then measures the block's left and right edges in pixels and passes the two
 * corner points to the overridable CreateGeometry. CleanUp releases the wrapped binding and clears
 * every field, after which CalculateGeometry returns ElementFrameGeometry.Zero.
 */
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Platform;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.ZenmeRix.Adornments;

namespace DevExpress.CodeRush.Core.Adornments.Bindings
{
	public abstract class BlockPointsBinding : IElementFrame
	{
		/// <summary>
		/// Range binding supplied by the binding manager; it is null when no adornment service or
		/// manager is present, and then CalculateGeometry returns a zero geometry.
		/// </summary>
		private IElementFrame _BaseBinding;
		private TextView _View = null;
		private SourcePoint _StartPoint = SourcePoint.Empty;
		private SourcePoint _EndPoint = SourcePoint.Empty;
		
		/// <summary>
		/// Pixel distances of the start and end points from the block's left edge; -1 means not yet
		/// measured, which forces the re-measuring branch in CalculateGeometry.
		/// </summary>
		private int _StartOffset = -1;
		private int _EndOffset = -1;
		
		// The location of the binding we use to make it easy to adjust for
		// scrolling issues.
		private Point _BaseBindingLocation = Point.Zero;
		
		public BlockPointsBinding(TextView view, SourcePoint startPoint, SourcePoint endPoint)
		{
			_View = view;
			_StartPoint = startPoint;
			_EndPoint = endPoint;
			_BaseBinding = CreateRangeBinding(view, new SourceRange(startPoint, endPoint));
			if (_BaseBinding == null)
				return;
			ElementFrameGeometry bindingGeometry = _BaseBinding.CalculateGeometry();
			_BaseBindingLocation = bindingGeometry.Location;
		}
		
		private IElementFrame CreateRangeBinding(TextView view, SourceRange range)
		{
			if (CodeRush.Adornments == null)
				return null;
			
			BindingManager manager = CodeRush.Adornments.BindingManager;
			if (manager == null)
				return null;
			
			return manager.CreateRangeBinding(view, range);
		}
		
		public IElementFrame GetBaseFrame()
		{
			return _BaseBinding;
		}
		
		public virtual void CleanUp()
		{
			if (_BaseBinding != null)
				_BaseBinding.CleanUp();
			
			_BaseBinding = null;
			
			_View = null;
			_StartPoint = SourcePoint.Empty;
			_EndPoint = SourcePoint.Empty;
			
			_BaseBindingLocation = Point.Zero;
			
			_StartOffset = -1;
			_EndOffset = -1;
		}
		
		public ElementFrameGeometry CalculateGeometry()
		{
			ElementFrameGeometry result = ElementFrameGeometry.Zero;
			if ((_View == null) ||
				(_StartPoint.IsEmpty) ||
				(_EndPoint.IsEmpty) ||
				(_BaseBinding == null))
			{
				return result;
			}

			ElementFrameGeometry bindingGeometry = _BaseBinding.CalculateGeometry();
			Point currentBaseBindingLocation = bindingGeometry.Location;
			
			// The shift is stored location minus current location: if the binding moved from Y 100
			// to Y 80, the offset is (0, 20).
			Point offset = new Point((Coordinate)(_BaseBindingLocation.X.Value - currentBaseBindingLocation.X.Value),
						(Coordinate)(_BaseBindingLocation.Y.Value - currentBaseBindingLocation.Y.Value));
			_BaseBindingLocation = currentBaseBindingLocation;
			
			SourceRange blockRange = new SourceRange(_StartPoint, _EndPoint);
			Point endPoint = GetRightPoint(_View, blockRange, _EndPoint.Line);
			int left = GetLeftX(blockRange, _View);
			Point startPoint = GetStartPoint(_View, left, _StartPoint.Line);
			
			// With no movement and offsets already measured, the freshly measured points are used
			// as they are.
			if (offset.IsZero && _StartOffset >= 0 && _EndOffset >= 0)
			{
				return CreateGeometry(startPoint, endPoint);
			}

			// Reached on the first call or after the binding moved; the offsets are re-measured
			// against the left edge before the shift is applied.
			System.Drawing.Point startFramePoint = _View.GetPoint(_StartPoint);
			System.Drawing.Point endFramePoint = _View.GetPoint(_EndPoint);
			_StartOffset = startFramePoint.X - left;
			_EndOffset = endFramePoint.X - left;
			startPoint.Offset(offset);
			endPoint.Offset(offset);
			result = CreateGeometry(startPoint, endPoint);
			return result;
		}
		
		protected virtual ElementFrameGeometry CreateGeometry(Point startPoint, Point endPoint)
		{
			// Both markers are one pixel wide and one line tall, placed at the start and end
			// points.
			Size startSize = new Size(new Coordinate(1d), new Coordinate((double)_View.LineHeight));
			Rect startRectangle = new Rect(startPoint, startSize);
			Rect endRectangle = new Rect(endPoint, startSize);
			return new ElementFrameGeometry(startPoint, startRectangle, endPoint, endRectangle);
		}
		
		private int GetLeftX(SourceRange range, TextView view)
		{
			if ((view == null) || (range == SourceRange.Empty))
				return -1;
			
			int result = GetLineOffset(view, range.Start.Line);
			// Keeps the smallest positive X among the following lines, and skips empty lines,
			// which give -1. If the first line is empty the result stays -1, since no positive
			// value is below it.
			for (int i = range.Start.Line + 1; i <= range.End.Line; i++)
			{
				int lineLeft = GetLineOffset(view, i);
				if ((lineLeft > 0) && (lineLeft < result))
					result = lineLeft;
			}
			return result;
		}
		
		private int GetLineOffset(TextView view, int line)
		{
			if (view == null)
				return -1;
			string documentLine = view.TextDocument.GetLine(line);
			if (string.IsNullOrEmpty(documentLine))
				return -1;
			int whiteSpaceCount = CodeRush.StrUtil.GetLeadingWhiteSpaceCharCount(documentLine);
			// Offsets are 1-based, so four leading spaces put the first word at column 5.
			int firstWordCharacterOffset = whiteSpaceCount + 1;
			return view.GetPoint(line, firstWordCharacterOffset).X;
		}
		
		private int GetRightOffset(SourceRange range, TextView view)
		{
			if (view == null)
				return -1;
			int line;
			int longestIndex = view.GetLongestLine(range, true, false, out line);
			// The out value is replaced with length plus one, the column just past the last
			// character, so a 20-character line gives column 21.
			line = view.TextDocument.GetLineLength(longestIndex) + 1;
			return view.GetPoint(longestIndex, line).X;
		}
		
		private Point GetRightPoint(TextView view, SourceRange blockRange, int endLine)
		{
			System.Drawing.Point endPoint = view.GetPoint(endLine, 1);
			int right = GetRightOffset(blockRange, view);
			return new Point((Coordinate)(double)right, (Coordinate)(double)endPoint.Y);
		}

		private Point GetStartPoint(TextView view, int leftX, int startLine)
		{
			System.Drawing.Point unadjustedStartPoint = view.GetPoint(new SourcePoint(startLine, 1));
			return new Point((Coordinate)(double)leftX, (Coordinate)(double)unadjustedStartPoint.Y);
		}
		
		public int StartOffset
		{
			get { return _StartOffset; }
		}
		
		public int EndOffset
		{
			get { return _EndOffset; }
		}
	}
}
