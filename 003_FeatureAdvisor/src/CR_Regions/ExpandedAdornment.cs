/*
 * Draws a region directive's visuals in the editor. The start visual is a double line from the
 * directive to the region name, with optional arrows before the name, then the name and a line
 * running on to the right. The end visual is a background strip and a single line. The constructor
 * caches the font and colors and registers color properties. The drawing helpers read those
 * properties, and ehIsSelectedChanged swaps their values on selection in a GDI view. Start/end
 * subclasses and name-at-end mode use a synthesized geometry in non-GDI views, and
 * CanDrawAtRegionStart/End let subclasses hide drawing while the caret or selection anchor sits
 * past the directive.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;
using Color = DevExpress.ZenmeRix.Platform.Drawing.Color;
using Font = System.Drawing.Font;
using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;
using Size = DevExpress.ZenmeRix.Platform.Drawing.Size;

namespace CR_Regions
{
    public abstract class ExpandedAdornment : TileVisual
    {
        #region Fields
        String _FontName;
        double _FontSize;
        bool _ShowNameAtTheEnd;
        RegionDirective _Region;
        /// <summary>
        /// The three color fields keep the option colors so ehIsSelectedChanged can restore them
        /// after a deselection.
        /// </summary>
        Color _ExpandedLineColor;
        Color _ExpandedArrowColor;
        System.Drawing.Color _TextColor;
        TextView _View;    
        #endregion

        #region Properties
        /// <summary>
        /// Each ColorProperty below is registered under its constant name, and the drawing helpers
        /// read these properties rather than the cached fields.
        /// </summary>
        public const string FillBackgroundColorName = "FillBackgroundColor";
        private ColorProperty FillBackgroundColor;
        public const string LineColorName = "LineColor";
        private ColorProperty LineColor;
        public const string TextColorName = "TextColor";
        private ColorProperty TextColor;
        public const string ArrowColorName = "ArrowColor";
        private ColorProperty ArrowColor;
        #endregion

        #region Constructors
        /// <summary>
        /// Reads the font and colors once, so each instance keeps the values it had at
        /// construction.
        /// </summary>
        public ExpandedAdornment(IElementFrame binding, TextView view, RegionDirective region, RegionOptions options) : base(binding)
        {
            _View = view;
            _Region = region;
            _ShowNameAtTheEnd = options.ShowNameAtTheEnd;
            _FontName = CodeRush.VSSettings.FontName;
            _FontSize = CodeRush.VSSettings.FontSize;
            _ExpandedLineColor = Color.ConvertFrom(options.ExpandedLineColor);
            _TextColor = options.ExpandedTextColor;
            _ExpandedArrowColor = Color.ConvertFrom(options.ExpandedArrowColor);

            LineColor = RegisterProperty(LineColorName, new ColorProperty(_ExpandedLineColor)) as ColorProperty;
            TextColor = RegisterProperty(TextColorName, new ColorProperty(Color.ConvertFrom(_TextColor))) as ColorProperty;
            ArrowColor = RegisterProperty(ArrowColorName, new ColorProperty(_ExpandedArrowColor)) as ColorProperty;
            FillBackgroundColor = RegisterProperty(FillBackgroundColorName, new ColorProperty(Color.ConvertFrom(CodeRush.VSSettings.BackgroundColor))) as ColorProperty;
            IsSelectedChanged += ehIsSelectedChanged;
        }
        #endregion

        #region Drawing Methods
        /// <summary>
        /// Draws the start visual in order: background, double line, optional arrows, name, then
        /// the trailing line. In a GDI view endRect is the on-screen box of the start token;
        /// otherwise it is an 11-wide box 60 px right of startRect, which matches the start box
        /// width used in CalculateGeometryForAdornment.
        /// </summary>
        protected void DrawNamedLine(IDrawingSurface context, Rect startRect, bool reverseArrows)
        {
            double displayWidth = GetDisplayWidth();

            Rect endRect;

            if (View is IGdiTextView)
            {
                var startPoint = Region.Range.Start;
                var range = new SourceRange(startPoint, Region.Range.Start.OffsetPoint(0, Region.StartTokenLength));
                var frame = CodeRush.Adornments.BindingManager.CreateRangeBinding(View, range);
                ElementFrameGeometry geometry = frame.CalculateGeometry();
                geometry = geometry.ToLocation();
                endRect = geometry.EndRect;
            }
            else
                endRect = new Rect(startRect.Location.Offset(60, 0), new Size(11, startRect.Height));

            DrawBackground(context, startRect, displayWidth);

            // With the name at the end, the arrows sit in the two widths left of endRect and the
            // double line stops at the second arrow's edge; otherwise Point.Zero tells
            // DrawDoubleLine to run to endRect.Left.
            if(_ShowNameAtTheEnd)
            {
                List<Point> firstPolygon;
                List<Point> secondPolygon;
                GetArrowsPolygons(endRect, reverseArrows, out firstPolygon, out secondPolygon);
                Point topPoint;
                Point centerPoint;
                GetTopAndCenterArrowPoints(secondPolygon, reverseArrows, out topPoint, out centerPoint);
                DrawDoubleLine(context, startRect, endRect, topPoint, centerPoint);
                DrawDirectArrows(context, firstPolygon, secondPolygon);
            }
            else
            {
                DrawDoubleLine(context, startRect, endRect, Point.Zero, Point.Zero);
            }
            DrawName(context, endRect);
            DrawStartLine(context, endRect, displayWidth);
        }

        /// <summary>
        /// Draws the end visual: a background strip and one line across the display width at the
        /// vertical middle of the start box.
        /// </summary>
        protected void DrawRegionEnd(IDrawingSurface context, ElementFrameGeometry geometry)
        {
            double displayWidth = GetDisplayWidth();
            Rect rect = geometry.StartRect;
            DrawBackground(context, rect, displayWidth);
            DrawLine(context, rect, displayWidth);
        }

        /// <summary>
        /// Fills only in GDI views and spans the full display width, so the strip covers whatever
        /// lies under the line.
        /// </summary>
        void DrawBackground(IDrawingSurface context, Rect startRect, double width)
        {
            if (context == null)
                return;

            if (((View is IGdiTextView)))
            {
                Rect rect = new Rect(startRect.TopLeft, new Size(width, startRect.Height));
                context.DrawRectangle(FillBackgroundColor, FillBackgroundColor, rect);
            }
        }

        void DrawDoubleLine(IDrawingSurface context, Rect startRect, Rect endRect, Point topArrowPoint, Point centerArrowPoint)
        {
            if (context == null)
                return;

            double startRectHeight = startRect.Height;
            double startRectY = startRect.Top + startRectHeight / 2;
            double x = startRect.Left;
            double y = startRectY - 3;
            double endRectX = endRect.Left;
            if (!(topArrowPoint.IsZero || centerArrowPoint.IsZero))
            {
                double yDif = Math.Abs(topArrowPoint.Y - centerArrowPoint.Y);
                double xDif = Math.Abs(topArrowPoint.X - centerArrowPoint.X);
                // Heights are measured from the Y of the leftmost of the two points. Reversed
                // example, edge from (89,0) to tip (78,10) with the line at y 7: 78 + 11*3/10 =
                // 81.3.
                double heigthDif = Math.Abs((double)(topArrowPoint.X < centerArrowPoint.X ? topArrowPoint.Y : centerArrowPoint.Y) - y);
                // A horizontal edge (yDif 0) would divide by zero, so endRectX then stays at
                // endRect.Left.
                if (yDif != 0)
                    endRectX = Math.Min(topArrowPoint.X, centerArrowPoint.X) +  xDif * heigthDif/ yDif;
            }
            context.DrawLine(LineColor, new Point(x, y), new Point(endRectX, y));
            // The lower line reuses the same endRectX. With a notch centred on the line's middle,
            // both lines meet the arrow at equal x.
            y = startRectY + 3;
            context.DrawLine(LineColor, new Point(x, y), new Point(endRectX, y));
        }

        /// <summary>
        /// Vertically centres the name in rect by measuring it with the cached font, then draws it
        /// with a leading space. With no view, the text is drawn at the top-left corner.
        /// </summary>
        void DrawName(IDrawingSurface context, Rect rect)
        {
            if (context == null)
                return;

            Point textDrawingOffset = rect.TopLeft;
            if (_View != null)
            {
                System.Drawing.SizeF measuredSize;
                using (Font measureFont = new Font(_FontName, (float)_FontSize))
                    measuredSize = _View.MeasureString(String.Format("_{0}", _Region.Name), measureFont);
                double difference = (rect.Height - measuredSize.Height) / 2;
                textDrawingOffset = textDrawingOffset.Offset(0, difference);
            }
            context.DrawString(String.Format(" {0}", _Region.Name), _FontName, _FontSize, TextColor, textDrawingOffset, true);
        }

        /// <summary>
        /// The trailing line starts past the right of endRect plus the measured width of the name
        /// and an underscore. It ends at the absolute x displayWidth, not at an offset from its
        /// start.
        /// </summary>
        void DrawStartLine(IDrawingSurface context, Rect endRect, double displayWidth)
        {
            if (context == null)
                return;

            double startRectHeight = endRect.Height;
            double startRectY = endRect.Top + startRectHeight / 2;
            double x = endRect.Right;
            double textLength = _View.MeasureString(String.Format("{0}_", _Region.Name), CodeRush.VSSettings.Font, true).Width;

            context.DrawLine(LineColor, new Point(x + textLength, startRectY), new Point(displayWidth, startRectY));
        }

        void DrawLine(IDrawingSurface context, Rect startRect, double width)
        {
            if (context == null)
                return;

            double startRectHeight = startRect.Height;
            double startRectY = startRect.Top + startRectHeight / 2;
            double x = startRect.Left;
            context.DrawLine(LineColor, new Point(x, startRectY), new Point(x + width, startRectY));
        }

        /// <summary>
        /// Returns a four-point arrow: top-left corner, tip, bottom-left corner, and an inward
        /// notch at two thirds of the width. For height 20 and width 11: (0,0), (11,10), (0,20),
        /// (7.33,10). A negative width mirrors it to point left.
        /// </summary>
        List<Point> GetArrowPoints(Point topLeftPoint, double heigth, double width)
        {
            return new List<Point>{
                topLeftPoint,
                topLeftPoint.Offset(width, heigth / 2),
                topLeftPoint.MoveDown(heigth),
                topLeftPoint.Offset(width * 2 / 3, heigth / 2)
            };
        }

        /// <summary>
        /// Picks the edge the double line should stop on: the notch (index 3) for right-pointing
        /// arrows, or the tip (index 1) for reversed ones. With no usable polygon, both points stay
        /// zero and DrawDoubleLine falls back to endRect.Left.
        /// </summary>
        void GetTopAndCenterArrowPoints(List<Point> polygon, bool isReversed, out Point topPoint, out Point centerPoint)
        {
            topPoint = Point.Zero;
            centerPoint = Point.Zero;
            if (polygon == null || polygon.Count < 4)
                return;
            topPoint = polygon[0];
            centerPoint = isReversed ? polygon[1] : polygon[3];
        }

        /// <summary>
        /// In both directions the two arrows fill the two widths just left of rect. For rect.Left
        /// 100 and width 11 they span 89–100 and 78–89, and reversing only mirrors them.
        /// </summary>
        void GetArrowsPolygons(Rect rect, bool reverse, out List<Point> firstPolygon, out List<Point> secondPolygon)
        {
            double width = rect.Width;
            double heigth = rect.Height;
            Point firstPointXCoordinate = reverse ? rect.TopLeft : rect.TopLeft.MoveLeft(width);
            Point secondPointXCoordinate = firstPointXCoordinate.MoveLeft(width);
            if (reverse)
                width = -width;
            firstPolygon = GetArrowPoints(firstPointXCoordinate, heigth, width);
            secondPolygon = GetArrowPoints(secondPointXCoordinate, heigth, width);
        }

        void DrawDirectArrows(IDrawingSurface context, List<Point> firstPolygon, List<Point> secondPolygon)
        {
            context.DrawPolygon(ArrowColor, Colors.Transparent, firstPolygon);
            context.DrawPolygon(ArrowColor, Colors.Transparent, secondPolygon);
        }

        #endregion

        #region Geometry
        /// <summary>
        /// Uses the synthesized adornment geometry for start/end subclasses and name-at-end mode.
        /// Every other instance keeps the base geometry.
        /// </summary>
        public override ElementFrameGeometry CalculateGeometry()
        {
            if ((this is ExpandedStartAdornment) || (this is ExpandedEndAdornment) || _ShowNameAtTheEnd)
                return CalculateGeometryForAdornment();
            else
                return base.CalculateGeometry();
        }

        /// <summary>
        /// Past VS2010 and for the adornment cases, moves the drawing up by 0.7 of the height
        /// difference between base and adornment bounds. For heights 20 and 12 that is -5.6.
        /// </summary>
        public ElementFrameGeometry GetDrawingGeometry()
        {
            ElementFrameGeometry geometry = base.CalculateGeometry();
            if(!CodeRush.VSSettings.VersionGreaterThan(VisualStudioVersion.VS2010))
                return geometry.ToLocation();
            if (!(this is ExpandedStartAdornment) && !(this is ExpandedEndAdornment) && !_ShowNameAtTheEnd)
                return geometry.ToLocation();
            ElementFrameGeometry temp = CalculateGeometryForAdornment();
            double verticalOffset = -(geometry.Bounds.Height - temp.Bounds.Height) * 3.5 / 5;
            geometry = geometry.ToLocation();
            return geometry.Offest(0, verticalOffset);
        }

        /// <summary>
        /// GDI views keep the base geometry. Otherwise the box is 3/5 of the line height, centred
        /// in the line, with an 11-wide start box and an end box 70 + name width further right. For
        /// line height 20 and name width 50: height 12, top 4 below the line, end 120 right.
        /// </summary>
        ElementFrameGeometry CalculateGeometryForAdornment()
        {
            ElementFrameGeometry geometry = base.CalculateGeometry();

            if(View is IGdiTextView)
                return geometry;
            /*View.MeasureString work unstable, so I used System.Drawing.Font instead of System.Windows.Media.FontFamily+System.Windows.FontSize*/
            System.Drawing.SizeF measuredSize;
            using (Font measureFont = new Font(_FontName, (float)_FontSize))
                measuredSize = View.MeasureString(String.Format("_{0}", _Region.Name), measureFont);
            double adornmentWidth = 70 + measuredSize.Width;
            double lineHeigth = View.TextLineHeight;
            double adornmentHeight = View.TextLineHeight * 3/5;
            double adornmentYOffset = geometry.StartPoint.Y + (lineHeigth - adornmentHeight) / 2;
            Point startPoint = new Point(geometry.StartPoint.X, adornmentYOffset);
            Rect startRect = new Rect(startPoint.X, adornmentYOffset, 11, adornmentHeight);
            return new ElementFrameGeometry(startPoint, startRect, startPoint.Offset(adornmentWidth, 0), startRect.Offset(adornmentWidth, 0));
        }

        #endregion

        #region Events
        /// <summary>
        /// Recolors only in GDI views. Selection uses a blend of the selected-text foreground and
        /// background for the line, text and arrows, and the selected background for the fill;
        /// deselection restores the cached colors and the editor background.
        /// </summary>
        void ehIsSelectedChanged(object sender, EventArgs e)
        {
            if (View is IGdiTextView)
            {
                if (IsSelected)
                {
                    FontAndColorSetting setting = CodeRush.VSSettings.SelectedText;
                    LineColor.Value = Color.ConvertFrom(CodeRush.Color.Blend(setting.ForegroundColor, setting.BackgroundColor));
                    TextColor.Value = Color.ConvertFrom(CodeRush.Color.Blend(setting.ForegroundColor, setting.BackgroundColor));
                    ArrowColor.Value = LineColor.Value;
                    FillBackgroundColor.Value = Color.ConvertFrom(setting.BackgroundColor);
                }
                else
                {
                    LineColor.Value = _ExpandedLineColor;
                    TextColor.Value = Color.ConvertFrom(_TextColor);
                    ArrowColor.Value = _ExpandedArrowColor;
                    FillBackgroundColor.Value = Color.ConvertFrom(CodeRush.VSSettings.BackgroundColor);

                }
            }
        } 
        #endregion

        #region Utils

        /// <summary>
        /// Six times the view width, so the background, lines and clip rectangle run well past the
        /// visible right edge.
        /// </summary>
        protected double GetDisplayWidth()
        {
            return View.Width *6;
        }

        /// <summary>
        /// Subclasses override this to turn off clip registration in SetClipRegions.
        /// </summary>
        protected virtual bool CanDraw()
        {
            return true;
        }

        /// <summary>
        /// Returns false while the caret position is empty, the caret or selection anchor is on the
        /// directive line past its start offset, or there is no view. The caret checks run before
        /// the view check.
        /// </summary>
        protected bool CanDrawAtRegionStart()
        {
            int regionStartLine = _Region.StartLine;
            int regionOffset = _Region.StartOffset;
            SourcePoint caretPosition = CodeRush.Caret.SourcePoint;

            if (caretPosition.IsEmpty)
                return false;

            if (regionStartLine == caretPosition.Line && regionOffset < caretPosition.Offset)
                return false;

            if (View == null)
                return false;

            TextViewSelection selection = View.Selection;

            if (selection != null && selection.Exists && selection.AnchorLine == regionStartLine && regionOffset < selection.AnchorOffset)
                return false;

            return true;
        }

        /// <summary>
        /// Measures against the start of the end token (EndOffset minus EndTokenLength). For
        /// EndOffset 30 and length 10, a caret at offset 21 on the end line returns false.
        /// </summary>
        protected bool CanDrawAtRegionEnd()
        {
            int regionEndLine = _Region.EndLine;
            int regionEndOffset = _Region.EndOffset - _Region.EndTokenLength;
            SourcePoint caretPosition = CodeRush.Caret.SourcePoint;

            if (caretPosition.IsEmpty)
                return false;

            if (regionEndLine == caretPosition.Line && regionEndOffset < caretPosition.Offset)
                return false;

            if (View == null)
                return false;

            TextViewSelection selection = View.Selection;

            if (selection != null && selection.Exists && selection.AnchorLine == regionEndLine && selection.AnchorOffset > regionEndOffset)
                return false;

            return true;
        }
        #endregion

        #region Clip

        /// <summary>
        /// Registers the same full-width strip that DrawBackground and DrawLine cover, starting at
        /// the base start box.
        /// </summary>
        public override void SetClipRegions(IClipRegionValidator validator)
        {
            if (!CanDraw())
                return;

            ElementFrameGeometry geometry = base.CalculateGeometry();
            double displayWidth = GetDisplayWidth();
            Rect rect = geometry.StartRect;
            rect.Width = displayWidth;
            validator.ValidateRectangle(rect);
        }

        public override bool CheckSelection
        {
            get { return true; }
        } 
     
        #endregion

        #region Properties
        protected bool ShowNameAtTheEnd
        {
            get { return _ShowNameAtTheEnd; }
        }

        protected RegionDirective Region
        {
            get { return _Region; }
        }

        protected TextView View
        {
            get { return _View; }
        }
	
        #endregion   
    }
}
