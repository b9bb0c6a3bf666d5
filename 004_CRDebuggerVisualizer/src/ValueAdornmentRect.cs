/*
 * Computes where a debugger value adornment is drawn below a source range and how wide it may
 * grow. UpdateBounds binds the element's ranges to the text view and derives preferred, safe and
 * maximum rectangles from the resulting geometry. It then measures the formatted value text and
 * picks a border and text rectangle by how much room the text needs. The height, text-rect and
 * offset methods run UpdateBounds lazily when their cached rectangle is empty, and the offsets
 * turn pixel edges back into columns. ExpandLeft, ExpandRight and CreateRightGap change MaxRange
 * and HasRightGap, which take effect only at the next UpdateBounds.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;
using DXPRect = DevExpress.ZenmeRix.Platform.Drawing.Rect;
using DXPPoint = DevExpress.ZenmeRix.Platform.Drawing.Point;
using DXPSize = DevExpress.ZenmeRix.Platform.Drawing.Size;

namespace CR_DebuggerVisualizer
{
    internal class ValueAdornmentRect : AdornmentRect
    {
        /// <summary>
        /// Used by ReplaceEndingSpaces as the replacement for trailing spaces before text is
        /// measured.
        /// </summary>
        private const char CHAR_NonBreakingSpace = '\u00A0';
        private const string STR_Space = " ";
        private const char CHAR_Space = ' ';

        private readonly bool _IsEvaluated;
        private readonly IEnumerable<FormattedString> _DisplayValue;
        /// <summary>
        /// Empty means not yet computed; CalculateTextRect treats that as the trigger to run
        /// UpdateBounds.
        /// </summary>
        private DXPRect _TextRect = DXPRect.Empty;
        private bool _IsTextTrimmed;
        private bool _IsLockedRight;
        private bool _IsLockedLeft;
        private bool _IsExpandedLeft;
        private bool _IsExpandedRight;

        /// <summary>
        /// MaxRange starts as the location's safe range and changes later only through the Expand
        /// methods.
        /// </summary>
        public ValueAdornmentRect(IExpressionValueLocation location, int level, IEnumerable<FormattedString> displayValue, bool isEvaluated, bool drawValue, bool needsAdditionalBottomGap)
            : base(location, level)
        {
            _IsEvaluated = isEvaluated;
            _DisplayValue = displayValue;
            DrawValue = drawValue;
            MaxRange = location.SafeRange;
            NeedsAdditionalBottomGap = needsAdditionalBottomGap;
        }

        #region Properties

        public new IExpressionValueLocation ElementLocation
        {
            get { return (IExpressionValueLocation)base.ElementLocation; }
        }

        public bool HasLeftAlignedChild { get; set; }

        public bool HasRightAlignedChild { get; set; }

        /// <summary>
        /// An unevaluated value counts as locked on both sides, whatever LockLeftIfNotFirst or
        /// LockRightIfNotLast set.
        /// </summary>
        public override bool IsLockedLeft
        {
            get
            {
                return _IsLockedLeft || !_IsEvaluated;
            }
        }

        public override bool IsLockedRight
        {
            get
            {
                return _IsLockedRight || !_IsEvaluated;
            }
        }

        public override bool RequiresLeftGap
        {
            get { return true; }
        }

        /// <summary>
        /// Only evaluated values ask for a right gap, so CreateRightGap never sets HasRightGap for
        /// an unevaluated one.
        /// </summary>
        public override bool RequiresRightGap
        {
            get { return _IsEvaluated; } 
        }

        public bool HasRightGap { get; private set; }

        public bool DrawValue { get; private set; }

		public SourceRange PreferredRange
        {
            get { return this.ElementLocation.PreferredRange; }
		}

		public SourceRange VariableDeclarationRange
        {
            get { return this.ElementLocation.VariableDeclarationRange; }
		}

        public SourceRange MaxRange { get; private set; }

		public bool IsExpandedLeft
        {
            get { return _IsExpandedLeft; }
		}

		public bool IsExpandedRight
        {
            get { return _IsExpandedRight; }
		}

		public bool IsTextTrimmed
        {
			get { return _IsTextTrimmed; }
		}

        #endregion

        public DXPRect CalculateTextRect(TextView view)
        {
            if (_TextRect.IsEmpty)
                UpdateBounds(view);
            return _TextRect;
        }

        /// <summary>
        /// Unevaluated values return the fixed 13-pixel height of their box without computing
        /// bounds.
        /// </summary>
        public override double CalculateHeight(TextView view)
        {
            if (!_IsEvaluated)
                return 13;

            if (BorderRect.IsEmpty)
                UpdateBounds(view);
            return BorderRect.Height;
        }

        /// <summary>
        /// For evaluated values the border's left edge is shifted by ClientLocation.X and the
        /// gutter width. It is then converted to a column on the preferred range's start line. If
        /// the bounds are still empty after UpdateBounds, the preferred range's start is used
        /// instead.
        /// </summary>
        public override int CalculateStartOffset(TextView view)
        {
            if (!_IsEvaluated)
                return CalculateDisplayOffset(view, Range.Start.Line, Range.Start.Offset);

            DXPRect rect = BorderRect;
            if (rect.IsEmpty)
            {
                UpdateBounds(view);
                rect = BorderRect;
            }
            if (rect.IsEmpty)
                return CalculateDisplayOffset(view, PreferredRange.Start.Line, PreferredRange.Start.Offset);

            int x = Convert.ToInt32(rect.Left + ClientLocation.X) + view.GutterWidth;
            int line = PreferredRange.Start.Line;
            int column = view.GetColumnFromLineAndXCoordinate(line, x);
            return CalculateDisplayOffset(view, line, column);
        }

        /// <summary>
        /// Mirrors CalculateStartOffset with the border's right edge; the column is also looked up
        /// on the preferred range's start line, not its end line.
        /// </summary>
        public override int CalculateEndOffset(TextView view)
        {
            if (!_IsEvaluated)
                return CalculateDisplayOffset(view, Range.End.Line, Range.End.Offset);

            DXPRect rect = BorderRect;
            if (rect.IsEmpty)
            {
                UpdateBounds(view);
                rect = BorderRect;
            }
            if (rect.IsEmpty)
                return CalculateDisplayOffset(view, PreferredRange.End.Line, PreferredRange.End.Offset);

            int x = Convert.ToInt32(rect.Right + ClientLocation.X) + view.GutterWidth;
            int line = PreferredRange.Start.Line;
            int column = view.GetColumnFromLineAndXCoordinate(line, x);
            return CalculateDisplayOffset(view, line, column);
        }

        public override void UpdateBounds(TextView view)
        {
            // The binding lives only long enough to compute the geometry and is cleaned up right
            // away.
            IElementFrame binding = CreateBinding(view);
            ElementFrameGeometry geometry = binding.CalculateGeometry();
            binding.CleanUp();
            // ClientLocation keeps the geometry's location, and the rectangles below come from the
            // geometry converted by ToLocation. That is why the offset methods add
            // ClientLocation.X back.
            ClientLocation = geometry.Location;
            geometry = geometry.ToLocation();

            DXPRect rectPreferred, rectSafe, rectMax, borderRect;

            if (_IsEvaluated)
            {
                DXPSize contentSize = MeasureDisplayValue(view);
                // The text height is rounded up, so a height of 14.2 gives 15-pixel rectangles.
                CalculateBounds(geometry, Math.Ceiling(contentSize.Height), out rectPreferred, out rectSafe, out rectMax);

                DXPSize borderSize = CodeRush.DebugVisualizer.CalculateSize(rectPreferred.Width, rectSafe.Width, rectMax.Width, contentSize);
                this.CalculateBorderRectangle(rectPreferred, rectSafe, rectMax, borderSize, out borderRect, out _TextRect, out _IsTextTrimmed, out _IsExpandedLeft, out _IsExpandedRight);
            }
            else
            {
                // Unevaluated values get a 13 by 13 box placed by the same border rules as
                // measured text.
                CalculateBounds(geometry, 13, out rectPreferred, out rectSafe, out rectMax);

                DXPSize borderSize = new DXPSize(13, 13);
                this.CalculateBorderRectangle(rectPreferred, rectSafe, rectMax, borderSize, out borderRect, out _TextRect, out _IsTextTrimmed, out _IsExpandedLeft, out _IsExpandedRight);
            }

            BorderRect = borderRect;
        }

        private DXPSize MeasureDisplayValue(TextView view)
        {
            // When the value is not drawn, a zero-width size 3 pixels high is used.
            if (!DrawValue)
                return new DXPSize(0, 3);

            double width = 0, height = 0;
            FormattedString[] array = _DisplayValue.ToArray();
            // At most 1000 characters are measured over all segments. With 990 already counted, a
            // 30-character segment is cut to 10 and the loop stops.
            int maxLength = 1000;
            int length = 0;

            for (int i = 0; i < array.Length; i++)
            {
                FormattedString formattedString = array[i];
                string value = formattedString.Value;
                if (length + value.Length > maxLength)
                    value = value.Substring(0, maxLength - length);
                // Trailing spaces of every segment but the last are swapped for the same number of
                // non-breaking spaces before measuring; the last segment is measured as is.
                if (i < array.Length - 1 && value.EndsWith(STR_Space))
                    value = ReplaceEndingSpaces(value);
                var size = view.MeasureString(value, formattedString.Font.Name, formattedString.Font.Size, formattedString.Font.Style, true);
                width += size.Width;
                var height2 = view.MeasureString("S", formattedString.Font.Name, formattedString.Font.Size, formattedString.Font.Style, true).Height;
                // Height is the tallest segment seen so far, capped by the height of "S" in the
                // current segment's font. Heights 14 and 18 with an "S" height of 16 give 16.
                height = Math.Min(Math.Max(height, size.Height), height2);
                length += value.Length;
                if (length >= maxLength)
                    break;
            }

            return new DXPSize(width, height);
        }

        /// <summary>
        /// "ab  " becomes "ab" followed by two non-breaking spaces, so the length stays 4.
        /// </summary>
        private string ReplaceEndingSpaces(string text)
        {
            int length = text.Length;
            text = text.TrimEnd(CHAR_Space);
            return text.PadRight(length, CHAR_NonBreakingSpace);
        }

        /// <summary>
        /// The safe rectangle always comes from the bound start and end rects. The preferred and
        /// maximum rectangles are computed only when their ranges differ from Range, and otherwise
        /// fall back to the safe one. The same fallback applies to every rectangle when the
        /// geometry is not expression-value geometry.
        /// </summary>
        private void CalculateBounds(ElementFrameGeometry geometry, double height, out DXPRect preferredBounds, out DXPRect safeBounds, out DXPRect maxBounds)
        {
            maxBounds = safeBounds = preferredBounds = DevExpress.ZenmeRix.Platform.Drawing.Rect.Empty;

            ExpressionValueElementFrameGeometry geometry2 = geometry as ExpressionValueElementFrameGeometry;
            if (geometry2 != null)
            {
                DXPRect rstart1 = geometry.StartRect;
                DXPRect rend1 = geometry.EndRect;
                double cbheight1 = height;
                // A 3-pixel right gap is subtracted only when a gap was created and this
                // rectangle's end coincides with the maximum rectangle's end.
                double cbrightGap1 = (HasRightGap && geometry2.EndRect.Right == geometry2.MaxEndRect.Right) ? 3 : 0;
                safeBounds = this.CalculateRect(rstart1, rend1, cbheight1, cbrightGap1);

                var range = Range;
                if (PreferredRange != range)
                {
                    DXPRect rstart2 = geometry2.PreferredStartRect;
                    DXPRect rend2 = geometry2.PreferredEndRect;
                    double cbheight2 = height;
                    double cbrightGap2 = (HasRightGap && geometry2.PreferredEndRect.Right == geometry2.MaxEndRect.Right) ? 3 : 0;
                    preferredBounds = this.CalculateRect(rstart2, rend2, cbheight2, cbrightGap2);
                }
                if (MaxRange != range)
                    maxBounds = this.CalculateRect(geometry2.MaxStartRect, geometry2.MaxEndRect, height, HasRightGap ? 3 : 0);
            }
            else
            {
                safeBounds = this.CalculateRect(geometry.StartRect, geometry.EndRect, height, 0);
            }
            if (preferredBounds.IsEmpty)
                preferredBounds = safeBounds;
            if (maxBounds.IsEmpty)
                maxBounds = safeBounds;
        }

        /// <summary>
        /// The rectangle starts at the start rect's bottom-left, moved down by LevelVerticalOffset.
        /// It spans from the start rect's left edge to the end rect's left edge minus the gap, so
        /// start 100, end 160 and gap 3 give width 57.
        /// </summary>
        private DXPRect CalculateRect(DXPRect startRect, DXPRect endRect, double height, double rightGap)
        {
            DXPPoint point = startRect.BottomLeft.Offset(0, LevelVerticalOffset);
            double width = endRect.Left - startRect.Left - rightGap;
            return new DXPRect(point, new DXPSize(width, height));
        }

        /// <summary>
        /// Tries placements from narrowest to widest: within the preferred width, from preferred
        /// left to safe right, right-aligned in safe, from safe left into max, right-aligned in
        /// max, and finally cropped to the max width. The first three and the cropped case fix the
        /// border to the safe or max rect widened one pixel to the left. The other two derive the
        /// border from the text position.
        /// </summary>
        private void CalculateBorderRectangle(DXPRect preferred, DXPRect safe, DXPRect max, DXPSize valueSize, out DXPRect borderRect, out DXPRect textRect, out bool cropped, out bool roundTopLeft, out bool roundTopRight)
        {
            cropped = roundTopLeft = roundTopRight = false;
            textRect = borderRect = DXPRect.Empty;
            DXPPoint locationTextRect = DXPPoint.Zero;
            double width = 0;

            // Take preferred width 40 at left 120, safe 100 to 200 and max 100 to 260. A 120-pixel
            // value fails the first three tests (40, 80, 100) and passes 120 < 160, so the text
            // starts at 100 and the border spans 99 to 220.
            if (valueSize.Width < preferred.Width)
            {
                borderRect = new DXPRect(safe.Location.Offset(-1, 0), new DXPSize(safe.Width + 1, valueSize.Height));
                width = preferred.Width;
                locationTextRect = preferred.TopLeft;
            }
            else if (valueSize.Width < safe.Right - preferred.Left)
            {
                borderRect = new DXPRect(safe.Location.Offset(-1, 0), new DXPSize(safe.Width + 1, valueSize.Height));
                width = valueSize.Width;
                locationTextRect = preferred.TopLeft;
            }
            else if (valueSize.Width < safe.Width)
            {
                borderRect = new DXPRect(safe.Location.Offset(-1, 0), new DXPSize(safe.Width + 1, valueSize.Height));
                width = valueSize.Width;

                locationTextRect = safe.TopLeft.Offset(safe.Width - width, 0);
            }
            else if (valueSize.Width < max.Right - safe.Left)
            {
                width = valueSize.Width;
                locationTextRect = safe.TopLeft;
            }
            else if (valueSize.Width < max.Width)
            {
                width = valueSize.Width;
                locationTextRect = max.TopLeft.Offset(max.Width - width, 0);
            }
            else
            {
                cropped = true;
                borderRect = new DXPRect(max.Location.Offset(-1, 0), new DXPSize(max.Width + 1, valueSize.Height));
                width = max.Width;

                locationTextRect = max.TopLeft;
            }


            // textRect is still empty at this point in every case, so it is always rebuilt one
            // pixel narrower than the placement width.
            if (borderRect.IsEmpty)
                borderRect = new DXPRect(locationTextRect.X - 1, locationTextRect.Y, width + 1, valueSize.Height);
            if (textRect.IsEmpty)
                textRect = new DXPRect(locationTextRect.X, locationTextRect.Y, width - 1, valueSize.Height);

            // These outputs become IsExpandedRight and IsExpandedLeft. In the example above, the
            // border's right edge 220 passes the safe right 200, so it counts as expanded right.
            // The left test allows the one-pixel shift that every border gets.
            roundTopRight = borderRect.Right > safe.Right;
            roundTopLeft = borderRect.Left < safe.Left - 1;
        }

        /// <summary>
        /// Widening changes only MaxRange; Range and PreferredRange stay, and the new extent is
        /// used at the next UpdateBounds. This overload moves the start to offset 1 on the start
        /// line.
        /// </summary>
        public override void ExpandLeft()
        {
            SourceRange range = MaxRange;
            MaxRange = new SourceRange(range.Start.Line, 1, range.End.Line, range.End.Offset);
        }

        public override void ExpandLeft(int borderOffset)
        {
            SourceRange range = MaxRange;
            MaxRange = new SourceRange(range.Start.Line, borderOffset, range.End.Line, range.End.Offset);
        }

        public override void ExpandRight()
        {
            SourceRange range = MaxRange;
            // The end offset is set to a fixed 500 on the end line.
            MaxRange = new SourceRange(range.Start.Line, range.Start.Offset, range.End.Line, 500);
        }

        public override void ExpandRight(int borderOffset)
        {
            SourceRange range = MaxRange;
            MaxRange = new SourceRange(range.Start.Line, range.Start.Offset, range.End.Line, borderOffset);
        }

        public override void CreateRightGap()
        {
            if (!RequiresRightGap)
                return;
            HasRightGap = true;
        }

        /// <summary>
        /// Locks unconditionally; the IsLockedLeft getter still reports a lock for unevaluated
        /// values on its own.
        /// </summary>
        public override void LockLeftIfNotFirst()
        {
            _IsLockedLeft = true;
        }

        public override void LockRightIfNotLast()
        {
            _IsLockedRight = true;
        }

        /// <summary>
        /// Returns null when there is no binding manager. Unevaluated values bind only Range, while
        /// evaluated ones combine bindings of the preferred range, Range and MaxRange, in that
        /// constructor order.
        /// </summary>
        public IElementFrame CreateBinding(TextView view)
        {
            var manager = CodeRush.Adornments.BindingManager;
            if (manager == null)
                return null;

            IElementFrame frame1 = manager.CreateRangeBinding(view, Range);

            if (!_IsEvaluated)
                return frame1;

            IElementFrame frame2 = manager.CreateRangeBinding(view, PreferredRange);
            IElementFrame frame3 = manager.CreateRangeBinding(view, MaxRange);
            return new ExpressionValueElementFrame(frame2, frame1, frame3);
        }
    }
}
