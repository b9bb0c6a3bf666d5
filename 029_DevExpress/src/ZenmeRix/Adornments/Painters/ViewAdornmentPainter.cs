/*
 * Root painter that holds a frame's view information and converts source positions into drawing
 * coordinates. GetPoint asks the text view for a point, converts it from System.Drawing to the
 * platform Point and shifts it by the frame geometry's Offset. TranslateToLocation then subtracts
 * the frame's Location to make the point frame-local. Subclasses implement Render.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Platform.Drawing;

using CoreGeometry = DevExpress.ZenmeRix.Platform.Drawing;
using EditorsPoint = System.Drawing.Point;

namespace DevExpress.ZenmeRix.Adornments.Painters
{
    public abstract class ViewAdornmentPainter
    {
        #region Private members
        private ViewElementFrameInfo _ViewInfo;
        private int _LineHeight;
        #endregion

        #region Constructor
        public ViewAdornmentPainter(ViewElementFrameInfo viewInfo)
        {
            this._ViewInfo = viewInfo;
            // The line height is read only once, here, so later changes in the view do not show in
            // LineHeight; viewInfo and its TextView must not be null at construction.
            this._LineHeight = this._ViewInfo.TextView.LineHeight;
        }
        #endregion

        #region Protected methods
        protected CoreGeometry.Rect GetStartRect()
        {
            return ViewInfo.ElementFrameGeometry.StartRect;
        }

        protected CoreGeometry.Rect GetEndRect()
        {
            return ViewInfo.ElementFrameGeometry.EndRect;
        }

        protected Point ConvertPoint(EditorsPoint point)
        {
            return new Point(point.X, point.Y);
        }

        protected Point GetPoint(SourcePoint sourcePoint)
        {
            TextView textView = this.TextView;

            // Returns Point.Zero when there is no text view, which is the value the range painters
            // treat as a rejected point.
            if (textView == null)
                return Point.Zero;

            Point point = ConvertPoint(textView.GetPoint(sourcePoint));

            Point offsetPoint = this._ViewInfo.ElementFrameGeometry.Offset;
            return point.Offset(offsetPoint);
        }

        protected Point TranslateToLocation(Point point)
        {
            if(this._ViewInfo == null || this._ViewInfo.ElementFrameGeometry == null)
                return Point.Zero;
            
            Point offsetPoint = this._ViewInfo.ElementFrameGeometry.Location;
            // Example: a view point (120, 40) with Offset (5, 0) and Location (100, 30) ends at
            // (25, 10) after GetPoint and this call.
            return point.Offset(-offsetPoint.X, -offsetPoint.Y);
        }
        #endregion

        #region Abstract methods
        public abstract void Render(IDrawingSurface context);
        #endregion

        #region Public properties
        public ViewElementFrameInfo ViewInfo
        {
            get { return this._ViewInfo; }
        }

        public int LineHeight
        {
            get { return this._LineHeight; }
        }

        public TextView TextView
        {
            get { return this._ViewInfo.TextView; }
        }
        #endregion

    }
}
