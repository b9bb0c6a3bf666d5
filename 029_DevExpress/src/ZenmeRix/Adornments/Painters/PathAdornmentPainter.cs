/*
 * Base painter that draws an adornment as a set of Bezier curves. Render calls CreatePath, which
 * lets the BuildPath override fill a new path, and then draws each Bezier in that path with the
 * current fill and outline colours. Subclasses place points with NewPoint and NewCharPoint, which
 * scale integer offsets by the horizontal, vertical or per-character factors. Those scales start
 * at 0 and must be set through SetScaleValues before points are built.
 */
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.ZenmeRix.Adornments.Painters
{
    public abstract class PathAdornmentPainter : ViewAdornmentPainter
    {
        #region private members

        private double _HorizontalScale;
        private double _VerticalScale;
        private double _HorizontalCharScale;
        private ColorProperty _OutlineColor;
        private ColorProperty _FillColor;

        #endregion

        #region constructor
        public PathAdornmentPainter(ViewElementFrameInfo viewInfo)
            : base(viewInfo)
        {
            this._OutlineColor = Color.Zero;
            this._FillColor = Color.Zero;
            // While all scales are 0, every NewPoint call returns its input unchanged, until a
            // subclass sets real scales.
            this.SetScaleValues(0, 0, 0);
        }
        #endregion

        #region private methods
        /// <summary>
        /// A zero colour maps to null, so a zero fill or outline is passed to the drawing surface
        /// as null.
        /// </summary>
        private ColorProperty GetProperty(Color color)
        {
            if (color.IsZero)
                return null;

            return new ColorProperty(color);
        }

        private void RenderPath(IDrawingSurface context, AdornmentGraphicsPath path, Color fill, Color outline)
        {
            RenderPath(context, path, GetProperty(fill), GetProperty(outline));
        }

        /// <summary>
        /// Each Bezier group is drawn separately, so one path can hold several separate shapes, for
        /// example one for each line of a range.
        /// </summary>
        private void RenderPath(IDrawingSurface context, AdornmentGraphicsPath path, ColorProperty fill, ColorProperty outline)
        {
            foreach (AdornmentBezierPoints bezier in path.Beziers)
                context.DrawBezier(fill, outline, bezier.Points);
        }

        #endregion

        #region Painter methods
        protected void SetScaleValues(double horizontalScale, double verticalScale, double horizontalCharScale)
        {
            this.HorizontalScale = horizontalScale;
            this.VerticalScale = verticalScale;
            this.HorizontalCharScale = horizontalCharScale;
        }

        protected AdornmentGraphicsPath CreatePath()
        {
            AdornmentGraphicsPath graphicsPath = new AdornmentGraphicsPath();
            this.BuildPath(graphicsPath);
            return graphicsPath;
        }

        /// <summary>
        /// Empty by default, which makes Render draw nothing; subclasses add their Beziers here.
        /// </summary>
        protected virtual void BuildPath(AdornmentGraphicsPath graphicPath)
        {
        }

        /// <summary>
        /// Moves the caller's point as well, so successive ref calls chain and each offset is
        /// relative to the previous result.
        /// </summary>
        protected Point NewPoint(ref Point point, int deltaX, int deltaY)
        {
            point = NewPoint(point, deltaX, deltaY);
            return point;
        }

        /// <summary>
        /// Example: point (10, 20) with offset (4, -2), HorizontalScale 1.5 and VerticalScale 2
        /// gives (16, 16).
        /// </summary>
        protected Point NewPoint(Point point, int deltaX, int deltaY)
        {
            return new Point(point.X + (deltaX * this._HorizontalScale), point.Y + (deltaY * this._VerticalScale));
        }

        protected Point NewCharPoint(ref Point point, int deltaX, int deltaY)
        {
            point = NewCharPoint(point, deltaX, deltaY);
            return point;
        }

        /// <summary>
        /// X is scaled by HorizontalCharScale, but Y uses the same VerticalScale as NewPoint, so
        /// only the horizontal spacing differs between the two methods.
        /// </summary>
        protected Point NewCharPoint(Point point, int deltaX, int deltaY)
        {
            return new Point(point.X + (deltaX * this._HorizontalCharScale), point.Y + (deltaY * this._VerticalScale));
        }
        #endregion

        #region ViewAdorment Overrides
        public override void Render(IDrawingSurface context)
        {
            AdornmentGraphicsPath graphicsPath = CreatePath();
            if (graphicsPath == null)
                return;
            RenderPath(context, graphicsPath, this.FillColor, this.OutlineColor);
        }
        #endregion

        #region Public Properties
        public ColorProperty OutlineColor
        {
            set { this._OutlineColor = value; }
            get { return this._OutlineColor; }
        }

        public ColorProperty FillColor
        {
            set { this._FillColor = value; }
            get { return this._FillColor; }
        }

        public double HorizontalScale
        {
            set { this._HorizontalScale = value; }
            get { return this._HorizontalScale; }
        }

        public double VerticalScale
        {
            set { this._VerticalScale = value; }
            get { return this._VerticalScale; }
        }

        public double HorizontalCharScale
        {
            set { this._HorizontalCharScale = value; }
            get { return this._HorizontalCharScale; }
        }

        #endregion
    }
}
