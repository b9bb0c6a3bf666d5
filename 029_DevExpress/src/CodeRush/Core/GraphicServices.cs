/*
 * Provides the editor's drawing helpers as a named service that registers itself with the parser
 * services when it starts and unregisters when it finishes. The text-view helpers turn a source
 * range into pixel rectangles from each line's first non-blank column and end column. A multi-line
 * range therefore yields one bounding box plus two strips on its first and last lines that lie
 * outside the range, and MakeBitmapFromRange captures that box from the view and then blanks those
 * strips and makes them transparent. The other members measure and draw strings with GDI+, build
 * bitmaps from text, recolor or mask bitmaps, and draw arrows and plus signs. Bitmap recoloring
 * hands its colors to the private filter handlers through fields that the public method sets just
 * before it calls the filter.
 */
namespace DevExpress.CodeRush.Core
{
	using System;
	using System.Drawing;
	using DevExpress.CodeRush.Common;
	using DevExpress.ZenmeRix.Platform.Drawing;
	using Image = System.Drawing.Image;
	using Color = System.Drawing.Color;
	using Point = System.Drawing.Point;
	using Size = System.Drawing.Size;
	using Rectangle = System.Drawing.Rectangle;
	using Screen = System.Windows.Forms.Screen;

	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;
	using StringCollection = System.Collections.Specialized.StringCollection;
	using DevExpress.CodeRush.StructuralParser;
	using System.Windows.Forms;
	using DevExpress.CodeRush.Win32;
	using DevExpress.CodeRush.Drawing;

	public sealed class GraphicServices : Service, IGraphicsService
	{
		/// <summary>
		/// These fields carry the colors from GetBitmapMask and ReplaceBitmapColor to the filter
		/// handlers. Each public call overwrites them right before filtering starts.
		/// </summary>
		private Color _StoredOldColor;
		private Color _StoredNewColor;
		private Color _StoredTransparentColor;

		/// <summary>
		/// Both coordinates are int.MinValue, which no real screen position normally has.
		/// </summary>
		public static readonly Point InvalidPoint = new Point(int.MinValue, int.MinValue);

		internal GraphicServices () { }

		protected internal override string Name
		{ get { return "Graphics"; } }

		/// <summary>
		/// Registers with the parser services first and then prepares the shared images, so both
		/// are ready once the service is initialized.
		/// </summary>
		protected internal override void InitializeService (InitializeCause cause)
		{
			ParserServices.RegisterGraphicsService (this);
			SharedImages.PrepareImages();
		}

		protected internal override void FinalizeService(FinalizeCause cause)
		{
			ParserServices.UnregisterGraphicstService();
		}

		/// <summary>
		/// Mask rule: a pixel whose ARGB value equals the stored transparent color becomes white,
		/// and every other pixel becomes black.
		/// </summary>
		private void BitmapMaskHandler (Color oldColor, out Color newColor)
		{
			if (oldColor != _StoredTransparentColor)
				newColor = Color.Black;
			else
				newColor = Color.White;
		}

		/// <summary>
		/// A pixel is replaced only when it equals the stored old color. All other pixels keep
		/// their color.
		/// </summary>
		private void ReplaceColorHandler (Color oldColor, out Color newColor)
		{
			if (oldColor != _StoredOldColor)
				newColor = oldColor;
			else
				newColor = _StoredNewColor;
		}
		#region View Accessors
		/// <summary>
		/// Returns the 1-based column of the first non-blank character. For example, "    int x;"
		/// has four leading blanks and yields 5. A null view or a line below 1 yields 0.
		/// </summary>
		int GetLineStartOffset(TextView view, int line)
		{
			if ((view == null) || (line < 1))
				return 0;
			string s = view.TextDocument.GetText(line, 1, line, view.LengthOfLine(line));
			return 1 + CodeRush.StrUtil.GetLeadingWhiteSpaceCharCount(s);
		}
		/// <summary>
		/// Returns the column just past the last character. A 30-character line yields 31. A null
		/// view or a line below 1 yields 0.
		/// </summary>
		int GetLineEndOffset(TextView view, int line)
		{
			if ((view == null) || (line < 1))
				return 0;
			return view.LengthOfLine(line) + 1;
		}
		void GetLineOffsets(TextView view, int line, out int startOffset, out int endOffset)
		{
			string s = view.TextDocument.GetText(line, 1, line, view.LengthOfLine(line));
			int whiteSpaceLength = CodeRush.StrUtil.GetLeadingWhiteSpaceCharCount(s);
			startOffset = GetLineStartOffset(view, line);
			endOffset = GetLineEndOffset(view, line);
		}

		public void GetBorderPoints(TextView view, SourceRange range, out SourcePoint leftPoint, out SourcePoint rightPoint)
		{
			leftPoint = range.Start;
			rightPoint = range.End;
			SourceRange discardedCharsRange = range.LogicalRange;
			// On a single line, or with no view, the border points are simply the range's own
			// start and end.
			if ((view == null) || (range == SourceRange.Empty) || (discardedCharsRange.LineCount == 1))
				return;
			for (int i = discardedCharsRange.Start.Line; i <= discardedCharsRange.End.Line; i++)
			{
				int leftSpace = GetLineStartOffset(view, i);
				int rightSpace = GetLineEndOffset(view, i);
				if (i == discardedCharsRange.Start.Line)
				{
					leftSpace = discardedCharsRange.Start.Offset;
				}
				if (i == discardedCharsRange.End.Line)
				{
					rightSpace = discardedCharsRange.End.Offset;
				}
				SourcePoint lPoint = new SourcePoint(i, leftSpace);
				SourcePoint rPoint = new SourcePoint(i, rightSpace);
				// The comparison looks only at offsets and is strict, so when two lines tie, the
				// earlier line's point is kept.
				if (lPoint.Offset < leftPoint.Offset)
					leftPoint = lPoint;
				if (rPoint.Offset > rightPoint.Offset)
					rightPoint = rPoint;
			}
		}

		/// <summary>
		/// Maps the range's logical form to the view's pixel rectangle and converts the platform
		/// rectangle type into a System.Drawing rectangle.
		/// </summary>
		Rectangle GetRectangleFromRange(TextView view, SourceRange range, bool useDpiCorrection)
		{
			if ((view == null) || (range == SourceRange.Empty))
				return Rectangle.Empty;
			SourceRange discardedCharsRange = range.LogicalRange;
			return view.GetRectangleFromSourceRange(range.LogicalRange, useDpiCorrection).ConvertTo<Rectangle>();
		}

		/// <summary>
		/// The picture rectangle is the bounding box of the whole range. The two clear rectangles
		/// cover the part of the first line between its first non-blank column and the range start,
		/// and the part of the last line between the range end and the line end. Single-line ranges
		/// leave both clear rectangles empty.
		/// </summary>
		void GetBitmapRects(TextView view, SourceRange range, out Rectangle pictureRect, out Rectangle firstClearRect, out Rectangle secondClearRect)
		{
			pictureRect = Rectangle.Empty;
			firstClearRect = Rectangle.Empty;
			secondClearRect = Rectangle.Empty;
			if ((view == null) || (range == SourceRange.Empty))
				return;
			SourceRange discardedCharsRange = range.LogicalRange;
			pictureRect = GetRectangleFromMaxRange(view, discardedCharsRange, true);
			if (discardedCharsRange.LineCount == 1)
				return;
			// The first line's first non-blank column and the last line's end column mark the
			// outer edges of the bounding box on those lines.
			SourcePoint leftSpace = new SourcePoint(discardedCharsRange.Start.Line, GetLineStartOffset(view, discardedCharsRange.Start.Line));
			SourcePoint rightSpace = new SourcePoint(discardedCharsRange.End.Line, GetLineEndOffset(view, discardedCharsRange.End.Line));
			// A strip is needed only where the range starts after the first non-blank column, or
			// ends before the line end.
			if (leftSpace < discardedCharsRange.Start)
			{
				SourceRange firstClearRange = new SourceRange(leftSpace, discardedCharsRange.Start);
				firstClearRect = GetRectangleFromRange(view, firstClearRange, true);
			}
			if (discardedCharsRange.End < rightSpace)
			{
				SourceRange secondClearRange = new SourceRange(discardedCharsRange.End, rightSpace);
				secondClearRect = GetRectangleFromRange(view, secondClearRange, true);
			}
			// Moves each strip into coordinates relative to the picture's top-left corner, so it
			// can be filled directly on the captured image.
			if (firstClearRect != Rectangle.Empty)
				firstClearRect = CorrectRectangle(firstClearRect, pictureRect.Left, pictureRect.Top);
			if (secondClearRect != Rectangle.Empty)
				secondClearRect = CorrectRectangle(secondClearRect, pictureRect.Left, pictureRect.Top);
		}
		#endregion

		/// <summary>
		/// Each call builds a new StringFormat, and the caller must dispose it.
		/// </summary>
		StringFormat GetDefaultStringFormat()
		{
			StringFormat format = new StringFormat();
			format.Alignment = StringAlignment.Near;
			format.LineAlignment = StringAlignment.Near;
			return format;
		}

		#region IGraphicsService Members

		/// <summary>
		/// Works on a clone, so the source bitmap is left unchanged.
		/// </summary>
		public Bitmap GetBitmapMask(Bitmap image, Color transparentColor)
		{
			GraphicsUnit unit = GraphicsUnit.Pixel;
			RectangleF targetBounds = image.GetBounds(ref unit);

			Bitmap newImage = (Bitmap)image.Clone();
			// Rebuilding the color from its ARGB value drops any named-color identity, so that the
			// handler's equality test compares only ARGB values.
			_StoredTransparentColor = Color.FromArgb(transparentColor.ToArgb());
			GraphicUtilities.FilterColors(newImage, new GraphicUtilities.ColorFilterHandler(BitmapMaskHandler));
			return newImage;
		}

		/// <summary>
		/// Copies the given rectangle of the window's device context into a new bitmap of the same
		/// size, placing it at 0,0.
		/// </summary>
		public Bitmap GetImageFromWindow(HWND handle, Rectangle rect)
		{
			Graphics hwnd = Graphics.FromHwnd(handle);
			Bitmap bm = new Bitmap(rect.Width, rect.Height, hwnd);

			Graphics gDest = Graphics.FromImage(bm);
			IntPtr hdc1 = hwnd.GetHdc();
			IntPtr hdc2 = gDest.GetHdc();
			try
			{
				NativeMethods.BitBlt
					(
					(HDC)hdc2,
					0, 0,
					bm.Width, bm.Height,
					(HDC)hdc1,
					rect.Left, rect.Top);
			}
			finally
			{
				// Both device contexts are released before their Graphics objects are disposed,
				// even when BitBlt throws.
				gDest.ReleaseHdc(hdc2);
				hwnd.ReleaseHdc(hdc1);
			}
			gDest.Dispose();
			hwnd.Dispose();
			return bm;
		}

		/// <summary>
		/// Returns the area covered by stroking the cubic curve from p1 to p2 through controls c1
		/// and c2. It returns null when all four points coincide or the radius is not positive.
		/// </summary>
		public GraphicsPath GetPathForBezierCurve(PointF p1, PointF c1, PointF c2, PointF p2, float radius)
		{
			if (p1 == p2 && c1 == c2 && p1 == c1)
				return null;
			if (radius <= 0)
				return null;

			GraphicsPath bezierPath = new GraphicsPath();
			PointF[] bezierPoints = new PointF[4];
			bezierPoints[0] = p1;
			bezierPoints[1] = c1;
			bezierPoints[2] = c2;
			bezierPoints[3] = p2;

			try
			{
				bezierPath.AddBeziers(bezierPoints);

				Pen pen = new Pen(Color.Black, radius);

				// Widen replaces the curve with the outline of a stroke of width radius, so the
				// band extends radius/2 on each side of the curve.
				bezierPath.Widen(pen);

				pen.Dispose();
			}
			catch 
			{
				// Any failure while building or widening the path yields null instead of an
				// exception.
				bezierPath = null;
			}

			return bezierPath;
		}

		public Screen GetScreenAt(System.Drawing.Point position)
		{
			return GetScreenAt(position.X, position.Y);
		}

		/// <summary>
		/// Returns the first screen whose bounds contain the point, or null when the point lies on
		/// no screen.
		/// </summary>
		public Screen GetScreenAt(int xPos, int yPos)
		{
			Screen requiredScreen = null;
			foreach (Screen screen in Screen.AllScreens)
			{
				if (screen.Bounds.Contains(xPos, yPos))
				{
					requiredScreen = screen;
					break;
				}
			}
			return requiredScreen;
		}

		/// <summary>
		/// Returns a 24-bit RGB copy so the bitmap loaded from the file can be disposed before
		/// returning. Any alpha channel is dropped in the copy.
		/// </summary>
		public Bitmap LoadIndependentBitmap(string fileName)
		{
			Bitmap source = new Bitmap(fileName);
			Bitmap newBitmap = source.Clone(new Rectangle(0, 0, source.Width, source.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);
			source.Dispose();
			return newBitmap;
		}

		/// <summary>
		/// Recolors the given bitmap in place. The old color is normalized to plain ARGB for the
		/// handler's comparison, while the new color is used as given.
		/// </summary>
		public void ReplaceBitmapColor(Bitmap image, Color oldColor, Color newColor)
		{
			_StoredOldColor = Color.FromArgb(oldColor.ToArgb());
			_StoredNewColor = newColor;
			GraphicUtilities.FilterColors(image, new GraphicUtilities.ColorFilterHandler(ReplaceColorHandler));
		}

		/// <summary>
		/// Reports whether the bitmap has at least two different pixel colors by comparing every
		/// pixel with the top-left one. A null bitmap, a uniform bitmap, or any exception (such as
		/// a zero-sized image) gives false.
		/// </summary>
		public bool IsValidBitmap(Bitmap image)
		{
			if (image == null)
				return false;
			try
			{
				Color backColor = image.GetPixel(0, 0);
				int width = image.Width;
				int height = image.Height;
				// The outer loop runs over the width and its variable is used as the x coordinate,
				// while the inner loop supplies y over the height.
				for (int y = 0; y < width; y++)
					for (int x = 0; x < height; x++)
						if (image.GetPixel(y, x) != backColor)
							return true;
				return false;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// The 99999-pixel layout box keeps ordinary text from wrapping. MeasureTrailingSpaces
		/// makes trailing blanks count, which GDI+ otherwise ignores. Assigning FormatFlags
		/// replaces every other flag on the format.
		/// </summary>
		public SizeF MeasureString(Graphics graphics, string text, Font font)
		{
			Rectangle layoutRectangle = new Rectangle(0, 0, 99999, 99999);
			StringFormat stringFormat = StringFormat.GenericDefault;
			stringFormat.FormatFlags = StringFormatFlags.MeasureTrailingSpaces;
			return StringRectF(graphics, text, font, layoutRectangle, stringFormat).Size;
		}

		/// <summary>
		/// Measures the actual bounds of the text as laid out in the rectangle, using one character
		/// range that covers the whole string. Null or empty text returns the rectangle's origin
		/// with zero size.
		/// </summary>
		public RectangleF StringRectF(Graphics graphics, string text, Font font, Rectangle rectangle, StringFormat stringFormat)
		{
			RectangleF result = new RectangleF(
				rectangle.X,
				rectangle.Y,
				rectangle.Width,
				rectangle.Height);
			if ((text == "") || (text == null))
			{
				result.Width = 0;
				result.Height = 0;
				return result;
			}
			CharacterRange[] characterRanges = { new CharacterRange(0, text.Length) };
			// SetMeasurableCharacterRanges is applied to a copy, so the caller's format is not
			// altered.
			StringFormat tempStringFormat = new StringFormat(stringFormat);
			tempStringFormat.SetMeasurableCharacterRanges(characterRanges);
			Region[] regions = new Region[1];
			regions = graphics.MeasureCharacterRanges(text, font, result, tempStringFormat);
			RectangleF bounds = regions[0].GetBounds(graphics);
			foreach (Region region in regions)
				region.Dispose();
			tempStringFormat.Dispose();
			return bounds;
		}

		/// <summary>
		/// Draws one run of text and then advances the rectangle by the measured width, so
		/// successive calls place runs side by side. The running total of those widths accumulates
		/// in textWidth.
		/// </summary>
		public void DrawText(Graphics graphics, StringFormat stringFormat, string text, Font font,
			Brush brush, ref int textWidth, ref Rectangle rectangle)
		{
			if (text == "")
				return;
			graphics.DrawString(text, font, brush, rectangle, stringFormat);
			RectangleF r = StringRectF(graphics, text, font, rectangle, stringFormat);
			// Subtracting 0.1 before rounding up keeps widths that are barely over a whole pixel
			// from gaining a pixel. For example, 12.05 becomes 12, while 12.3 becomes 13.
			int width = (int)Math.Ceiling(r.Width - 0.1);
			textWidth = textWidth + width;
			rectangle.X += width;
			rectangle.Width -= width;
		}

		/// <summary>
		/// Measures within a 2000-pixel box and rounds the width up to a whole pixel.
		/// </summary>
		public double GetTextWidth(Graphics graphics, Font font, string text)
		{
			Rectangle elementRect = new Rectangle(0, 0, 2000, 2000);
			StringFormat stringFormat = StringFormat.GenericDefault;
			return Math.Ceiling(StringRectF(graphics, text, font, elementRect, stringFormat).Width);
		}

		/// <summary>
		/// Returns the widest line's width and the sum of the line heights, in the editor font. The
		/// width is truncated to an integer, and each height is rounded before it is added.
		/// </summary>
		public Size MeasureStringCollection(StringCollection strings, Graphics gr)
		{
			int width = 0;
			int height = 0;
			Font font = CodeRush.VSSettings.Font;
			for (int i = 0; i < strings.Count; i++)
			{
				// The strings are trimmed in place, so the caller's collection keeps the trimmed
				// lines. Spaces are stripped before tabs, so for " \t x" the start trims to " x".
				strings[i] = strings[i].TrimStart(new char[] { ' ' });
				strings[i] = strings[i].TrimEnd(new char[] { ' ' });
				strings[i] = strings[i].TrimStart(new char[] { '\t' });
				strings[i] = strings[i].TrimEnd(new char[] { '\t' });
				SizeF r = gr.MeasureString(strings[i], font);
				// An empty line is measured as one space so that it still occupies a line's
				// height.
				if (strings[i].Length == 0)
					r = gr.MeasureString(" ", font);
				if (r.Width > width)
					width = (int)r.Width;
				height += (int)Math.Round(r.Height, 0);
			}
			return new Size(width, height);
		}

		/// <summary>
		/// Single-line ranges use the plain range rectangle. Multi-line ranges span from the
		/// leftmost border point to the rightmost one, and vertically from the range's first line
		/// to the bottom of its last line.
		/// </summary>
		public Rectangle GetRectangleFromMaxRange(TextView view, SourceRange range, bool useDpiCorrection)
		{
			if ((view == null) || (range == SourceRange.Empty))
				return Rectangle.Empty;
			SourceRange discardedCharsRange = range.LogicalRange;
			if (discardedCharsRange.LineCount == 1)
				return GetRectangleFromRange(view, discardedCharsRange, useDpiCorrection);
			SourcePoint firstLinePoint, lastLinePoint;
			GetBorderPoints(view, range, out firstLinePoint, out lastLinePoint);
			Point pTopLeft = view.GetPoint(firstLinePoint.Line, firstLinePoint.Offset, useDpiCorrection);
			Point pBottomRight = view.GetPoint(lastLinePoint.Line, lastLinePoint.Offset, useDpiCorrection);
			pTopLeft.Offset(0, (range.Start.Line - firstLinePoint.Line) * view.LineHeight);
			pBottomRight.Offset(0, (range.End.Line - lastLinePoint.Line + 1) * view.LineHeight);
			Rectangle rectangle = new Rectangle(pTopLeft, new Size(pBottomRight.X - pTopLeft.X, pBottomRight.Y - pTopLeft.Y));
			return rectangle;
		}

		public Rectangle GetRectangleFromMaxRange(TextView view, SourceRange range)
		{
			return GetRectangleFromMaxRange(view, range, false);
		}

		/// <SUMMARY>
		/// Returns bitmap for string drawn with the editor font.
		/// </SUMMARY>
		/// <PARAM name="value">String for converting into bitmap.</PARAM>
		/// <RETURNS>
		/// The bitmap for string.
		/// </RETURNS>
		/// <REMARKS>
		/// If string includes multiline string than the result bitmap will be with few lines.
		/// </REMARKS>
		public Bitmap MakeBitmapFromString(string value, Graphics gr, Color textColor, Color fillColor)
		{
			return MakeBitmapFromString(value, gr, false, textColor, fillColor, textColor, 1);
		}

		/// <SUMMARY>
		/// Returns bitmap for string drawn with the editor font.
		/// </SUMMARY>
		/// <PARAM name="value">String for converting into bitmap.</PARAM>
		/// <PARAM name="drawCrossLines">If true - draws cross lines.</PARAM>
		/// <PARAM name="crossLineColor">The color of cross lines.</PARAM>
		/// <PARAM name="crossLineWidth">The cross line's width.</PARAM>
		/// <RETURNS>
		/// The bitmap for string.
		/// </RETURNS>
		/// <REMARKS>
		/// If string includes multiline string than the result bitmap will be with few lines.
		/// </REMARKS>
		public Bitmap MakeBitmapFromString(string value, Graphics gr, bool drawCrossLines, Color textColor, Color fillColor, Color crossLineColor, int crossLineWidth)
		{
			// Returns null for an empty string or no Graphics. The bitmap is created from gr so
			// that it takes gr's resolution.
			if (value == String.Empty || gr == null)
				return null;
			Brush brush = new SolidBrush(textColor);
			Font font = CodeRush.VSSettings.Font;
			StringFormat format = GetDefaultStringFormat();
			StringCollection strings = CodeRush.StrUtil.CollectionFromString(value);
			// Measuring trims each line in place, so the lines drawn below are the trimmed ones.
			Size bitmapSize = MeasureStringCollection(strings, gr);
			Bitmap result = new Bitmap(bitmapSize.Width, bitmapSize.Height, gr);
			using (Graphics newGraphics = Graphics.FromImage(result))
			{
				newGraphics.Clear(fillColor);
				int currentPosition = 0;
				for (int i = 0; i < strings.Count; i++)
				{
					SizeF sizef = gr.MeasureString(strings[i], font);
					if (strings[i].Length == 0)
						sizef = gr.MeasureString(" ", font);
					// The strike line runs at half the line's height, measured from the top of the
					// current line.
					int spaceLine = (int)(currentPosition + sizef.Height / 2);
					Point point = new Point(0, currentPosition);
					newGraphics.DrawString(
						strings[i],
						font,
						brush,
						point,
						format
						);
					// A strike line is drawn only on non-empty lines, across the line's measured
					// width.
					if ((drawCrossLines) && (strings[i].Length > 0))
						using (Pen crossPen = new Pen(crossLineColor, crossLineWidth))
							newGraphics.DrawLine(crossPen, 0, spaceLine, sizef.Width, spaceLine);
					// Advances by the same rounded height that MeasureStringCollection summed, so
					// the last line fits inside the bitmap.
					currentPosition += (int)Math.Round(sizef.Height, 0);
				}
			}
			brush.Dispose();
			format.Dispose();
			return result;
		}

		/// <summary>
		/// Draws an antialiased Bezier curve from fromPoint to toPoint with a filled arrowhead at
		/// toPoint. Both control points bow to the left: for example, from (100,0) to (100,80) with
		/// radius 20, the controls are (90,0) and (80,20).
		/// </summary>
		public void DrawArrow(Graphics gr, Point fromPoint, Point toPoint, int arrowRadius, Color color)
		{
			int height = toPoint.Y - fromPoint.Y;
			Point pT1 = new Point(fromPoint.X, fromPoint.Y);
			pT1.Offset(-arrowRadius / 2, 0);
			Point pT2 = new Point(fromPoint.X, fromPoint.Y);
			pT2.Offset(-arrowRadius, height / 4);
			AdjustableArrowCap arrow = new AdjustableArrowCap(3, 4, true);
			Pen pen = new Pen(color, 1);
			pen.CustomEndCap = arrow;
			// The caller's smoothing mode is saved here and restored after drawing.
			SmoothingMode smooth = gr.SmoothingMode;
			gr.SmoothingMode = SmoothingMode.AntiAlias;
			gr.DrawBezier(pen, fromPoint, pT1, pT2, toPoint);
			gr.SmoothingMode = smooth;
			pen.Dispose();
			arrow.Dispose();
		}

		/// <summary>
		/// Returns null when there is no view or the logical range is empty or zero-length.
		/// Otherwise it captures the range's bounding box from the view and erases the strips
		/// outside the range.
		/// </summary>
		public Bitmap MakeBitmapFromRange(TextView view, SourceRange range)
		{
			if (view == null)
				return null;
			range = range.LogicalRange;
			if ((range.Start.IsEmpty) || (range.End.IsEmpty) || (range.Start == range.End))
				return null;
			Rectangle pictureRect, firstClearRect, secondClearRect;
			GetBitmapRects(view, range, out pictureRect, out firstClearRect, out secondClearRect);
			// This 10x10 blank bitmap is what is returned when the view image cannot be captured
			// or converted.
			Bitmap resultImage = new Bitmap(10, 10);
			Rect pl = new Rect(pictureRect.X, pictureRect.Y, pictureRect.Width, pictureRect.Height);
			DevExpress.ZenmeRix.Platform.Drawing.Image image = view.GetTextViewImage(pl);
			if (image == null)
				return resultImage;
			Bitmap bitImage = image.ConvertTo<Bitmap>();
			if (bitImage == null)
				return resultImage;

			// The placeholder is disposed and replaced by the captured bitmap, which is then
			// edited in place.
			resultImage.Dispose();
      resultImage = bitImage;
			Color colorBackground = CodeRush.VSSettings.BackgroundColor;
			Brush brushFillRect = new SolidBrush(colorBackground);
			using (Graphics newGraphics = Graphics.FromImage(resultImage))
			{
				if (firstClearRect != Rectangle.Empty)
					newGraphics.FillRectangle(brushFillRect, firstClearRect);
				if (secondClearRect != Rectangle.Empty)
					newGraphics.FillRectangle(brushFillRect, secondClearRect);
			}
			brushFillRect.Dispose();
			// The clear strips and the editor background share one color, so this one call makes
			// both transparent.
			resultImage.MakeTransparent(colorBackground);
			return resultImage;
		}

		/// <summary>
		/// Each arm extends segmentLength from the center, so the plus sign spans 2*segmentLength
		/// in each direction.
		/// </summary>
		public void PaintPlus(Graphics graphics, Pen pen, int segmentLength, PointF centerPt)
		{
			graphics.DrawLine(pen, (float)(centerPt.X - segmentLength), centerPt.Y, (float)(centerPt.X + segmentLength), centerPt.Y);
			graphics.DrawLine(pen, centerPt.X, (float)(centerPt.Y - segmentLength), centerPt.X, (float)(centerPt.Y + segmentLength));
		}

		/// <summary>
		/// Converts a point into coordinates relative to the origin (left, top).
		/// </summary>
		public Point CorrectPoint(Point correctPoint, int left, int top)
		{
			int correctedX = correctPoint.X - left;
			int correctedY = correctPoint.Y - top;
			return new Point(correctedX, correctedY);
		}

		public Rectangle CorrectRectangle(Rectangle rect, int left, int top)
		{
			Point outsideTopLeftCorner = new Point(left, top);
			return CorrectRectangle(rect, outsideTopLeftCorner);
		}

		/// <summary>
		/// Moves the rectangle into coordinates relative to p and clips any part left of or above p
		/// by shrinking it. For example, rect (5,-3,20,10) with p (10,0) gives left -5 and top -3,
		/// which become 0 with width 15 and height 7.
		/// </summary>
		public Rectangle CorrectRectangle(Rectangle rect, Point p)
		{
			Size rSize = rect.Size;
			int l = rect.X - p.X;
			int t = rect.Y - p.Y;

			if (l < 0)
			{
				rSize.Width = rSize.Width + l;
				l = 0;
			}

			if (t < 0)
			{
				rSize.Height = rSize.Height + t;
				t = 0;
			}

			return new Rectangle(new Point(l, t), rSize);
		}
		#endregion

		/// <summary>
		/// Draws the image into a new bitmap of the same size and resolution, scaling alpha by the
		/// opacity. The source image is not changed.
		/// </summary>
		public Image SetImageOpacity(Image image, float opacity)
		{
			Bitmap bmp = new Bitmap(image.Width, image.Height);
			bmp.SetResolution(image.HorizontalResolution, image.VerticalResolution);
			using (Graphics gfx = Graphics.FromImage(bmp))
			{
				ColorMatrix matrix = new ColorMatrix();
				// Matrix33 scales the alpha channel, so an opacity of 0.5 halves every pixel's
				// alpha.
				matrix.Matrix33 = opacity;
				using (ImageAttributes attributes = new ImageAttributes())
				{
					attributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
					gfx.DrawImage(image, new Rectangle(0, 0, bmp.Width, bmp.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
				}
			}
			return bmp;
		}
	}
}
