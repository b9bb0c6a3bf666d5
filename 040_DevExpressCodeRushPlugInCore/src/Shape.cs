/*
 * Builds a closed polygon as a GraphicsPath from either PointF values or a flat list of integer
 * coordinate pairs, then fills and outlines it with two colors. Integer constructors turn each
 * pair into a PointF and hand the array to the point overload, which validates, assigns point
 * types and replaces any existing path. Constructors without colors use CadetBlue fill and
 * DarkBlue border. The shape owns its path and releases it on Dispose; Transform changes that path
 * in place, so later Draw and GetBounds calls see every transform applied so far.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.PlugInCore
{
    public class Shape : DisposableObject
    {
        private Color _FillColor;
        private Color _BorderColor;
        private GraphicsPath _Path;

        private void CreatePath(params PointF[] points)
        {
            if (points.Length < 3)
                throw new ArgumentException("At least three points must be specified in the Shape constructor.");

            // Point types mark the first point as a start, middle points as lines, and the last as
            // a line that closes the subpath; for three points this gives {0, 1, 129}, so the
            // figure joins back to its first point.
            byte[] pointTypes = new byte[points.Length];

            for (int i = 0; i < points.Length; i++)
            {
                if (i == 0)
                    pointTypes[i] = 0;
                else if (i == points.Length - 1)
                    pointTypes[i] = (byte) (PathPointType.CloseSubpath | PathPointType.Line);
                else
                    pointTypes[i] = (byte) PathPointType.Line;
            }

            // Releases any earlier path before replacing it, so rebuilding does not leak the old
            // GDI+ object.
            DisposePath();
            _Path = new GraphicsPath(points, pointTypes);
        }

        private void CreatePath(params int[] coordinates)
        {
            // Six integers is the minimum because a polygon needs three (x, y) pairs.
            if (coordinates.Length < 6)
                throw new ArgumentException("At least three coordinate pairs must be specified in the Shape constructor.");

            if (coordinates.Length % 2 == 1)
                throw new ArgumentException("Coordinates must be in pairs (expecting an even number of coordinate integers) in the Shape constructor.");

            PointF[] points = new PointF[coordinates.Length / 2];

            int i = 0;
            int j = 0;
            // Reads two integers per point, e.g. {0,0,10,0,5,8} becomes (0,0), (10,0), (5,8); the
            // even-length check above keeps i + 1 within range.
            while (i < coordinates.Length - 1)
            {
                points[j] = new PointF(coordinates[i], coordinates[i + 1]);
                i += 2;
                j += 1;
            }

            CreatePath(points);
        }

        private void DisposePath()
        {
            if (_Path != null)
            {
                _Path.Dispose();
                _Path = null;
            }
        }

        public Shape(Color fillColor, Color borderColor, params PointF[] points)
        {
            CreatePath(points);
            _FillColor = fillColor;
            _BorderColor = borderColor;
        }

        public Shape(params PointF[] points)
        {
            CreatePath(points);
            _FillColor = Color.CadetBlue;
            _BorderColor = Color.DarkBlue;
        }

        public Shape(params int[] coordinates)
        {
            CreatePath(coordinates);
            _FillColor = Color.CadetBlue;
            _BorderColor = Color.DarkBlue;
        }

        public Shape(Color fillColor, Color borderColor, params int[] coordinates)
        {
            CreatePath(coordinates);
            _FillColor = fillColor;
            _BorderColor = borderColor;
        }

        protected override void Dispose(bool disposing)
        {
            DisposePath();
        }

        public void Transform(Matrix matrix)
        {
            // Mutates the stored path rather than a copy, so repeated calls accumulate.
            _Path.Transform(matrix);
        }

        public void Draw(Graphics graphics)
        {
            // Fills first so the border is drawn on top; the brush and pen are created and
            // disposed on each call.
            using (Brush brush = new SolidBrush(_FillColor))
                graphics.FillPath(brush, _Path);

            using (Pen pen = new Pen(_BorderColor))
                graphics.DrawPath(pen, _Path);
        }

        public RectangleF GetBounds()
        {
            return _Path.GetBounds();
        }

        public Color FillColor
        {
            get { return _FillColor;  }
            set
            {
                if (_FillColor == value)
                    return;

                _FillColor = value;
            }
        }

        public Color BorderColor
        {
            get { return _BorderColor; }
            set
            {
                if (_BorderColor == value)
                    return;

                _BorderColor = value;
            }
        }
    }
}
