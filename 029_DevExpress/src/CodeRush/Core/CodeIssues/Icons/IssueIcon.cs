using System.Drawing;
using System.Drawing.Drawing2D;
namespace DevExpress.CodeRush.Core.CodeIssues.Icons
{
    /// <summary>
    /// A base icon type
    /// </summary>
    public class IssueIcon
    {
        /// <summary>
        /// Scale factors are design units per pixel; 1 means the 210-unit design box maps to 210
        /// pixels.
        /// </summary>
        protected double _HorizontalScale = 1;
        protected double _VerticalScale = 1;
        /// <summary>
        /// Only set for the duration of Draw, so Fill and Outline work only while DrawElements
        /// runs.
        /// </summary>
        private Graphics _Graphics;

        /// <summary>
        /// Top-left corner of the target rectangle; all paths are built relative to it.
        /// </summary>
        protected Point _StartPoint;

        /// <summary>
        /// Fill a <see cref="GraphicsPath"/> with a color
        /// </summary>
        /// <param name="graphicsPath"></param>
        /// <param name="color"></param>
        protected void Fill(GraphicsPath graphicsPath,Color color)
        {
            using(var brush = new SolidBrush(color))
                _Graphics.FillPath(brush,graphicsPath);
        }

        /// <summary>
        /// The circle is 200x200 design units inside the 210 box, leaving room for the outline. At
        /// a 21-pixel rectangle the scale is 0.1, so the ellipse is 20x20 pixels.
        /// </summary>
        protected GraphicsPath GetCircle()
        {
            var point = _StartPoint;
            var graphicsPath = new GraphicsPath();

            graphicsPath.AddEllipse(point.X,
                                    point.Y,
                                    (float) (200*_HorizontalScale),
                                    (float) (200*_VerticalScale));
            return graphicsPath;
        }

        /// <summary>
        /// Shared warning shape: 19 points, six cubic segments with straight edges where control
        /// points coincide (the zero deltas).
        /// </summary>
        protected GraphicsPath GetTriangle()
        {
            PointF point = _StartPoint;

            var points = new[] {
                NewPoint(ref point, 93.66669, 17.33333), 
                NewPoint(ref point, 3.482803, -7.49157), 
                NewPoint(ref point, 3.692513, -0.9971008), 
                NewPoint(ref point, 3.824699, 7.48867), 
                NewPoint(ref point, 0, 0), 
                NewPoint(ref point, 86.3333, 160.3334), 
                NewPoint(ref point, 0, 0), 
                NewPoint(ref point, 4.252106, 5.199402), 
                NewPoint(ref point, -3.145508, 4.0793), 
                NewPoint(ref point, -6.106598, -0.2787018), 
                NewPoint(ref point, 0, 0), 
                NewPoint(ref point, -172.6667, 0), 
                NewPoint(ref point, 0, 0), 
                NewPoint(ref point, -6.392981, 0.5205994), 
                NewPoint(ref point, -3.252615, -4.131607), 
                NewPoint(ref point, 2.64559, -5.055695), 
                NewPoint(ref point, 0, 0), 
                NewPoint(ref point, 87.33335, -159.6667), 
                NewPoint(ref point, 0, 0), 
            };

            var graphicsPath = new GraphicsPath();
            graphicsPath.AddBeziers(points);
            return graphicsPath;
        }

        /// <summary>
        /// Draws an outline of the <see cref="GraphicsPath"/> using <paramref name="color"/>
        /// </summary>
        /// <param name="graphicsPath"></param>
        /// <param name="color"></param>
        protected void Outline(GraphicsPath graphicsPath, Color color)
        {
            // Pen width follows the horizontal scale only, so a non-square rectangle gets a stroke
            // width matching its width.
            using(var pen = new Pen(color,(float) (1 * _HorizontalScale)))
                _Graphics.DrawPath(pen,graphicsPath);
        }

        /// <summary>
        /// Returns a new Point that is a fixed amount away from <paramref name="point"/>
        /// </summary>
        /// <param name="point"></param>
        /// <param name="deltaX"></param>
        /// <param name="deltaY"></param>
        /// <returns></returns>
        protected PointF NewPoint(ref PointF point, double deltaX, double deltaY)
        {
            // Updates the caller's point so successive calls chain into a relative path.
            point = NewPoint(point, deltaX, deltaY);
            return point;
        }

        /// <summary>
        /// Returns a new Point that is a fixed amount away from <paramref name="point"/>
        /// </summary>
        /// <param name="point"></param>
        /// <param name="deltaX"></param>
        /// <param name="deltaY"></param>
        /// <returns></returns>
        protected PointF NewPoint(PointF point, double deltaX, double deltaY)
        {
            // Deltas are scaled but the base point is not, because the base point is already in
            // pixels.
            return new PointF(point.X + (float) (deltaX*_HorizontalScale),(float) (point.Y + (deltaY*_VerticalScale)));
        }

        /// <summary>
        /// Divides by 210, the design box size. A 42x21 rectangle gives scales of 0.2 and 0.1.
        /// </summary>
        protected void SetScale(Rectangle rectangle)
        {
            _HorizontalScale = rectangle.Width/210d;
            _VerticalScale = rectangle.Height/210d;
        }

        protected static void SetSmoothingMode(Graphics graphics)
        {
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
        }

        /// <summary>
        /// Draws the Issue icon in <paramref name="graphics"/> within <paramref name="rectangle"/>
        /// <para>If the <paramref name="rectangle"/> size is other then 210x210, the icon image will autoscale,
        /// this was made possible by avoiding using <see cref="Bitmap"/> and using GraphicsPath and <see cref="Pen"/> instead.</para>
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="rectangle"></param>
        public void Draw(Graphics graphics, Rectangle rectangle)
        {
            // Scale and origin must be set before DrawElements, because every path helper reads
            // them.
            SetScale(rectangle);
            SetSmoothingMode(graphics);
            _StartPoint = rectangle.Location;
            _Graphics = graphics;
            try
            {
                DrawElements();
            }
            finally
            {
                // Cleared even when drawing throws, so the instance holds no reference to a
                // Graphics after the call returns.
                _Graphics = null;
            }
        }

        /// <summary>
        /// Subclasses override this to paint their shapes; the base icon draws nothing.
        /// </summary>
        public virtual void DrawElements() {}
    }
}
