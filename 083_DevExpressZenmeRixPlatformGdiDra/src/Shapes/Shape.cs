/*
 * Wraps a closed GDI+ path with a fill color and a border color and draws it anti-aliased.
 * Subclasses call a CreatePath overload once their outline is known; point and integer-pair inputs
 * are converted to PointF and reach the PointF overload, which replaces any earlier path. Draw,
 * Transform and GetBounds read that path, so they need CreatePath to have run and Dispose not to
 * have.
 */
namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing.Shapes {
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;

    using DevExpress.ZenmeRix.Platform.Drawing;
    using Color = System.Drawing.Color;
    using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;

    class Shape : IDisposable {
        Color _FillColor;
        Color _BorderColor;
        GraphicsPath _Path;
        /// <summary>
        /// Holds the smoothing mode seen by the last ChangeSmoothingMode call, for
        /// RestoreSmoothingMode to put back; there is one field per shape, so change and restore
        /// must be paired without nesting.
        /// </summary>
        SmoothingMode _SavedMode;
        bool _WasDisposed = false;

        internal Shape(Color fillColor, Color borderColor) {
            _FillColor = fillColor;
            _BorderColor = borderColor;
        }

        protected void CreatePath(params Point[] points) {
            int n = points.Length;
            PointF[] converted = new PointF[n];
            for(int i = 0; i < n; i++)
                converted[i] = Point.ConvertTo<PointF>(points[i]);
            CreatePath(converted);
        }

        protected void CreatePath(params PointF[] points) {
            if(points.Length < 3)
                throw new ArgumentException("At least three points must be specified in the Shape constructor.");

            // Point types: the first point starts the figure (0), the middle points are lines, and
            // the last is a line that also closes the subpath; for three points this gives 0, 1,
            // 129.
            byte[] types = new byte[points.Length];
            for(int i = 0; i < points.Length; i++) {
                if(i == 0) types[i] = 0;
                else if(i == points.Length - 1) types[i] = ((byte) PathPointType.Line | (byte) PathPointType.CloseSubpath);
                else types[i] = (byte) PathPointType.Line;
            }
            // The previous path is disposed before a new one replaces it, so calling CreatePath
            // again releases the old GDI+ object.
            DisposePath();
            _Path = new GraphicsPath(points, types);
        }

        protected void CreatePath(params int[] coordinates) {
            if(coordinates.Length < 6)
                throw new ArgumentException("At least three coordinate pairs must be specified in the Shape constructor.");
            if(coordinates.Length % 2 == 1)
                throw new ArgumentException("Coordinates must be in pairs (expecting an even number of coordinate integers) in the Shape constructor.");
            PointF[] converted = new PointF[coordinates.Length / 2];
            // Pairs are read in order as x, y; for 0,0,10,0,5,8 this yields (0,0), (10,0) and
            // (5,8).
            for(int i = 0, index = 0; i < coordinates.Length - 1; i += 2, index++)
                converted[index] = new PointF(coordinates[i], coordinates[i + 1]);
            CreatePath(converted);
        }

        protected void AntiAlias(Graphics g) {
            ChangeSmoothingMode(g, SmoothingMode.AntiAlias);
        }

        protected void ChangeSmoothingMode(Graphics g, SmoothingMode mode) {
            _SavedMode = g.SmoothingMode;
            if(_SavedMode == mode) return;
            g.SmoothingMode = mode;
        }

        protected void RestoreSmoothingMode(Graphics g) {
            if(_SavedMode == g.SmoothingMode) return;
            g.SmoothingMode = _SavedMode;
        }

        void DisposePath() {
            if(_Path != null) {
                _Path.Dispose();
                _Path = null;
            }
        }

        #region IDisposable Members

        public void Dispose() {
            try {
                DisposePath();
                _WasDisposed = true;
            }
            catch {
                _WasDisposed = false;
                throw;
            }
        }

        public bool IsDisposed() {
            return _WasDisposed;
        }

        #endregion

        public void Transform(Matrix matrix) {
            _Path.Transform(matrix);
        }

        /// <summary>
        /// Fills and then outlines the path with a new brush and pen, and restores the caller's
        /// smoothing mode even if painting throws.
        /// </summary>
        public void Draw(Graphics graphics) {
            AntiAlias(graphics);
            try {
                using(Brush b = new SolidBrush(_FillColor)) {
                    graphics.FillPath(b, _Path);
                }
                using(Pen p = new Pen(_BorderColor)) {
                    graphics.DrawPath(p, _Path);
                }
            } finally {
                RestoreSmoothingMode(graphics);
            }
        }

        public RectangleF GetBounds() {
            return _Path.GetBounds();
        }

        public Color FillColor {
            get { return _FillColor; }
            set {
                if(_FillColor == value) return;
                _FillColor = value;
            }
        }

        public Color BorderColor {
            get { return _BorderColor; }
            set {
                if(_BorderColor == value) return;
                _BorderColor = value;
            }
        }
    }
}
