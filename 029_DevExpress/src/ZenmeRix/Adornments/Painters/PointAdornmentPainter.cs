/*
 * Painter that anchors its shape at one source position. BuildPath maps the SourcePoint to view
 * coordinates and sizes the scales from the view's space width and the height of the start
 * rectangle. It then converts the point into frame-local coordinates and adds the Bezier points
 * that GetPoints returns to the path. A missing text view or an empty source point adds nothing.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.ZenmeRix.Adornments.Painters
{
    public abstract class PointAdornmentPainter : CoordinateAdornmentPainter
    {
        #region Private members

        private SourcePoint _Point;

        #endregion

        #region Constructor
        public PointAdornmentPainter(ViewElementFrameInfo viewInfo, SourcePoint point)
            : base(viewInfo)
        {
            this._Point = point;
        }
        #endregion

        #region Private methods

        private Point[] GetPathPointArray(SourcePoint sourcePoint, TextView textView)
        {
            if (textView == null)
                return null;

            if (sourcePoint == SourcePoint.Empty)
                return null;

            Point startPt = GetPoint(sourcePoint);

            // Must run before GetPoints, because the NewPoint calls inside GetPoints read the
            // scales this sets.
            this.CalculateScale(textView);

            Point point = TranslateToLocation(startPt);

            return GetPoints(point);
        }
        
        private void AddPointsToPath(AdornmentGraphicsPath graphicsPath, SourcePoint sourcePoint, TextView textView)
        {
            Point[] bezierPoints = GetPathPointArray(sourcePoint, textView);

            if (bezierPoints == null)
                return;
            
            graphicsPath.AddBeziers(bezierPoints);
        }
        #endregion

        #region Protected methods
        protected virtual void CalculateScale(TextView textView)
        {
            Rect startRect = GetStartRect();
            // Example: SpaceWidth 8 with WordWidthDenominator 100 gives a scale of 0.08; the
            // character scale is the same value, and the vertical scale follows the height of the
            // start rectangle.
            double horizontalScale = textView.SpaceWidth / WordWidthDenominator;
            double horizontalCharScale = horizontalScale;
            double verticalScale = startRect.Height / LineHeightDenominator;
            this.SetScaleValues(horizontalScale, verticalScale, horizontalCharScale);
        }
        #endregion

        #region PathAdornmentPainter Overrides
        protected override void BuildPath(AdornmentGraphicsPath graphicPath)
        {
            this.AddPointsToPath(graphicPath, this.Point, this.TextView);
        }
        #endregion

        #region Public properties
        public SourcePoint Point
        {
            get { return this._Point; }
        }
        #endregion
    }
}
