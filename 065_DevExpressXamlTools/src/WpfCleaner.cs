/*
 * Merges adjacent Path elements in a Viewbox's root canvas when their geometry is identical and
 * one supplies the stroke while the other supplies the fill. The earlier path is kept and the
 * later one removed. The geometry comparison walks figures and segments in order, comparing start
 * points and the points of Bezier, line and polyline segments. Any other segment type, any
 * non-Path element or any non-PathGeometry data makes two paths count as different.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace DevExpress.XamlTools {
    public class WpfCleaner {
        static bool BezierSegmentsAreIdentical(PathSegment thisSegment, PathSegment previousSegment) {
            var thisBezier = (BezierSegment)thisSegment;
            var previousBezier = (BezierSegment)previousSegment;
            return thisBezier.Point1 == previousBezier.Point1 && thisBezier.Point2 == previousBezier.Point2 && thisBezier.Point3 == previousBezier.Point3;
        }

        static bool FiguresAreIdentical(PathFigure thisFigure, PathFigure previousFigure) {
            if(thisFigure.StartPoint != previousFigure.StartPoint)
                return false;
            return SegmentCollectionsAreIdentical(thisFigure.Segments, previousFigure.Segments);
        }
        static bool LineSegmentsAreIdentical(PathSegment thisSegment, PathSegment previousSegment) {
            var thisLine = (LineSegment)thisSegment;
            var previousLine = (LineSegment)previousSegment;
            return thisLine.Point == previousLine.Point;
        }
        static bool PathsAreIdentical(Path thisPath, Path previousPath) {
            // A null path here means the canvas child was not a Path.
            if(thisPath == null || previousPath == null)
                return false;
            var thisGeometry = (thisPath.Data as PathGeometry);
            var previousGeometry = (previousPath.Data as PathGeometry);
            if(thisGeometry == null || previousGeometry == null)
                return false;
            var thisFigures = thisGeometry.Figures;
            var previousFigures = previousGeometry.Figures;
            // Figure counts must match before the figures are compared pairwise by index.
            if(thisFigures.Count != previousFigures.Count)
                return false;
            for(int i = 0; i < thisFigures.Count; i++) {
                PathFigure thisFigure = thisFigures[i];
                PathFigure previousFigure = previousFigures[i];
                if(!FiguresAreIdentical(thisFigure, previousFigure))
                    return false;
                }
            return true;
        }
        static bool PolyLineSegmentsAreIdentical(PathSegment thisSegment, PathSegment previousSegment) {
            var thisPolyLine = (PolyLineSegment)thisSegment;
            var previousPolyLine = (PolyLineSegment)previousSegment;
            var thisPoints = thisPolyLine.Points;
            var previousPoints = previousPolyLine.Points;
            if(thisPoints.Count != previousPoints.Count)
                return false;
            for(int i = 0; i < thisPoints.Count; i++) {
                if(thisPoints[i] != previousPoints[i])
                    return false;
                }
            return true;
        }
        static bool SegmentsAreIdentical(PathSegment thisSegment, PathSegment previousSegment) {
            // The exact type match comes first so the casts in the typed comparers cannot fail.
            // Segments of any type other than BezierSegment, LineSegment or PolyLineSegment are
            // never treated as identical.
            if(thisSegment.GetType() != previousSegment.GetType())
                return false;
            if(thisSegment is BezierSegment) {
                return BezierSegmentsAreIdentical(thisSegment, previousSegment);
            } else if(thisSegment is LineSegment) {
                return LineSegmentsAreIdentical(thisSegment, previousSegment);
            } else if(thisSegment is PolyLineSegment) {
                return PolyLineSegmentsAreIdentical(thisSegment, previousSegment);
            }
            return false;
        }
        static bool SegmentCollectionsAreIdentical(PathSegmentCollection theseSegments, PathSegmentCollection previousSegments) {
            if(theseSegments.Count != previousSegments.Count)
                return false;
            for(int i = 0; i < theseSegments.Count; i++) {
                PathSegment thisSegment = theseSegments[i];
                PathSegment previousSegment = previousSegments[i];
                if(!SegmentsAreIdentical(thisSegment, previousSegment))
                    return false;
                }
            return true;
        }
        /// <summary>
        /// Only direct children of a Canvas that is the Viewbox's child are examined; a Viewbox
        /// whose child is not a Canvas is left unchanged.
        /// </summary>
        public static void CleanUpDuplication(Viewbox viewbox) {
            var mainCanvas = viewbox.Child as Canvas;
            if(mainCanvas == null) return;
            var shapes = mainCanvas.Children;
            // Walks from the last child down to index 1, comparing each child with the one before
            // it. Going backwards keeps RemoveAt from shifting children not yet visited, and a
            // merged path is then compared with its own predecessor.
            for(int curShapeIndex = shapes.Count - 1; curShapeIndex >= 1; curShapeIndex--) {
                var thisPath = shapes[curShapeIndex] as Path;
                var previousPath = shapes[curShapeIndex - 1] as Path;
                if(PathsAreIdentical(thisPath, previousPath)) {
                    // Operator precedence makes this "exactly one has a stroke" and "exactly one
                    // has a fill". A fill-only path followed by a stroke-only copy merges into one
                    // path with both. A path with both followed by a bare copy just drops the
                    // copy.
                    if(thisPath.Stroke == null ^ previousPath.Stroke == null && thisPath.Fill == null ^ previousPath.Fill == null) {
                        if(previousPath.Stroke == null) {
                            previousPath.Stroke = thisPath.Stroke;
                            previousPath.StrokeThickness = thisPath.StrokeThickness;
                            previousPath.StrokeMiterLimit = thisPath.StrokeMiterLimit;
                            // Dash, cap and join values are copied only when they differ from the
                            // WPF defaults, so the earlier path keeps its own values otherwise.
                            if(thisPath.StrokeDashArray.Count > 0) previousPath.StrokeDashArray = thisPath.StrokeDashArray;
                            if(thisPath.StrokeDashCap != PenLineCap.Flat) previousPath.StrokeDashCap = thisPath.StrokeDashCap;
                            if(thisPath.StrokeDashOffset != 0) previousPath.StrokeDashOffset = thisPath.StrokeDashOffset;
                            if(thisPath.StrokeEndLineCap != PenLineCap.Flat) previousPath.StrokeEndLineCap = thisPath.StrokeEndLineCap;
                            if(thisPath.StrokeLineJoin != PenLineJoin.Miter) previousPath.StrokeLineJoin = thisPath.StrokeLineJoin;
                            if(thisPath.StrokeStartLineCap != PenLineCap.Flat) previousPath.StrokeStartLineCap = thisPath.StrokeStartLineCap;

                        }
                        if(previousPath.Fill == null) {
                            previousPath.Fill = thisPath.Fill;
                        }
                        // The later path is removed once its stroke or fill has been moved onto
                        // the earlier path.
                        shapes.RemoveAt(curShapeIndex);
                        }
                    }
                }
        }
    }
}
