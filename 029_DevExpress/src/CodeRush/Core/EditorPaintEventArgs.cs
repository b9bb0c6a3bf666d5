/*
 * Paints overlays onto an editor text view: text, backgrounds, frames, underlines and connector
 * lines, all drawn with the view's GDI+ Graphics. The OverlayText overloads expand tabs to spaces.
 * InternalOverlayText then asks GetNextTextSegmentToDraw for successive TextSegment pieces, split
 * where the selection starts or ends, and each piece draws its background, its text and its line
 * in that order. Each segment knows whether it is first or last, so frames and wavy lines read as
 * one shape across a split, and the wavy line's phase carries from one segment to the next through
 * static fields. SetValues loads colours, brushes and font from the IDE settings, ClearValues
 * disposes those brushes, and a non-empty clip range turns drawing outside it into a no-op.
 */
using System;

using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Events;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	public partial class EditorPaintEventArgs : BaseEditorPaintEventArgs {
		/// <summary>
		/// One run of overlay text on a single line that is either wholly selected or wholly
		/// unselected; it turns its line and column into pixel bounds once and draws itself with
		/// the paint args' Graphics.
		/// </summary>
		public class TextSegment {
			#region Variables
			/// <summary>
			/// Static, so the next segment's wavy line resumes from the x where the previous
			/// segment's wave stopped; all TextSegment instances share it.
			/// </summary>
			internal static int _NextXPos;
			/// <summary>
			/// Static wave phase (true means the next flat is drawn at the upper level), carried
			/// from one segment to the next.
			/// </summary>
			internal static bool _DrawUp;
			/// <summary>
			/// Static, unlike _LastXPos which is per instance; MoveTo sets both.
			/// </summary>
			internal static int _LastYPos;
			Pen _LinePen;
			int _LastXPos;
			int _StartX;
			int _StartY;
			int _StopX;
			int _StopY;
			/// <summary>
			/// Set by the first bounds calculation so background, underline and wavy line reuse the
			/// same pixel bounds.
			/// </summary>
			bool _Calculated;
			int _Line;
			int _ColumnOffset;
			string _Text;
			EditorPaintEventArgs _PaintArgs;
			TextSegmentType _Type;
			/// <summary>
			/// Starts as Middle; GetNextTextSegmentToDraw changes it to First, Last or
			/// FirstAndLast.
			/// </summary>
			internal SegmentPosition _SegmentPosition;
			#endregion
			#region Constructor(s)
			public TextSegment(EditorPaintEventArgs aPaintArgs) {
				_PaintArgs = aPaintArgs;
				_SegmentPosition = SegmentPosition.Middle;
			}
			#endregion
			#region Helpers
			/// <summary>
			/// Moves length visual columns right of columnOffset by converting the offset to a
			/// tab-expanded column, adding length and converting back, so a tab counts as the
			/// columns it spans rather than as one character.
			/// </summary>
			internal int GetOffsetPlusDelta(int columnOffset, int length) {
				int logicalColumn = _PaintArgs.TextDocument.OffsetToTabColumn(_Line, columnOffset);
				int retVal = _PaintArgs.TextDocument.TabColumnToOffset(_Line, logicalColumn + length);
				return retVal;
			}
			#endregion
			#region CalculateSharedCoordinatesForDraw
			/// <summary>
			/// Computes bounds once per segment: start is the pixel point of the first column, stop
			/// x is the point of the column just past the text, and stop y is the line's bottom
			/// pixel row (a 16-pixel line whose point is at y 32 ends at 47).
			/// </summary>
			protected virtual void CalculateSharedCoordinatesForDraw() {
				if (_Calculated) return;
				_Calculated = true;
				Point textStartPoint = _PaintArgs.GetPoint(_Line, _ColumnOffset);
				int stopOffset = GetOffsetPlusDelta(_ColumnOffset, _Text.Length);
				Point textStopPoint = _PaintArgs.GetPoint(_Line, stopOffset);
				_StartX = textStartPoint.X;
				_StartY = textStartPoint.Y;
				_StopX = textStopPoint.X;
				_StopY = textStopPoint.Y + _PaintArgs.LineHeight - 1;
			}
			#endregion
			#region LineTo
			/// <summary>
			/// Draws from the last pen position and makes the end point the new position, so
			/// consecutive calls form one connected polyline; _LinePen must already be set.
			/// </summary>
			protected virtual void LineTo(int aX, int aY) {
				_PaintArgs.Graphics.DrawLine(_LinePen, _LastXPos, _LastYPos, aX, aY);
				MoveTo(aX, aY);
			}
			#endregion
			#region MoveTo
			protected virtual void MoveTo(int aX, int aY) {
				_LastXPos = aX;
				_LastYPos = aY;
			}
			#endregion
			#region DoDrawText
			protected virtual void DoDrawText(Color aTextColor) {
				DoDrawText(aTextColor, false);
			}
			#endregion
			#region DoDrawText (overload - bold)
			/// <summary>
			/// Transparent means no text is drawn. Selected segments replace the given colour with
			/// the selection foreground, and text is only drawn when the view is an IGdiTextView.
			/// </summary>
			protected virtual void DoDrawText(Color aTextColor, bool bold) {
				if (aTextColor == Color.Transparent) return;
				if (_Type == TextSegmentType.Selected) {
					aTextColor = _PaintArgs.SelectedTextForegroundColor;
				}
				IGdiTextView gdiTextView = _PaintArgs.TextView as IGdiTextView;
				if (gdiTextView != null) {
					gdiTextView.OverlayText(_Text, _Line, _ColumnOffset, aTextColor, bold);
				}
			}
			#endregion
			#region DoDrawBackground
			/// <summary>
			/// Fills the segment, then strokes any frame, with smoothing switched off for both; the
			/// caller's smoothing mode is put back in finally even if drawing throws.
			/// </summary>
			protected virtual void DoDrawBackground(Color aBackColor, Color aLineColor, LineStyle aLineStyle) {
				SmoothingMode oldSmoothingMode = _PaintArgs.Graphics.SmoothingMode;
				try {
					if (aBackColor != Color.Transparent) {
						// DevDiv 180926 - Tearing issues when smoothing is enabled.
						if (oldSmoothingMode != SmoothingMode.None)
							_PaintArgs.Graphics.SmoothingMode = SmoothingMode.None;
						// End DevDiv 180926
						CalculateSharedCoordinatesForDraw();
						// The selection brush belongs to the paint args and is reused across
						// segments; only a brush made here is disposed after the fill.
						Brush backgroundBrush;
						if (_Type == TextSegmentType.Selected) {
							backgroundBrush = _PaintArgs.SelectedTextBackgroundBrush;
							// Selected segments also frame with the blended selection line colour
							// instead of the given one.
							aLineColor = _PaintArgs.SelectedLineColor;
						}
						else {
							backgroundBrush = new SolidBrush(aBackColor);
						}
						int topFrame = 0;
						int leftFrame = 0;

						// Frame styles start the fill one pixel right and one pixel down, and the
						// width and height shrink by that pixel, so the fill leaves the left and
						// top frame lines alone.
						if (aLineStyle == LineStyle.Frame || aLineStyle == LineStyle.RoundFrame) {
							leftFrame = 1;
							topFrame = 1;
						}
						_PaintArgs.Graphics.FillRectangle(
							backgroundBrush,
							_StartX + leftFrame,
							_StartY + topFrame, 
							_StopX - (_StartX + leftFrame), 
							_StopY - (_StartY + topFrame) + 1);
						if (_Type != TextSegmentType.Selected)
							backgroundBrush.Dispose();
					}
					if (aLineColor != Color.Transparent) {
						// DevDiv 180926 - Tearing issues when smoothing is enabled.
						if (_PaintArgs.Graphics.SmoothingMode != SmoothingMode.None)
							_PaintArgs.Graphics.SmoothingMode = SmoothingMode.None;
						// End DevDiv 180926

						CalculateSharedCoordinatesForDraw();
						// Top and bottom edges go on every segment, but the left edge only on the
						// first and the right edge only on the last, so a run split at the
						// selection still looks like one box.
						if (aLineStyle == LineStyle.Frame) {
							Pen pen = new Pen(aLineColor, 1);
							_PaintArgs.Graphics.DrawLine(pen, _StartX, _StartY, _StopX, _StartY);
							_PaintArgs.Graphics.DrawLine(pen, _StartX, _StopY, _StopX, _StopY);
							if (IsFirstSegment) {
								_PaintArgs.Graphics.DrawLine(pen, _StartX, _StartY, _StartX, _StopY);
							}
							if (IsLastSegment) {
								_PaintArgs.Graphics.DrawLine(pen, _StopX, _StartY, _StopX, _StopY);
							}
							pen.Dispose();
						}
						else if (aLineStyle == LineStyle.RoundFrame) {
							// Same as Frame, but every edge is shortened by one pixel at each end,
							// leaving the four corner pixels unpainted.
							Pen pen = new Pen(aLineColor, 1);
							_PaintArgs.Graphics.DrawLine(pen, _StartX + 1, _StartY, _StopX - 1, _StartY);
							_PaintArgs.Graphics.DrawLine(pen, _StartX + 1, _StopY, _StopX - 1, _StopY);
							if (IsFirstSegment) {
								_PaintArgs.Graphics.DrawLine(pen, _StartX, _StartY + 1, _StartX, _StopY - 1);
							}
							if (IsLastSegment) {
								_PaintArgs.Graphics.DrawLine(pen, _StopX, _StartY + 1, _StopX, _StopY - 1);
							}
							pen.Dispose();
						}
					}
				}
				finally {
					// Only writes the mode back if one of the branches above changed it.
					if (_PaintArgs.Graphics.SmoothingMode != oldSmoothingMode) {
						_PaintArgs.Graphics.SmoothingMode = oldSmoothingMode;
					}
				}
			}
			#endregion
			#region DoDrawUnderline
			/// <summary>
			/// Draws along the segment's bottom pixel row from its left to its right bound.
			/// </summary>
			protected virtual void DoDrawUnderline(Color aColor) {
				CalculateSharedCoordinatesForDraw();
				using (Pen pen = new Pen(aColor)) {
					_PaintArgs.Graphics.DrawLine(pen, _StartX, _StopY, _StopX, _StopY);
				}
			}
			#endregion
			#region DoDrawWavyLine
			/// <summary>
			/// Draws a zigzag two pixels high that ends two rows above and on the bottom row,
			/// continuing the previous segment's wave unless this is the first segment.
			/// </summary>
			protected virtual void DoDrawWavyLine(Color aColor) {
				CalculateSharedCoordinatesForDraw();
				_LinePen = new Pen(aColor);
				int x = _StartX;

				int y = _StopY - 2;
				Region oldClip = null;

				// The first segment starts the wave low at its left edge, sets the phase to go up,
				// and skips two pixels.
				if (IsFirstSegment) {
					_DrawUp = true;
					MoveTo(x, y + 2);
					x += 2;
				}
				else {
					// Continuations clip to this segment's left edge so the two pixels drawn again
					// below can't spill into the previous segment.
					oldClip = _PaintArgs.Graphics.Clip;
					RectangleF clipRect = _PaintArgs.Graphics.ClipBounds;
					Rectangle clipRectAsInt = Rectangle.Round(clipRect);
					// This is a workaround to fix a painting glitch in the internal
					// VS Editor that case the start of the waviness to begin before
					// the given viewable specified by the paintArgs.
					if (clipRectAsInt.X < _StartX)
						clipRectAsInt.X = _StartX;
					// End workaround

					_PaintArgs.Graphics.SetClip(clipRectAsInt);
					// Backs up two pixels from where the previous segment stopped and restarts at
					// the level matching the carried phase.
					x = _NextXPos - 2;
					if (_DrawUp) {
						MoveTo(x, y + 2);
					}
					else {
						MoveTo(x, y);
					}
					x += 2; // Use offset of two pixels, since we wrote the first two pixels already
				}
				// Each step draws a slant from the last point to a two-pixel flat at y (phase up)
				// or y+2 (phase down), then flips the phase and moves 3 px. For a first segment
				// with StartX 10, StopX 20 and StopY 30, y is 28: the wave starts at (10,30),
				// flats sit at x 12-13 up, 15-16 down and 18-19 up, and _NextXPos becomes 21.
				while (x < _StopX) { //Length of segment
					if (_DrawUp) {
						LineTo(x, y);
						LineTo(x + 1, y);
					}
					else {
						LineTo(x, y + 2);
						LineTo(x + 1, y + 2);
					}
					_DrawUp = !_DrawUp;
					x += 3;
				}
				// Restores the clip that was saved for continuation segments.
				if (oldClip != null) {
					_PaintArgs.Graphics.SetClip(oldClip, CombineMode.Replace);
					oldClip.Dispose();
				}
				_LinePen.Dispose();
				// Saves where this segment's wave stopped for the next segment.
				_NextXPos = x;
			}
			#endregion
			#region DoDrawLine
			/// <summary>
			/// None draws nothing here and Frame was already drawn by DoDrawBackground; only
			/// SolidUnderline and WavyUnderline draw in this method.
			/// </summary>
			protected virtual void DoDrawLine(Color aLineColor, LineStyle aLineStyle) {
				if (aLineStyle == LineStyle.None || aLineStyle == LineStyle.Frame)
					return;
				if (_Type == TextSegmentType.Selected) {
					aLineColor = _PaintArgs.SelectedLineColor;
				}
				if (aLineStyle == LineStyle.SolidUnderline) {
					DoDrawUnderline(aLineColor);
				}
				else if (aLineStyle == LineStyle.WavyUnderline) {
					DoDrawWavyLine(aLineColor);
				}
			}
            #endregion
			#region Draw
			public void Draw(Color aTextColor, Color aBackColor, Color aLineColor, LineStyle aLineStyle) {
				Draw(aTextColor, aBackColor, aLineColor, aLineStyle, false);
			}
			#endregion
			#region Draw (overload - bold)
			/// <summary>
			/// Background first, so the fill sits under the text; the underline or wave comes last,
			/// on top of both.
			/// </summary>
			public void Draw(Color aTextColor, Color aBackColor, Color aLineColor, LineStyle aLineStyle, bool bold) {
				DoDrawBackground(aBackColor, aLineColor, aLineStyle);
				DoDrawText(aTextColor, bold);
				DoDrawLine(aLineColor, aLineStyle);
			}
			#endregion
			#region Public Properties
			/// <summary>
			/// A run that is not split is FirstAndLast, so it counts as both first and last.
			/// </summary>
			public bool IsFirstSegment { get { return _SegmentPosition == SegmentPosition.First || _SegmentPosition == SegmentPosition.FirstAndLast; } }
			public bool IsLastSegment { get { return _SegmentPosition == SegmentPosition.Last || _SegmentPosition == SegmentPosition.FirstAndLast; } }
			public int Line { get { return _Line; } set { _Line = value; } }
			public int ColumnOffset { get { return _ColumnOffset; } set { _ColumnOffset = value; } }
			public string Text { get { return _Text; } set { _Text = value; } }
			public TextSegmentType Type { get { return _Type; } set { _Type = value; } }
			#endregion
		}
		/// <summary>
		/// Position of a segment within one overlay call; the frame and wavy-line code use it.
		/// </summary>
		public enum SegmentPosition { First, Middle, Last, FirstAndLast };
		public enum TextSegmentType { Normal, Selected };
		#region Variables
		LineInfoCollection _Lines;
		Font _Font;
		Color _SelectedLineColor;
		Color _BackgroundColor;
		Color _SelectedTextBackgroundColor;
		Color _SelectedTextForegroundColor;
		Brush _BackgroundBrush;
		Brush _SelectedTextBackgroundBrush;
		Brush _SelectedTextForegroundBrush;
		/// <summary>
		/// An empty range disables clipping in every IsClipped overload.
		/// </summary>
		SourceRange _ClipRange;
		/// <summary>
		/// Zero-sized unless the constructor that takes a paint rectangle is used.
		/// </summary>
		private Rectangle _PaintRect;
		#endregion
		#region Constructor(s)
		internal EditorPaintEventArgs(TextView textView, SourceRange clipRange)
			: base(textView) {
			_ClipRange = clipRange;
		}
		internal EditorPaintEventArgs(TextView textView, SourceRange clipRange, RectangleF paintRect)
			: this (textView, clipRange) {
			// The int casts truncate, so an X of 10.7 becomes 10.
			_PaintRect = new Rectangle((int)paintRect.X, (int)paintRect.Y, (int)paintRect.Width, (int)paintRect.Height);
		}
		internal EditorPaintEventArgs(TextView textView)
			: base(textView) {
		}
        internal EditorPaintEventArgs() {
        }
        #endregion
        #region Helpers
        /// <summary>
        /// Expects tabs to be expanded already. Null text logs a warning and draws nothing, and so
        /// does a line outside the clip range; otherwise each pass draws one segment while
        /// GetNextTextSegmentToDraw consumes the text and advances the offset through its ref
        /// parameters.
        /// </summary>
        protected internal void InternalOverlayText(string text, int line, int offset, Color textColor, Color backColor, Color lineColor, LineStyle lineStyle, bool bold) {
			if (text == null) {
				LogBase<Log>.SendWarningWithStackTrace("EditorPaintEventArgs.InternalOverlayText() called with null \"text\".");
				return;
			}
			// The first call to GetNextTextSegmentToDraw clears this flag, so only one segment can
			// be marked First.
			bool isFirstSegment = true;
			if (IsClipped(line)) {
				return;
			}
			while (text.Length > 0) {
				TextSegment nextSegment = GetNextTextSegmentToDraw(line, ref offset, ref text, ref isFirstSegment);
				if (nextSegment == null) {
					break;
				}
				nextSegment.Draw(textColor, backColor, lineColor, lineStyle, bold);
			}
		}
		/// <summary>
		/// Replaces each tab with the spaces TextDocument reports for a tab at that line and
		/// offset, where the offset is the start offset plus the tab's index in the input. Text
		/// without tabs, including empty text, is returned unchanged; null logs a warning and
		/// returns null.
		/// </summary>
		protected internal string ConvertTabsToSpaces(string textToOverlay, int lineNum, int offset) {
			if (textToOverlay == null) {
				LogBase<Log>.SendWarningWithStackTrace("EditorPaintEventArgs.ConvertTabsToSpaces() called with null \"textToOverlay\".");
				return null;
			}
			int indexOfTab = textToOverlay.IndexOf('\t');
			// Doubling the length is only an initial capacity; the builder grows if tabs expand
			// further.
			StringBuilder sb = new StringBuilder(textToOverlay.Length * 2);
			if (indexOfTab >= 0) {
				sb.Append(textToOverlay.Substring(0, indexOfTab));
				sb.Append(TextDocument.GetSpacesForTabAt(lineNum, offset + indexOfTab));
				for (int i = indexOfTab + 1; i < textToOverlay.Length; i++) {
					if (textToOverlay[i] == '\t') {
						sb.Append(TextDocument.GetSpacesForTabAt(lineNum, offset + i));
						continue;
					}
					sb.Append(textToOverlay[i]);
				}
			}
			// The builder is left empty when no tab was found, so the input is copied as it is.
			if (sb.Length == 0) {
				sb.Append(textToOverlay);
			}
			return sb.ToString();
		}
		#endregion
		#region Internal Methods
		/// <summary>
		/// Disposes and nulls the three brushes that SetValues creates; nulling them makes a second
		/// call skip the disposal.
		/// </summary>
		protected internal override void ClearValues() {
			base.ClearValues();
			_Lines = null;
			_Font = null;
			_SelectedLineColor = Color.Empty;
			_BackgroundColor = Color.Empty;
			_SelectedTextBackgroundColor = Color.Empty;
			_SelectedTextForegroundColor = Color.Empty;
			if (_BackgroundBrush != null) {
				_BackgroundBrush.Dispose();
				_BackgroundBrush = null;
			}
			if (_SelectedTextBackgroundBrush != null) {
				_SelectedTextBackgroundBrush.Dispose();
				_SelectedTextBackgroundBrush = null;
			}
			if (_SelectedTextForegroundBrush != null) {
				_SelectedTextForegroundBrush.Dispose();
				_SelectedTextForegroundBrush = null;
			}
		}
		/// <summary>
		/// Throws on a null view. Builds line info for the view and takes the selection colours
		/// from the active settings when the view has focus, or from the inactive ones when it
		/// doesn't. It then makes a brush for each selection colour and for the background, and
		/// ClearValues disposes those brushes.
		/// </summary>
		protected internal override void SetValues(TextView textView) {
			if (textView == null)
				throw new ArgumentNullException("textView");
			base.SetValues(textView);
			_Lines = new LineInfoCollection(textView);
			if (TextView.IsFocused) {
				_SelectedTextBackgroundColor = CodeRush.VSSettings.SelectedText.BackgroundColor;
				_SelectedTextForegroundColor = CodeRush.VSSettings.SelectedText.ForegroundColor;
			}
			else {
				_SelectedTextBackgroundColor = CodeRush.VSSettings.InactiveSelectedText.BackgroundColor;
				_SelectedTextForegroundColor = CodeRush.VSSettings.InactiveSelectedText.ForegroundColor;
			}
			_SelectedTextBackgroundBrush = new SolidBrush(_SelectedTextBackgroundColor);
			_SelectedTextForegroundBrush = new SolidBrush(_SelectedTextForegroundColor);
			_BackgroundColor = CodeRush.VSSettings.BackgroundColor;
			_BackgroundBrush = new SolidBrush(_BackgroundColor);
			_Font = CodeRush.VSSettings.Font;
			if (_SelectedTextBackgroundBrush == null) {
				if (CodeRush.IDE.IsActive) {
					_SelectedTextBackgroundColor = CodeRush.VSSettings.SelectedText.BackgroundColor;
					_SelectedTextForegroundColor = CodeRush.VSSettings.SelectedText.ForegroundColor;
				}
				else {
					_SelectedTextBackgroundColor = CodeRush.VSSettings.InactiveSelectedText.BackgroundColor;
					_SelectedTextForegroundColor = CodeRush.VSSettings.InactiveSelectedText.ForegroundColor;
				}
				_SelectedTextBackgroundBrush = new SolidBrush(_SelectedTextBackgroundColor);
				_SelectedTextForegroundBrush = new SolidBrush(_SelectedTextForegroundColor);
			}
			// Lines and frames on selected segments use this blend of the selection foreground and
			// background.
			_SelectedLineColor = CodeRush.Color.Blend(_SelectedTextForegroundColor, _SelectedTextBackgroundColor);
		}
		#endregion
		#region Public Methods
		/// <summary>
		/// Plain offset helpers; MoveDown adds to Y and MoveUp subtracts, because screen Y grows
		/// downward.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static Point NewPoint(Point basePoint, int XOffset, int YOffset) {
			return new Point(basePoint.X + XOffset, basePoint.Y + YOffset);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static Point MoveDown(Point basePoint, int YOffset) {
			return new Point(basePoint.X, basePoint.Y + YOffset);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static Point MoveUp(Point basePoint, int YOffset) {
			return new Point(basePoint.X, basePoint.Y - YOffset);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static Point MoveRight(Point basePoint, int XOffset) {
			return new Point(basePoint.X + XOffset, basePoint.Y);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static Point MoveLeft(Point basePoint, int XOffset) {
			return new Point(basePoint.X - XOffset, basePoint.Y);
		}
		/// <summary>
		/// Draw a line between start and end.
		/// </summary>
		/// <param name="pen">A Pen used to draw the connection.</param>
		/// <param name="start">The starting point of the connection.</param>
		/// <param name="end">The ending point of the connection.</param>
		/// <param name="connectionStyle">Determines how certain parts of the connection are routed.</param>
		/// <param name="allowDiagonalLines">When set to true, don't use right angles to compose the connection.</param>
		/// <param name="linePositionOffset">An offset used to position the connection.</param>
		public void DrawConnection(Pen pen, SourcePoint start, SourcePoint end, ConnectionStyle connectionStyle, bool allowDiagonalLines, int linePositionOffset) {
			// Draws nothing when the clip range excludes both ends, or when the view can't give a
			// pixel point for either end.
			if (IsClipped(start, end))
				return;
			Point startPoint;
			Point endPoint;
			bool getStartPointReturn = TextView.GetPoint(start, out startPoint);
			bool getEndPointReturn = TextView.GetPoint(end, out endPoint);
			if (!getStartPointReturn || !getEndPointReturn)
				return;
			int horizontalCenter = SpaceWidth / 2;  // How many pixels from the left side of a character the center of a character is.
			bool allowVerticalConnector = false;  // If this is set to true, the vertical, horizontal and vertical again part of the connection must be drawn.
			bool verticalConnector = startPoint.X == endPoint.X;
			bool sameLineConnection = start.Line == end.Line;

			int lineHeight = LineHeight;
			int startOffset = 0;
			int stopOffset = 0;
			// distance between the end of the connection and the end of the connection's circle or arrowhead
			int pullBackFactor = 2;


			// Same-line connections use linePositionOffset to move both ends vertically; Inside
			// starts one space width to the right and pulls both stubs back by pullBackFactor.
			if (sameLineConnection) {
				Graphics.SmoothingMode = SmoothingMode.None;
				if (connectionStyle == ConnectionStyle.Inside) {
					startPoint.X += SpaceWidth;
					stopOffset = pullBackFactor;
					startOffset = pullBackFactor;
				}
				startPoint.Y += linePositionOffset;
				endPoint.Y += linePositionOffset;
			}
			else {
				// On different lines, ends with unequal x need an elbow; if diagonals are allowed,
				// one anti-aliased straight line is drawn instead.
				if (!verticalConnector)
					allowVerticalConnector = true;
				if (allowVerticalConnector && allowDiagonalLines) {
					Graphics.SmoothingMode = SmoothingMode.AntiAlias;
				}
				else {
					Graphics.SmoothingMode = SmoothingMode.None;
					// Without a diagonal line, linePositionOffset shifts the ends horizontally
					// rather than vertically.
					startPoint.X += linePositionOffset;
					endPoint.X += linePositionOffset;
				}
				// Starts at the bottom of the start line instead of its top, and Inside then
				// centres both ends on a character.
				startPoint.Y += lineHeight;
				if (connectionStyle == ConnectionStyle.Inside) {
					startPoint.X += horizontalCenter;
					endPoint.X += horizontalCenter;
				}
			}
			// Outside puts both ends 2 px left of the character positions.
			if (connectionStyle == ConnectionStyle.Outside) {
				int connectionOffset = 2;
				startPoint.X -= connectionOffset;
				endPoint.X -= connectionOffset;
			}
			// The elbow runs sideways along the start's row when the start is right of the end, or
			// down the start's column otherwise. Its first leg stops one pixel short of the corner
			// and the second leg starts at the corner, so no pixel is drawn twice.
			if (allowVerticalConnector && !allowDiagonalLines) {
				Point verticalEnd;
				Point horizontalStart;
				if (startPoint.X > endPoint.X) {
					verticalEnd = new Point(endPoint.X + 1, startPoint.Y);
					horizontalStart = new Point(endPoint.X, startPoint.Y);
					startOffset = pullBackFactor;
				}
				else {
					verticalEnd = new Point(startPoint.X, endPoint.Y - 1);
					horizontalStart = new Point(startPoint.X, endPoint.Y);
					stopOffset = pullBackFactor;
				}
				Graphics.DrawLine(pen, startPoint, verticalEnd);
				Graphics.DrawLine(pen, horizontalStart, endPoint);
			}
			else {
				Graphics.DrawLine(pen, startPoint, endPoint);
			}
			// Draws the short end stubs. Inside stubs use the pull-back offsets; Outside stubs are
			// 90% of a line height with integer division, so 16 gives 14 and 15 gives 13.
			if (connectionStyle == ConnectionStyle.Outside || verticalConnector == false) {
				Graphics.SmoothingMode = SmoothingMode.None;
				int diff;
				if (connectionStyle == ConnectionStyle.Inside) {
					diff = startOffset;
				}
				else {
					diff = (lineHeight * 9) / 10;
				}
				Point startEnd;
				Point endEnd;
				int lastSign;
				// On one line the start stub goes down (reduced by linePositionOffset); on
				// different lines it goes up from the start line's bottom. Each stub begins one
				// pixel past its end point so that pixel isn't drawn again.
				if (sameLineConnection) {
					diff -= linePositionOffset;
					startEnd = MoveDown(startPoint, diff);
					lastSign = 1;
				}
				else {
					startEnd = MoveUp(startPoint, diff);
					lastSign = -1;
				}
				// A zero-length stub is skipped.
				if (diff != 0) {
					Graphics.DrawLine(pen, MoveDown(startPoint, lastSign), startEnd);
				}
				int useDiff;
				if (connectionStyle == ConnectionStyle.Inside) {
					useDiff = stopOffset;
				}
				else {
					useDiff = diff;
				}
				// The end stub always grows downward from the end point.
				endEnd = MoveDown(endPoint, useDiff);
				if (useDiff != 0) {
					Graphics.DrawLine(pen, MoveDown(endPoint, 1), endEnd);
				}
				if (connectionStyle == ConnectionStyle.Outside) {
					// Draw line ends
					Graphics.DrawLine(pen, MoveRight(startEnd, 1), MoveRight(startEnd, 3));
					// Each Outside stub gets a two-pixel tick to the right of its tip, from x+1 to
					// x+3.
					int multiplyStuff = 1;
					Graphics.DrawLine(pen, MoveRight(endEnd, multiplyStuff), MoveRight(endEnd, 3 * multiplyStuff));
				}
			}
		}
		public void DrawConnection(Pen pen, SourcePoint start, SourcePoint end, ConnectionStyle connectionStyle, bool allowDiagonalLines) {
			int linePositionOffset = 0;
			DrawConnection(pen, start, end, connectionStyle, allowDiagonalLines, linePositionOffset);
		}
		public void DrawConnection(Pen pen, SourcePoint start, SourcePoint end, ConnectionStyle connectionStyle) {
			int linePositionOffset = 0;
			bool allowDiagonalLines = false;
			DrawConnection(pen, start, end, connectionStyle, allowDiagonalLines, linePositionOffset);
		}
		public void DrawConnection(Pen pen, SourcePoint start, SourcePoint end) {
			int linePositionOffset = 0;
			bool allowDiagonalLines = false;
			ConnectionStyle connectionStyle = ConnectionStyle.Outside;
			DrawConnection(pen, start, end, connectionStyle, allowDiagonalLines, linePositionOffset);
		}
		/// <summary>
		/// Overlays spaces with transparent text and background, so only the line style shows; a
		/// length below 1 draws nothing.
		/// </summary>
		public void DrawLine(int line, int offset, int length, Color lineColor, LineStyle lineStyle) {
			if (length < 1)
				return;
			string textToOverlay = new string(' ', length);
			OverlayText(textToOverlay, line, offset, Color.Transparent, Color.Transparent, lineColor, lineStyle);
		}
		public void DrawLine(int line, int offset, int length, Color lineColor) {
			LineStyle lineStyle = LineStyle.SolidUnderline;
			DrawLine(line, offset, length, lineColor, lineStyle);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public TextSegment GetNextTextSegmentToDraw(int aLine, ref int aOffset, ref string aText, ref bool isFirst) {
			// Null or empty text returns null, which ends InternalOverlayText's loop.
			if (aText == string.Empty || aText == null)
				return null;
			TextSegment segment = new TextSegment(this);
			segment.Line = aLine;
			segment.ColumnOffset = aOffset;
			int foundBreakOffset = 0;
			int proposedOffset = segment.GetOffsetPlusDelta(aOffset, aText.Length);
			// A selected run breaks where the selection ends on this line; an unselected run
			// breaks where the selection starts, if that lies strictly inside the run.
			if (SelectionExists) {
				if (InSelection(aLine, aOffset)) {
					segment.Type = TextSegmentType.Selected;
					if (SelectionEndLine == aLine && SelectionEndViewColumn < proposedOffset) {
						foundBreakOffset = SelectionEndViewColumn;
					}
				}
				else {
					segment.Type = TextSegmentType.Normal;
					if (SelectionStartLine == aLine && SelectionStartViewColumn > aOffset && SelectionStartViewColumn < proposedOffset) {
						foundBreakOffset = SelectionStartViewColumn;
					}
				}
			}
			// Zero means no boundary was found and the whole remaining text becomes one segment.
			if (foundBreakOffset == 0) {
				segment.Text = aText;
				aOffset = proposedOffset;
				aText = string.Empty;
			}
			else {
				// The break is counted in visual columns, which equals a character count because
				// the text's tabs are already spaces.
				int difference = TextDocument.OffsetToTabColumn(aLine, foundBreakOffset) - TextDocument.OffsetToTabColumn(aLine, aOffset);
				segment.Text = aText.Substring(0, difference);
				aOffset = segment.GetOffsetPlusDelta(aOffset, difference);
				aText = aText.Substring(difference);
			}
			// A run that empties the text is Last, or FirstAndLast if it was also the first; a
			// leading run that leaves text behind is First, and any other run stays Middle.
			if (aText == string.Empty) {
				if (isFirst) segment._SegmentPosition = SegmentPosition.FirstAndLast;
				else segment._SegmentPosition = SegmentPosition.Last;
			}
			else if (isFirst) segment._SegmentPosition = SegmentPosition.First;
			isFirst = false;
			return segment;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("EditorPaintEventArgs.LineText is obsolete. Use DrawLine instead.")]
		public void LineText(int aLine, int aOffset, int aLength, Color aLineColor, LineStyle aLineStyle) {
			DrawLine(aLine, aOffset, aLength, aLineColor, aLineStyle);
		}
		/// <summary>
		/// Expands tabs relative to the start offset before splitting and drawing, so segment
		/// lengths match visual columns.
		/// </summary>
		public void OverlayText(string text, int line, int offset, Color textColor, Color backColor, Color lineColor, LineStyle lineStyle, bool bold) {
			string newText = ConvertTabsToSpaces(text, line, offset);
			InternalOverlayText(newText, line, offset, textColor, backColor, lineColor, lineStyle, bold);
		}
		public void OverlayText(string text, int line, int offset, Color textColor, Color backColor, Color lineColor, LineStyle lineStyle) {
			OverlayText(text, line, offset, textColor, backColor, lineColor, lineStyle, false);
		}
		public void OverlayText(string text, SourcePoint point, Color textColor, Color backColor, Color lineColor, LineStyle lineStyle) {
			OverlayText(text, point.Line, point.Offset, textColor, backColor, lineColor, lineStyle);
		}
		/// <summary>
		/// Overloads that leave out the line colour pass Transparent with LineStyle.None, overloads
		/// that leave out the background colour pass Transparent, and every overload but the first
		/// passes bold as false.
		/// </summary>
		public void OverlayText(string text, int line, int offset, Color textColor, Color backColor) {
			OverlayText(text, line, offset, textColor, backColor, Color.Transparent, LineStyle.None);
		}
		public void OverlayText(string text, SourcePoint point, Color textColor, Color backColor) {
			OverlayText(text, point.Line, point.Offset, textColor, backColor, Color.Transparent, LineStyle.None);
		}
		public void OverlayText(string text, int line, int offset, Color textColor, Color lineColor, LineStyle lineStyle) {
			OverlayText(text, line, offset, textColor, Color.Transparent, lineColor, lineStyle);
		}
		public void OverlayText(string text, SourcePoint point, Color textColor, Color lineColor, LineStyle lineStyle) {
			OverlayText(text, point.Line, point.Offset, textColor, Color.Transparent, lineColor, lineStyle);
		}
		public void OverlayText(string text, int line, int offset, Color textColor) {
			OverlayText(text, line, offset, textColor, Color.Transparent, Color.Transparent, LineStyle.None);
		}
		public void OverlayText(string text, SourcePoint point, Color textColor) {
			OverlayText(text, point.Line, point.Offset, textColor, Color.Transparent, Color.Transparent, LineStyle.None);
		}
		/// <summary>
		/// Clipped only when the whole span lies before the clip range's start or after its end; an
		/// empty clip range clips nothing.
		/// </summary>
		public bool IsClipped(SourcePoint start, SourcePoint end) {
			return !_ClipRange.IsEmpty && (end < _ClipRange.Start || start > _ClipRange.End);
		}
		public bool IsClipped(SourceRange range) {
			return IsClipped(range.Start, range.End);
		}
		/// <summary>
		/// Compares whole lines only, so any offset on a boundary line counts as visible.
		/// </summary>
		public bool IsClipped(int line) {
			return !_ClipRange.IsEmpty && (line < _ClipRange.Start.Line || line > _ClipRange.End.Line);
		}
		#endregion

		#region Public Properties
		internal Rectangle PaintRect { get { return _PaintRect; } }
		public Color BackgroundColor { get { return _BackgroundColor; } }
		public Brush BackgroundBrush { get { return _BackgroundBrush; } }
		public Color SelectedLineColor { get { return _SelectedLineColor; } }
		public Brush SelectedTextBackgroundBrush { get { return _SelectedTextBackgroundBrush; } }
		public Color SelectedTextBackgroundColor { get { return _SelectedTextBackgroundColor; } }
		public Brush SelectedTextForegroundBrush { get { return _SelectedTextForegroundBrush; } }
		public Color SelectedTextForegroundColor { get { return _SelectedTextForegroundColor; } }
		public Font Font { get { return _Font; } }
		public Graphics Graphics {
			get {
				// Returns null when the view is not an IGdiTextView.
				IGdiTextView gdiTextView = TextView as IGdiTextView;
				if (gdiTextView == null)
					return null;
				return gdiTextView.Graphics;
			}
		}
		public LineInfoCollection Lines { get { return _Lines; } }
		#endregion
		#region Obsolete Methods
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use TextDocument.GetSpacesForTabAt")]
		public string GetSpacesForTabAt(int lineNum, int offset) { return TextDocument.GetSpacesForTabAt(lineNum, offset); }
		#endregion

	}

}
