/*
 * Holds the drawing state used while replaying metafile records and converts logical coordinates
 * into output coordinates. The mapping inputs are plain properties: window and viewport extents
 * and origins, metafile bounds, custom size, unit factor, world transform and the resize flag.
 * ComputeScaleFactors folds them into cached factors and offsets that PointToDevice,
 * RectangleToDevice, ValueToDevice and AdjustScaleY read. It must therefore run after any of those
 * inputs changes, and only the WorldTransform setter calls it by itself. The class also collects
 * path figures between BeginPath and EndPath or AbortPath, and keeps objects in a table keyed by
 * index.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using DevExpress.XamlTools.Common;
using static DevExpress.XamlTools.Common.GdiWrapper;

namespace DevExpress.XamlTools.Metafile
{
    internal class Context : ICloneable
    {
        /// <summary>
        /// Stored already converted, using the scale factors that are current when StrokeMiterLimit
        /// is set.
        /// </summary>
        double _strokeMiterLimit;
        /// <summary>
        /// True only when both final scale factors are exactly 1, which lets PointToDevice skip the
        /// multiplication.
        /// </summary>
        bool _isScaleFactorOne;
        /// <summary>
        /// Final per-axis scale set by ComputeScaleFactors; a negative value marks an inverted axis
        /// for IsXAxisInverted and IsYAxisInverted.
        /// </summary>
        double _scaleXFactor;
        double _scaleYFactor;
        /// <summary>
        /// Custom-size scale times UnitsConvertionScaleFactor, without the viewport-to-window
        /// ratio; used for origins, bounds and world translations.
        /// </summary>
        double _unitsAndCustomSizeScaleX;
        double _unitsAndCustomSizeScaleY;
        bool _isViewportOriginSet;
        /// <summary>
        /// Viewport origin times the unit/custom-size factor; PointToDevice adds it as its last
        /// step.
        /// </summary>
        double _viewportOriginXDevice;
        double _viewportOriginYDevice;
        bool _isBoundsOffsetSet;
        /// <summary>
        /// Metafile bounds origin times the unit/custom-size factor; PointToDevice subtracts it so
        /// the bounds' top-left moves toward zero.
        /// </summary>
        double _boundsXDevice;
        double _boundsYDevice;
        /// <summary>
        /// Cached from WindowOrigin by ComputeScaleFactors, not by the WindowOrigin setter.
        /// </summary>
        bool _isWindowOriginSet;
        /// <summary>
        /// Kept in step with _worldTransform by the constructor and the WorldTransform setter, so
        /// PointToDevice can skip the matrix math.
        /// </summary>
        bool _isWorldTransformIdentity;
        XFORM _worldTransform;
        Dictionary<int, object> _objectsTable;

        public Color BackColor { get; set; }

        public int BackgroundMixMode { get; set; }

        public BackModes BackMode { get; set; }

        public string ClippingPath { get; set; }

        public Brush CurrentBrush { get; set; }

        public Font CurrentFont { get; set; }

        /// <summary>
        /// Receives segments from AddSegment; null until StartNewPathFigure runs inside a begun
        /// path, and reset by BeginPath and AbortPath.
        /// </summary>
        public PathFigure CurrentPathFigure { get; private set; }

        public Pen CurrentPen { get; set; }

        public Point CurrentPoint { get; set; }

        /// <summary>
        /// Ratio of CustomMetafileSize to MetafileBounds, recomputed by ComputeScaleFactors; 1 when
        /// no custom size is set.
        /// </summary>
        public double CustomMetafileScaleX { get; private set; }

        public double CustomMetafileScaleY { get; private set; }
        /// <summary>
        /// Desired size of the control to show metafile in.
        ///     Defalt is empty
        /// </summary>
        public Size CustomMetafileSize { get; set; }

        public DrawModes DrawMode { get; set; }

        public bool IsInPathMode { get; set; }

        public bool IsViewPortExtentSet { get; set; }

        public bool IsWindowExtentSet { get; set; }

        /// <summary>
        /// Used to resize the wmf if the resolution of wmf is low
        /// </summary>
        public bool IsWmfResizedForBetterResolution { get; set; }

        /// <summary>
        /// Returns true if x-axis is inverted
        /// </summary>
        public bool IsXAxisInverted
        {
            // A viewport extent of -500 against a window extent of 1000 gives a negative factor;
            // the result is stale until ComputeScaleFactors runs after the extents change.
            get { return _scaleXFactor < 0; }
        }

        /// <summary>
        /// Returns true if y-axis is inverted
        /// </summary>
        public bool IsYAxisInverted
        {
            get { return _scaleYFactor < 0; }
        }

        public int MapMode { get; set; }

        /// <summary>
        /// Logical bounds of the current metafile..
        /// </summary>
        public Rect MetafileBounds { get; set; }

        public double MinStrokeThickness { get; set; }

        /// <summary>
        /// Created by BeginPath, kept after EndPath so the finished figures can be read, and set to
        /// null by AbortPath.
        /// </summary>
        public PathFigureCollection PathFigures { get; private set; }

        public double PatternDensity { get; set; }


        public PolyFillMode PolyFillMode { get; set; }

        public double StrokeMiterLimit
        {
            get { return _strokeMiterLimit; }
            // Conversion happens once, at assignment, so a later change of scale does not update a
            // limit that is already stored.
            set { _strokeMiterLimit = ValueToDevice(value); }
        }

        public int TextAlign { get; set; }

        public Color TextColor { get; set; }

        public double UnitsConvertionScaleFactor { get; set; }

        public double ViewPortExtentX { get; set; }

        public double ViewPortExtentY { get; set; }

        public Point ViewPortOrigin { get; set; }

        /// <summary>
        /// Virtual coordinates.
        /// </summary>
        public double WindowExtentX { get; set; }

        /// <summary>
        /// Virtual coordinates.
        /// </summary>
        public double WindowExtentY { get; set; }

        public Point WindowOrigin { get; set; }

        public XFORM WorldTransform
        {
            get { return _worldTransform; }
            set
            {
                _worldTransform = value;
                // Exact comparisons: any nonzero translation or non-unit diagonal turns off the
                // identity shortcut.
                _isWorldTransformIdentity = value.eDx == 0 && value.eDy == 0 && value.eM11 == 1 && value.eM12 == 0 && value.eM21 == 0 && value.eM22 == 1;
                ComputeScaleFactors();
            }
        }

        /// <summary>
        /// The cached offsets and flags keep their zero/false defaults until ComputeScaleFactors
        /// first runs.
        /// </summary>
        public Context()
        {
            _scaleXFactor = _scaleYFactor = 1.0;
            _worldTransform = new XFORM { eDx = 0, eDy = 0, eM11 = 1, eM12 = 0, eM21 = 0, eM22 = 1 };
            _isWorldTransformIdentity = true;
            CustomMetafileSize = Size.Empty;
            CustomMetafileScaleX = CustomMetafileScaleY = 1;
            UnitsConvertionScaleFactor = 1;
            PatternDensity = -1;
            TextColor = Colors.Black;
            BackColor = Colors.White;
            CurrentBrush = new Brush();
            BackgroundMixMode = 2;
            ClippingPath = "";
            PolyFillMode = PolyFillMode.Winding;
            _objectsTable = new Dictionary<int, object>();
        }

        public void AbortPath()
        {
            CurrentPathFigure = null;
            PathFigures = null;
            IsInPathMode = false;
        }

        public void AddObject(int objectIndex, object objectToAdd)
        {
            // Dictionary.Add throws ArgumentException for an index already in use, so an index
            // must be deleted before it is reused.
            _objectsTable.Add(objectIndex, objectToAdd);
        }

        public void AddSegment(PathSegment segment)
        {
            // Segments that arrive before any figure exists are dropped silently.
            if (CurrentPathFigure != null)
            {
                CurrentPathFigure.Segments.Add(segment);
            }
        }

        /// <summary>
        /// Scales a length by the average of the X and Y unit/custom-size factors; factors 0.5 and
        /// 0.25 turn 8 into 8 * 0.75 / 2 = 3.
        /// </summary>
        public double AdjustDeviceUnits(double originalValue)
        {
            double result = originalValue * (_unitsAndCustomSizeScaleX + _unitsAndCustomSizeScaleY) / 2;
            if (IsWmfResizedForBetterResolution)
                result /= 10;
            return result;
        }
        /// <summary>
        /// Moves the bounds origin to zero and then applies only the unit/custom-size factors; with
        /// bounds X 100 and factor 0.5, X 300 becomes 100.
        /// </summary>
        public void AdjustDeviceUnits(ref Point point)
        {
            point.X = (point.X - MetafileBounds.X) * _unitsAndCustomSizeScaleX;
            point.Y = (point.Y - MetafileBounds.Y) * _unitsAndCustomSizeScaleY;
            if (IsWmfResizedForBetterResolution)
            {
                point.X /= 10;
                point.Y /= 10;
            }
        }

        public void AdjustDeviceUnits(ref Rect rect)
        {
            rect.X = (rect.X - MetafileBounds.X) * _unitsAndCustomSizeScaleX;
            rect.Y = (rect.Y - MetafileBounds.Y) * _unitsAndCustomSizeScaleY;
            rect.Width *= _unitsAndCustomSizeScaleX;
            rect.Height *= _unitsAndCustomSizeScaleY;
            if (IsWmfResizedForBetterResolution)
            {
                rect.X /= 10;
                rect.Y /= 10;
                rect.Width /= 10;
                rect.Height /= 10;
            }
        }

        /// <summary>
        /// Uses the magnitude only, so a length stays positive when the Y axis is inverted.
        /// </summary>
        public double AdjustScaleY(double valueToAdjust)
        {
            return valueToAdjust * Math.Abs(_scaleYFactor);
        }

        public void BeginPath()
        {
            PathFigures = new PathFigureCollection();
            CurrentPathFigure = null;
            IsInPathMode = true;
        }

        /// <summary>
        /// With CustomMetafileSize 200x100, MetafileBounds 400x400 and unit factor 1, the custom
        /// scales are 0.5 and 0.25. A window extent of 1000 with a viewport extent of 500 on X then
        /// gives _scaleXFactor = 0.5 * 0.5 = 0.25.
        /// </summary>
        public void ComputeScaleFactors()
        {
            if (CustomMetafileSize.IsEmpty == false)
            {
                // A zero bounds width uses the custom width itself as the scale, which avoids
                // dividing by zero.
                CustomMetafileScaleX = MetafileBounds.Width != 0 ? CustomMetafileSize.Width / MetafileBounds.Width : CustomMetafileSize.Width;
                CustomMetafileScaleY = MetafileBounds.Height != 0 ? CustomMetafileSize.Height / MetafileBounds.Height : CustomMetafileSize.Height;
            }
            else
            {
                CustomMetafileScaleX = CustomMetafileScaleY = 1;
            }

            _unitsAndCustomSizeScaleX = CustomMetafileScaleX * UnitsConvertionScaleFactor;
            _unitsAndCustomSizeScaleY = CustomMetafileScaleY * UnitsConvertionScaleFactor;

            _scaleXFactor = WindowExtentX != 0 ? (ViewPortExtentX / WindowExtentX) * _unitsAndCustomSizeScaleX : _unitsAndCustomSizeScaleX;
            _scaleYFactor = WindowExtentY != 0 ? (ViewPortExtentY / WindowExtentY) * _unitsAndCustomSizeScaleY : _unitsAndCustomSizeScaleY;
            // A zero viewport extent would otherwise give a zero scale and collapse every point
            // onto one line, so the code falls back to the unit factor.
            if (double.IsNaN(_scaleXFactor) || _scaleXFactor == 0)
                _scaleXFactor = _unitsAndCustomSizeScaleX;
            if (double.IsNaN(_scaleYFactor) || _scaleYFactor == 0)
                _scaleYFactor = _unitsAndCustomSizeScaleY;

            // Divides the final factors by 10 here, matching the division by 10 in the
            // AdjustDeviceUnits overloads.
            if (IsWmfResizedForBetterResolution)
            {
                _scaleXFactor /= 10;
                _scaleYFactor /= 10;
            }

            if (_scaleXFactor == 1 && _scaleYFactor == 1)
                _isScaleFactorOne = true;
            else
                _isScaleFactorOne = false;

            // Origins and bounds are scaled only by the unit/custom-size factor, not by the
            // viewport-to-window ratio.
            _viewportOriginXDevice = ViewPortOrigin.X != 0 ? ViewPortOrigin.X * _unitsAndCustomSizeScaleX : 0;
            _viewportOriginYDevice = ViewPortOrigin.Y != 0 ? ViewPortOrigin.Y * _unitsAndCustomSizeScaleY : 0;
            if (_viewportOriginXDevice == 0 && _viewportOriginYDevice == 0)
                _isViewportOriginSet = false;
            else
                _isViewportOriginSet = true;

            _boundsXDevice = MetafileBounds.X != 0 ? MetafileBounds.X * _unitsAndCustomSizeScaleX : 0;
            _boundsYDevice = MetafileBounds.Y != 0 ? MetafileBounds.Y * _unitsAndCustomSizeScaleY : 0;
            if (_boundsXDevice == 0 && _boundsYDevice == 0)
                _isBoundsOffsetSet = false;
            else
                _isBoundsOffsetSet = true;

            if ((WindowOrigin.X != 0) || (WindowOrigin.Y != 0))
                _isWindowOriginSet = true;
            else _isWindowOriginSet = false;
        }


        public void DeleteObject(int objectIndex)
        {
            // Removing an index that is not in the table does nothing.
            _objectsTable.Remove(objectIndex);
        }

        public void EndPath()
        {
            IsInPathMode = false;
        }

        public object GetObject(int objectIndex)
        {
            // Returns null for an index that was never added or was deleted.
            object result = null;
            _objectsTable.TryGetValue(objectIndex, out result);
            return result;
        }

        public void MoveTo(double x, double y)
        {
            // While in path mode the current point stays unchanged.
            if (IsInPathMode)
                return;
            CurrentPoint = new Point(x, y);
        }

        public Point PointToDevice(System.Drawing.PointF point)
        {
            return PointToDevice(new Point(point.X, point.Y));
        }

        /// <summary>
        /// Subtract the window origin, apply the world matrix, multiply by the final scale,
        /// subtract the bounds offset, then add the viewport offset. With identity transform,
        /// WindowOrigin (10,10), scale 2, bounds origin (5,0) and unit factor 1, the point (30,50)
        /// becomes (20,40), then (40,80), then (35,80).
        /// </summary>
        public Point PointToDevice(Point point)
        {
            double newX, newY;
            if (_isWindowOriginSet)
            {
                newX = point.X - WindowOrigin.X;
                newY = point.Y - WindowOrigin.Y;
            }
            else
            {
                newX = point.X;
                newY = point.Y;
            }

            if (_isWorldTransformIdentity == false)
            {
                double previousX = newX;
                double previousY = newY;

                newX = _worldTransform.eM11 * previousX + previousY * _worldTransform.eM21;
                newY = _worldTransform.eM12 * previousX + previousY * _worldTransform.eM22;
                // The translation is scaled only by the unit/custom-size factor, while the linear
                // part gets the full factors below.
                newX += _worldTransform.eDx * _unitsAndCustomSizeScaleX;
                newY += _worldTransform.eDy * _unitsAndCustomSizeScaleY;
            }

            if (_isScaleFactorOne == false)
            {
                newX = newX * _scaleXFactor;
                newY = newY * _scaleYFactor;
            }

            if (_isBoundsOffsetSet)
            {
                newX -= _boundsXDevice;
                newY -= _boundsYDevice;
            }

            if (_isViewportOriginSet)
            {
                newX += _viewportOriginXDevice;
                newY += _viewportOriginYDevice;
            }

            return new Point(newX, newY);
        }

        public Rect RectangleToDevice(Rect logicalRectangle)
        {
            Point logicalTopLeft = new Point(logicalRectangle.X, logicalRectangle.Y);
            Point logicalBottomRight = new Point(logicalRectangle.X + logicalRectangle.Width, logicalRectangle.Y + logicalRectangle.Height);

            Point deviceTopLeft = PointToDevice(logicalTopLeft);
            Point deviceBottomRight = PointToDevice(logicalBottomRight);

            double deviceWidth = deviceBottomRight.X - deviceTopLeft.X;
            double deviceHeight = deviceBottomRight.Y - deviceTopLeft.Y;
            // An inverted axis puts the second corner before the first. With a Y scale of -1, Y 0
            // and height 10 give corners 0 and -10, so the result has Y -10 and height 10.
            if (deviceWidth < 0)
            {
                deviceTopLeft.X += deviceWidth;
                deviceWidth = -deviceWidth;
            }

            if (deviceHeight < 0)
            {
                deviceTopLeft.Y += deviceHeight;
                deviceHeight = -deviceHeight;
            }

            return new Rect(deviceTopLeft.X, deviceTopLeft.Y, deviceWidth, deviceHeight);
        }

        public PathFigure StartNewPathFigure(Point startPosition)
        {
            // Outside a begun path no figure is created, and the returned CurrentPathFigure is
            // null.
            if (PathFigures != null)
            {
                CurrentPathFigure = new PathFigure();
                CurrentPathFigure.StartPoint = startPosition;
                PathFigures.Add(CurrentPathFigure);
            }
            return CurrentPathFigure;
        }

        public double ValueToDevice(double localValue)
        {
            // Averages the two scale factors weighted by the matrix diagonal; scales 2 and 4 with
            // the identity matrix turn 1 into 3.
            return localValue * (_scaleXFactor * _worldTransform.eM11 + _scaleYFactor * _worldTransform.eM22) / 2f;
        }
        public object Clone()
        {
            // MemberwiseClone is shallow: the clone shares the object table, the PathFigures
            // collection and the current figure with the original.
            return MemberwiseClone();
        }
    }
}
