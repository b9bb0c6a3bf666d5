/*
 * Merges runs of adjacent quadrilaterals, either Polygons or canvas Rectangles, that share an edge
 * into one shape filled with a linear gradient built from their solid fills. Simplify scans the
 * shape list from a start index. The first two shapes must share exactly two corners in a fixed
 * corner-index arrangement, and the run then grows while each following shape touches the previous
 * one at the same corner indices. A run of three or more gets a traced outline with collinear
 * points removed and becomes a Rectangle if axis-aligned, otherwise a Polygon. The new shape
 * replaces the originals in their parent Panel, and its gradient stops are thinned by
 * SimplifyGradientStopsInternal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls;
using DevExpress.XamlTools.Utilities;

namespace DevExpress.XamlTools.Simplify
{
    internal class SimplifyPolygonsInternal
    {
        /// <summary>
        /// Pairs a quadrilateral's centroid with its solid fill color; the centers position the
        /// gradient stops.
        /// </summary>
        struct PolygonColor
        {
            public Point Center;
            public Color Color;

            public PolygonColor(Point center, Color color)
            {
                this.Center = center;
                this.Color = color;
            }

            /// <summary>
            /// Center is the plain average of the points; an empty collection divides 0 by 0 and
            /// yields NaN coordinates.
            /// </summary>
            public PolygonColor(PointCollection points, Color color)
            {
                this.Color = color;
                double x = 0, y = 0;
                foreach (Point point in points)
                {
                    x += point.X;
                    y += point.Y;
                }

                this.Center = new Point(x / points.Count, y / points.Count);
            }
        }

        /// <summary>
        /// Absolute per-coordinate tolerance used by PointsEqual; being a public static field,
        /// changing it affects every PointsEqual call.
        /// </summary>
        public static double PointEqualityTolerance = 0.00001;

        public static bool PointsEqual(Point p1, Point p2)
        {
            return Math.Abs(p1.X - p2.X) < PointEqualityTolerance && Math.Abs(p1.Y - p2.Y) < PointEqualityTolerance;
        }

        /// <summary>
        /// Returns the shape's index among its parent Panel's children, or -1 when it has no Panel
        /// parent or is not found. The parentPanel argument is overwritten with shape.Parent before
        /// use, so the value passed in is not consulted.
        /// </summary>
        public static int GetElementPosition(Shape shape, Panel parentPanel)
        {
            if (shape == null || shape.Parent == null || !(shape.Parent is Panel))
                return -1;

            parentPanel = (Panel)shape.Parent;
            for (int i = 0; i < parentPanel.Children.Count; i++)
                if (parentPanel.Children[i] == shape)
                    return i;

            return -1;
        }

        /// <summary>
        /// Returns a Polygon unchanged, a new four-point Polygon tracing a Rectangle's canvas
        /// bounds as top-left, top-right, bottom-right, bottom-left (indices 0 to 3) with Fill and
        /// Stroke copied, or null for any other shape.
        /// </summary>
        private static Polygon ConvertToPolygon(Shape shape)
        {
            Polygon polygon;
            if (shape is Polygon)
                polygon = (Polygon)shape;
            else if (shape is Rectangle)
            {
                Rectangle rect = ((Rectangle)shape);
                Rect bounds = new Rect(Canvas.GetLeft(rect), Canvas.GetTop(rect), rect.Width, rect.Height);
                polygon = new Polygon();
                polygon.Fill = rect.Fill;
                polygon.Stroke = rect.Stroke;
                polygon.Points.Add(bounds.TopLeft);
                polygon.Points.Add(bounds.TopRight);
                polygon.Points.Add(bounds.BottomRight);
                polygon.Points.Add(bounds.BottomLeft);
            }
            else
                polygon = null;

            return polygon;
        }

        /// <summary>
        /// StartPoint and EndPoint are the first and last centers mapped into the 0..1 box they
        /// span, so the gradient runs corner to corner of that box. When one span is zero, SafeDiv
        /// puts both points on an edge.
        /// </summary>
        private LinearGradientBrush GetGradientBrush(List<Shape> shapes)
        {
            List<PolygonColor> polygonColors = GetPolygonColors(shapes);

            // Indexing [0] requires at least one four-point Polygon with a solid fill; Simplify
            // checks this before calling.
            PolygonColor polygonFirst = polygonColors[0];
            PolygonColor polygonLast = polygonColors[polygonColors.Count - 1];

            double minX, maxX;
            if (polygonFirst.Center.X < polygonLast.Center.X)
            {
                minX = polygonFirst.Center.X;
                maxX = polygonLast.Center.X;
            }
            else
            {
                minX = polygonLast.Center.X;
                maxX = polygonFirst.Center.X;
            }

            double minY, maxY;
            if (polygonFirst.Center.Y < polygonLast.Center.Y)
            {
                minY = polygonFirst.Center.Y;
                maxY = polygonLast.Center.Y;
            }
            else
            {
                minY = polygonLast.Center.Y;
                maxY = polygonFirst.Center.Y;
            }

            double width = maxX - minX;
            double height = maxY - minY;

            LinearGradientBrush linearGradientBrush = new LinearGradientBrush();
            linearGradientBrush.StartPoint = new Point(SafeDiv(polygonFirst.Center.X - minX, width), SafeDiv(polygonFirst.Center.Y - minY, height));
            linearGradientBrush.EndPoint = new Point(SafeDiv(polygonLast.Center.X - minX, width), SafeDiv(polygonLast.Center.Y - minY, height));

            // Only the larger span drives stop offsets, because zeroing the other makes SafeDiv
            // return 0 for that axis. Example: centers (0,0), (30,5) and (60,10) give width 60 and
            // height 10, so the middle stop's offset is 30/60 = 0.5.
            if (height > width)
                width = 0;
            else
                height = 0;

            foreach (PolygonColor polygonColor in polygonColors)
            {
                GradientStop gs = new GradientStop(polygonColor.Color, SafeDiv(Math.Abs(polygonColor.Center.X - polygonFirst.Center.X), width) + SafeDiv(Math.Abs(polygonColor.Center.Y - polygonFirst.Center.Y), height));
                linearGradientBrush.GradientStops.Add(gs);
            }

            // Drops stops whose colors their neighbours already interpolate, using the default
            // tolerance.
            linearGradientBrush.GradientStops = SimplifyGradientStopsInternal.Simplify(linearGradientBrush.GradientStops);

            return linearGradientBrush;
        }

        /// <summary>
        /// Corner indices wrap around four corners, so 3 (or anything larger) goes to 0.
        /// </summary>
        private int GetNextRectangleCornerIndex(int currentIndex)
        {
            if (currentIndex >= 3)
                return 0;

            return currentIndex + 1;
        }

        /// <summary>
        /// Only Polygons with exactly four points and a SolidColorBrush fill contribute, so the
        /// result may be shorter than shapes or empty.
        /// </summary>
        private List<PolygonColor> GetPolygonColors(List<Shape> shapes)
        {
            Color polygonColor;
            List<PolygonColor> polygonColors = new List<PolygonColor>();
            foreach (Shape s in shapes)
            {
                if (s is Polygon)
                {
                    Polygon polygon = (Polygon)s;
                    if (polygon.Points.Count == 4 && ColorUtils.GetBrushColor(polygon.Fill, out polygonColor))
                        polygonColors.Add(new PolygonColor(polygon.Points, polygonColor));
                }
            }

            return polygonColors;
        }

        /// <summary>
        /// Inverse of the next-corner step: 0 wraps to 3.
        /// </summary>
        private int GetPreviousRectangleCornerIndex(int currentIndex)
        {
            if (currentIndex == 0)
                return 3;

            return currentIndex - 1;
        }

        /// <summary>
        /// Compares every point of the first polygon with every point of the second and records the
        /// first two matches as index pairs. It returns the total match count, counting a point
        /// once for each point it matches. Unmatched outputs stay -1.
        /// </summary>
        private int GetSamePoints(Polygon firstPolygon, Polygon secondPolygon, out int firstIndex1, out int secondIndex1, out int firstIndex2, out int secondIndex2)
        {
            int pointsCount = 0;
            firstIndex1 = -1;
            secondIndex1 = -1;
            firstIndex2 = -1;
            secondIndex2 = -1;

            for (int i = 0; i < firstPolygon.Points.Count; i++)
            {
                Point point1 = firstPolygon.Points[i];
                for (int j = 0; j < secondPolygon.Points.Count; j++)
                    if (PointsEqual(point1, secondPolygon.Points[j]))
                    {
                        if (pointsCount == 0)
                        {
                            firstIndex1 = i;
                            secondIndex1 = j;
                            pointsCount++;
                        }
                        else if (pointsCount == 1)
                        {
                            firstIndex2 = i;
                            secondIndex2 = j;
                            pointsCount++;
                        }
                        else
                            pointsCount++;
                    }
            }

            return pointsCount;
        }

        /// <summary>
        /// Division that returns 0 for a zero divisor, used where a span between centers can be
        /// zero.
        /// </summary>
        private double SafeDiv(double value1, double value2)
        {
            if (value2 == 0)
                return 0;

            return value1 / value2;
        }

        public void Simplify(List<Shape> shapesToSimplify)
        {
            this.Simplify(shapesToSimplify, 0);
        }

        /// <summary>
        /// A merge needs at least three shapes from startIndex, so the scan ends when fewer remain;
        /// otherwise each call inspects one run and recurses forward.
        /// </summary>
        private void Simplify(List<Shape> shapesToSimplify, int startIndex)
        {
            if (startIndex + 2 >= shapesToSimplify.Count)
                return;

            Polygon previousPolygon = ConvertToPolygon(shapesToSimplify[startIndex]);
            Polygon nextPolygon = ConvertToPolygon(shapesToSimplify[startIndex + 1]);
            // A pair containing a shape that is neither Polygon nor Rectangle cannot start a run,
            // so the scan moves on by one shape.
            if (previousPolygon == null || nextPolygon == null)
            {
                this.Simplify(shapesToSimplify, startIndex + 1);
                return;
            }

            int firstLastPoint, firstNextPoint, secondLastPoint, secondNextPoint;
            // Neighbours must share exactly one edge, meaning exactly two equal corners.
            if (GetSamePoints(previousPolygon, nextPolygon, out firstLastPoint, out firstNextPoint, out secondLastPoint, out secondNextPoint) != 2)
            {
                this.Simplify(shapesToSimplify, startIndex + 1);
                return;
            }

            // The first polygon's shared corners must be consecutive, the second's must run the
            // other way, and the four indices must sum to 6. Example: for rectangles side by side
            // left to right, matches (1,0) and (2,3) give firstLastPoint=1, firstNextPoint=0,
            // secondLastPoint=2 and secondNextPoint=3. Here 1 precedes 2, 0 follows 3, and 1+0+2+3
            // = 6.
            if (firstLastPoint != GetPreviousRectangleCornerIndex(secondLastPoint) ||
                firstNextPoint != GetNextRectangleCornerIndex(secondNextPoint) ||
                (firstLastPoint + secondLastPoint + firstNextPoint + secondNextPoint) != 6)
            {
                this.Simplify(shapesToSimplify, startIndex + 1);
                return;
            }

            // shapes holds the working polygons, where converted Rectangles are new objects, while
            // originalShapes holds the elements actually in the panel so they can be removed.
            List<Shape> shapes = new List<Shape>();
            shapes.Add(previousPolygon);
            shapes.Add(nextPolygon);
            List<Shape> originalShapes = new List<Shape>();
            originalShapes.Add(shapesToSimplify[startIndex]);
            originalShapes.Add(shapesToSimplify[startIndex + 1]);
            previousPolygon = nextPolygon;
            // Every later step compares the same corner indices, so the run must keep one
            // direction and one corner order.
            PointCollection lastPoints = previousPolygon.Points;

            int nextIndex = startIndex + 2;
            for (; nextIndex < shapesToSimplify.Count; nextIndex++)
            {
                Shape shape = shapesToSimplify[nextIndex];

                // Shapes that are neither Polygons with at least four points nor Rectangles are
                // skipped without ending the run, and they stay out of both lists.
                if (shape is Polygon && ((Polygon)shape).Points.Count >= 4)
                    nextPolygon = (Polygon)shape;
                else if (shape is Rectangle)
                    nextPolygon = ConvertToPolygon(shape);
                else
                    continue;

                PointCollection nextPoints = nextPolygon.Points;
                // The run ends at the first shape whose corners do not meet the previous one's,
                // leaving nextIndex on that shape, or at Count when the list runs out.
                if (!(PointsEqual(lastPoints[firstLastPoint], nextPoints[firstNextPoint]) &&
                    PointsEqual(lastPoints[secondLastPoint], nextPoints[secondNextPoint])))
                    break;

                shapes.Add(nextPolygon);
                originalShapes.Add(shape);
                previousPolygon = nextPolygon;
                lastPoints = previousPolygon.Points;
            }

            // Merges only runs of three or more pieces, at least one of which is a four-point
            // Polygon with a solid fill for the gradient.
            if (shapes.Count >= 3 && GetPolygonColors(shapes).Count > 0)
            {
                // The outline takes three corners of the first piece from secondLastPoint onward,
                // then each later piece's corner after firstNextPoint going forward, then two more
                // corners of the last piece, then each later piece's corner before secondNextPoint
                // coming back. In the left-to-right example this runs across the top-right corners
                // and returns along the bottom corners.
                PointCollection points = new PointCollection();
                nextPolygon = shapes[0] as Polygon;
                PointCollection nextPoints = nextPolygon.Points;
                int nextPoint = secondLastPoint;
                for (int j = 0; j < 3; j++)
                {
                    points.Add(nextPoints[nextPoint]);
                    nextPoint = GetNextRectangleCornerIndex(nextPoint);
                }

                firstNextPoint = GetNextRectangleCornerIndex(firstNextPoint);
                for (int j = 1; j < shapes.Count; j++)
                {
                    nextPolygon = shapes[j] as Polygon;
                    if (nextPolygon != null)
                        points.Add(nextPolygon.Points[firstNextPoint]);
                }

                firstNextPoint = GetNextRectangleCornerIndex(firstNextPoint);
                points.Add(nextPolygon.Points[firstNextPoint]);
                firstNextPoint = GetNextRectangleCornerIndex(firstNextPoint);
                points.Add(nextPolygon.Points[firstNextPoint]);

                secondNextPoint = GetPreviousRectangleCornerIndex(secondNextPoint);
                for (int j = shapes.Count - 1; j > 0; j--)
                {
                    nextPolygon = shapes[j] as Polygon;
                    if (nextPolygon != null)
                        points.Add(nextPolygon.Points[secondNextPoint]);
                }

                // Removes the middle points of straight horizontal or vertical stretches, so an
                // axis-aligned run can shrink to four corners.
                points = SimplifyPointCollection(points);

                // GetRectangle returns Rect.Empty unless the outline is four axis-aligned points;
                // otherwise a Canvas-positioned Rectangle is emitted.
                Rect rectangle = ShapeUtils.GetRectangle(points);
                Shape resultShape;
                if(rectangle.IsEmpty)
                    resultShape = new Polygon() { Points = points };
                else
                {
                    Rectangle rect = new Rectangle();
                    Canvas.SetLeft(rect, rectangle.X);
                    Canvas.SetTop(rect, rectangle.Y);
                    rect.Width = rectangle.Width;
                    rect.Height = rectangle.Height;
                    resultShape = rect;
                }

                resultShape.Fill = GetGradientBrush(shapes);

                // The merged shape goes in at the first original's index, pushing that original
                // one place down, and then every original is removed. Without a Panel parent the
                // visual tree is left unchanged.
                Panel parentPanel = shapesToSimplify[startIndex].Parent as Panel;
                if (parentPanel != null)
                {
                    int itemIndex = GetElementPosition(shapesToSimplify[startIndex], parentPanel);
                    parentPanel.Children.Insert(itemIndex, resultShape);
                    foreach (Shape s in originalShapes)
                        parentPanel.Children.Remove(s);
                }
            }

            // Scanning resumes at the shape that broke the run, which may itself start a new run.
            if (nextIndex + 2 < shapesToSimplify.Count)
                this.Simplify(shapesToSimplify, nextIndex);
        }

        /// <summary>
        /// Slides a window over the previous two input points. When the current point shares X or Y
        /// exactly with both, it overwrites the last kept point instead of being appended, so
        /// straight stretches keep only their ends. At least two points are required.
        /// </summary>
        private static PointCollection SimplifyPointCollection(PointCollection originalPointCollection)
        {
            double beforebeforePointX, beforebeforePointY, beforePointX, beforePointY;
            beforebeforePointX = originalPointCollection[0].X;
            beforebeforePointY = originalPointCollection[0].Y;
            beforePointX = originalPointCollection[1].X;
            beforePointY = originalPointCollection[1].Y;

            PointCollection result = new PointCollection();
            result.Add(originalPointCollection[0]);
            result.Add(originalPointCollection[1]);

            double pointX, pointY;
            int resultLastIndex = 1;
            for (int i = 2; i < originalPointCollection.Count; i++)
            {
                pointX = originalPointCollection[i].X;
                pointY = originalPointCollection[i].Y;
                Point currentPoint = new Point(pointX, pointY);
                if ((beforebeforePointX == beforePointX && beforePointX == pointX) ||
                    (beforebeforePointY == beforePointY && beforePointY == pointY))
                    result[resultLastIndex] = currentPoint;
                else
                {
                    result.Add(currentPoint);
                    resultLastIndex++;
                }

                beforebeforePointX = beforePointX;
                beforebeforePointY = beforePointY;
                beforePointX = pointX;
                beforePointY = pointY;
            }

            // Checks the wrap-around: if the last, first and second kept points are aligned, the
            // first is dropped.
            beforebeforePointX = result[result.Count - 1].X;
            beforebeforePointY = result[result.Count - 1].Y;
            beforePointX = result[0].X;
            beforePointY = result[0].Y;
            pointX = result[1].X;
            pointY = result[1].Y;
            if ((beforebeforePointX == beforePointX && beforePointX == pointX) ||
                   (beforebeforePointY == beforePointY && beforePointY == pointY))
                result.RemoveAt(0);

            // Then checks the second-last and last points against the point held from result[1],
            // dropping the last point when aligned.
            beforePointX = beforebeforePointX;
            beforePointY = beforebeforePointY;
            beforebeforePointX = result[result.Count - 2].X;
            beforebeforePointY = result[result.Count - 2].Y;
            if ((beforebeforePointX == beforePointX && beforePointX == pointX) ||
                   (beforebeforePointY == beforePointY && beforePointY == pointY))
                result.RemoveAt(result.Count - 1);

            return result;
        }
    }
}
