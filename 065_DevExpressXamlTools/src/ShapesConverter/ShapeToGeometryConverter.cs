/*
 * Turns a WPF Canvas tree of shapes, text blocks and images into a single DrawingImage inside an
 * Image, so the vector content can be used as one drawing. Convert sets up per-run state.
 * ProcessCanvas then walks the children in order, recursing into nested canvases as nested
 * DrawingGroups and sending each shape type to a Process method that builds its Geometry and hands
 * it to CreateNewGeometryDrawing. That method chooses the pen and brush, may merge the shape into
 * an earlier GeometryDrawing with the same pen and brush, and records how often each pen and solid
 * colour is used. Names from OriginalObjectNames are carried over to the new drawings, and
 * progress is raised per converted element when a ProgressChanged handler is attached.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using DevExpress.XamlTools.Common.ReaderWmf;
using DevExpress.XamlTools.ShapesConverter;
using DevExpress.XamlTools.Utilities;
using System.ComponentModel;

namespace DevExpress.XamlTools.ShapesConverter {
    /// <summary>
    /// One instance keeps its pen pool and colour tallies across Convert calls until Reset, so
    /// several canvases converted in a row share pens.
    /// </summary>
    internal class ShapeToGeometryConverter {
        /// <summary>
        /// Key under which the transparent size-preserving rectangle is registered in NamedObjects
        /// and NewObjectNames.
        /// </summary>
        const string SIZE_PRESERVER_NAME = "__SizePreserverRectangle";
        Image _rootImage;
        /// <summary>
        /// Last GeometryDrawing created in the canvas being processed; in sequential combining,
        /// following shapes with a matching pen and brush are appended to its GeometryGroup. It is
        /// cleared on entering and after leaving each canvas, so merging never crosses a canvas
        /// boundary.
        /// </summary>
        GeometryDrawing _previousGeometryDrawing;
        /// <summary>
        /// Maps a SimplePen built from a solid stroke colour, thickness, caps, join and miter limit
        /// to the Pen created for it, so shapes with the same stroke settings share one Pen
        /// instance.
        /// </summary>
        readonly Dictionary<SimplePen, Pen> _simplePens;
        /// <summary>
        /// Use count per Pen; it is read when a pooled pen is found again and written back after
        /// each shape that is not merged.
        /// </summary>
        public Dictionary<Pen, int> _usedPens;
        /// <summary>
        /// Use count per solid colour, fed by the strokes and fills of fully opaque shapes.
        /// </summary>
        public Dictionary<Color, int> _usedSolidColorBrushes;
        /// <summary>
        /// Every GeometryDrawing created while CombineMatchingStyleElementsIntoOneGeometry is on;
        /// Convert only allocates it under that setting.
        /// </summary>
        public List<GeometryDrawing> _allGeometries;
        /// <summary>
        /// Name to drawing map filled during conversion; it is cleared at the start of each
        /// Convert, and Dictionary.Add throws if the same name is registered twice.
        /// </summary>
        public Dictionary<string, object> NamedObjects;
        /// <summary>
        /// Reverse of NamedObjects, mapping each new drawing to its name; recreated on every
        /// Convert.
        /// </summary>
        public Dictionary<object, string> NewObjectNames;
        /// <summary>
        /// Set by the caller to map source shapes to names; when null, no names are transferred.
        /// </summary>
        public Dictionary<object, string> OriginalObjectNames;
        /// <summary>
        /// Log of child elements ProcessCanvas could not convert, one line each with type name and
        /// XAML; reset at the start of Convert.
        /// </summary>
        public string MessagesText;
        /// <summary>
        /// Divisor for progress percentages; only set when a handler is attached at the moment
        /// Convert starts.
        /// </summary>
        int _elementsCount;
        int _currentConvertedElementIndex;
        int _lastReportedProgress;

        #region public ctors
        /// <summary>
        /// Settings stay null with this constructor, and Convert reads them right away, so Settings
        /// must be assigned before converting.
        /// </summary>
        public ShapeToGeometryConverter() {
            _simplePens = new Dictionary<SimplePen, Pen>();
            _usedPens = new Dictionary<Pen, int>();
            _usedSolidColorBrushes = new Dictionary<Color, int>();
        }
        public ShapeToGeometryConverter(GeometrySettings geometrySettings)
            : this() {
            _geometrySettings = geometrySettings;
        }
        #endregion
        #region public properties
        GeometrySettings _geometrySettings;
        public GeometrySettings Settings {
            get { return _geometrySettings; }
            set { _geometrySettings = value; }
        }
        #endregion

        #region public events
        /// <summary>
        /// Raised with a whole percentage each time the integer progress value changes.
        /// </summary>
        public event ProgressChangedEventHandler ProgressChanged;
        #endregion
        #region public functions
        /// <summary>
        /// Returns null without creating anything when the canvas is null, empty or not visible;
        /// otherwise the Image always has Stretch.Uniform and a DrawingImage source built from the
        /// canvas.
        /// </summary>
        public Image Convert(Canvas rootCanvas, bool preserveRootCanvasSize) {
            DrawingImage drawingImage = null;
            if(rootCanvas == null || rootCanvas.Children.Count == 0 || rootCanvas.Visibility != Visibility.Visible)
                return null;
            // Counting is skipped when nobody listens, because ReportNextElementConverted does
            // nothing without a handler.
            if(ProgressChanged != null) {
                _elementsCount = CanvasUtils.CountChildren(rootCanvas);
                _currentConvertedElementIndex = 0;
            }
            MessagesText = "";
            _rootImage = new Image();
            _rootImage.Stretch = Stretch.Uniform;
            // Matching-style combining searches this list, so it is recreated per run and drawings
            // from an earlier canvas are never reused.
            if(_geometrySettings.CombineMatchingStyleElementsIntoOneGeometry)
                _allGeometries = new List<GeometryDrawing>();
            if(NamedObjects == null)
                NamedObjects = new Dictionary<string, object>();
            else
                NamedObjects.Clear();
            NewObjectNames = new Dictionary<object, string>();
            if(rootCanvas != null && rootCanvas.Children.Count > 0) {
                drawingImage = new DrawingImage();
                DrawingGroup drawingGroup;
                // When the root's own size is ignored, size preservation and the root transform
                // are switched off, and if the first child is itself a Canvas that child becomes
                // the root, so siblings after it are not converted.
                if(_geometrySettings.IgnoreRootElementSize) {
                    preserveRootCanvasSize = false;
                    // if we use lazy HTML elements rendering there are another user-defined canvas 
                    var asCanvas = rootCanvas.Children[0] as Canvas;
                    if(asCanvas != null)
                        rootCanvas = asCanvas;
                }
                // The root canvas's transform and Canvas position are applied only when its size
                // matters.
                bool processCanvasTransform = !_geometrySettings.IgnoreRootElementSize;
                drawingGroup = ProcessCanvas(rootCanvas, processCanvasTransform);

                // A zero-thickness transparent outline from 0,0 to the canvas Width and Height
                // widens the drawing's bounds to the whole canvas, so empty margins survive
                // Uniform stretching, and inserting at index 0 keeps it beneath everything.
                // Example: a 100x50 canvas holding one 10x10 shape at 40,20 keeps its 100x50 shape
                // instead of shrinking to the square.
                if (preserveRootCanvasSize) {
                    // add the transparent size rectangle if the size is to be preserved:
                    RectangleGeometry rectGeo = new RectangleGeometry(new Rect(0, 0, rootCanvas.Width, rootCanvas.Height));
                    GeometryDrawing rect = new GeometryDrawing() {
                        Pen = new Pen(Brushes.Transparent, 0.0),
                        Geometry = rectGeo
                    };
                    // Registered after all shapes, so a source shape already mapped to this name
                    // makes Add throw.
                    NamedObjects.Add(SIZE_PRESERVER_NAME, rect);
                    NewObjectNames.Add(rect, SIZE_PRESERVER_NAME);
                    drawingGroup.Children.Insert(0, rect);
                } else {
                    // Without size preservation the group's transform is dropped, leaving only the
                    // positions inside the contents.
                    drawingGroup.Transform = null;
                }

                drawingImage.Drawing = drawingGroup;
                // freeze
                if (Settings.IsFrozen) {
                    // A frozen DrawingImage can no longer be changed; if some part cannot be
                    // frozen, the exception is swallowed and the image is returned unfrozen.
                    try {
                        drawingImage.Freeze();
                    } catch { } // silent continue
                }
            }
            _rootImage.Source = drawingImage;
            return _rootImage;
        }
        /// <summary>
        /// Only a Viewbox whose direct child is a Canvas is converted; the Viewbox's own stretch
        /// settings are not carried over, and the result uses Uniform stretch like any canvas.
        /// </summary>
        public Image Convert(Viewbox viewboxToConvert, bool preserveRootCanvasSize) {
            if (viewboxToConvert == null || viewboxToConvert.Child == null || !(viewboxToConvert.Child is Canvas ))
                return null;
            Canvas canvas = viewboxToConvert.Child as Canvas;
            return Convert(canvas, preserveRootCanvasSize);
        }
        /// <summary>
        /// Clears the pen pool and the use counts; when the count dictionaries came from
        /// SetUsedBrushesAndPens, this empties the caller's dictionaries too.
        /// </summary>
        public void Reset() {
            _simplePens.Clear();
            _usedPens.Clear();
            _usedSolidColorBrushes.Clear();
            if(_allGeometries != null)
                _allGeometries.Clear();
        }
        /// <summary>
        /// Swaps in the caller's count dictionaries so counts accumulate into them; the pen pool is
        /// kept, so every pooled Pen needs an entry in the supplied usedPens, because
        /// CreateNewGeometryDrawing reads it with the indexer, which throws on a missing key.
        /// </summary>
        public void SetUsedBrushesAndPens(Dictionary<Color, int> usedSolidColorBrushes, Dictionary<Pen, int> usedPens) {
            _usedPens = usedPens;
            _usedSolidColorBrushes = usedSolidColorBrushes;
        }

        /// <summary>
        /// Used for nested canvases, whose transform and position always apply.
        /// </summary>
        internal DrawingGroup ProcessCanvas(Canvas canvas) {
            return ProcessCanvas(canvas, true);
        }
        #endregion

        #region private functions
        /// <summary>
        /// Builds one DrawingGroup per canvas: the canvas clip becomes the group clip, an invisible
        /// canvas yields an empty group, and each visible child appends zero or more drawings in
        /// child order, keeping the original paint order.
        /// </summary>
        DrawingGroup ProcessCanvas(Canvas canvas, bool processCanvasTransform) {
            DrawingGroup group = new DrawingGroup();
            if(canvas.Clip != null)
                group.ClipGeometry = canvas.Clip;

            if(canvas == null || canvas.Visibility != Visibility.Visible)
                return group;
            // Starting fresh stops the first shape of this canvas from merging into a drawing of
            // the parent canvas.
            _previousGeometryDrawing = null;
            if(processCanvasTransform)
                SetDrawingGroupTransform(group, canvas);
            foreach(var item in canvas.Children) {
                var fe = item as FrameworkElement;
                // Children that are not FrameworkElements have no Visibility and are always
                // processed; hidden ones are skipped and not counted for progress.
                if(fe == null || fe.Visibility == Visibility.Visible) {
                    if(item is Canvas) {
                        // Reset after the nested canvas so shapes after it cannot merge into a
                        // drawing inside it, which would change paint order.
                        Drawing drawing = ProcessCanvas(item as Canvas);
                        _previousGeometryDrawing = null;
                        // Empty nested groups, such as from a hidden or childless canvas, are
                        // dropped.
                        if(!(drawing is DrawingGroup) || ((DrawingGroup)drawing).Children.Count != 0) {
                            group.Children.Add(drawing);
                        }
                    } else if(item is Path)
                        ProcessPath(item as Path, group);
                    else if(item is Polyline)
                        ProcessPolyline(item as Polyline, group);
                    else if(item is Line)
                        ProcessLine(item as Line, group);
                    else if(item is Polygon)
                        ProcessPolygon(item as Polygon, group);
                    else if(item is Ellipse)
                        ProcessEllipse(item as Ellipse, group);
                    else if(item is Rectangle)
                        ProcessRectangle(item as Rectangle, group);
                    else if(item is TextBlock) {
                        // With text export set to None, text blocks are skipped but still counted
                        // for progress below.
                        if(_geometrySettings.GeometryTextExport != GeometryTextExportType.None)
                            ProcessTextBlock(item as TextBlock, group);
                    } else if(item is Image) {
                        ProcessImage(item as Image, group);
                    } else {
                        // The element's XAML is appended so the log shows exactly what was left
                        // out.
                        MessagesText += string.Format("Unprocessed: {0}: {1}{2}", item.GetType().Name, System.Windows.Markup.XamlWriter.Save(item), Environment.NewLine);
                    }
                    ReportNextElementConverted();
                }
            }
            return group;
        }
        /// <summary>
        /// Transfers the source shape's name to the new drawing and applies the shape's clip before
        /// appending. A clip needs a DrawingGroup, so a plain drawing is wrapped first, while a
        /// DrawingGroup passed in, such as the transform wrapper, takes the clip directly. Shapes
        /// merged into an existing drawing never reach this method.
        /// </summary>
        void AddGeometryToGroup(DrawingGroup group, Drawing geometryToAdd, Shape originalShape) {
            string objectName;
            if(OriginalObjectNames != null && OriginalObjectNames.TryGetValue(originalShape, out objectName)) {
                NamedObjects.Add(objectName, geometryToAdd);
                NewObjectNames.Add(geometryToAdd, objectName);
            }
            if(originalShape.Clip != null) {
                DrawingGroup drawingGroup = geometryToAdd as DrawingGroup;
                if(drawingGroup == null) { //clipping needs a drawing group, so if the geometryToAdd is not DrawingGroup, wrap it in one
                    drawingGroup = new DrawingGroup();
                    drawingGroup.Children.Add(geometryToAdd);
                    geometryToAdd = drawingGroup;
                }   
                drawingGroup.ClipGeometry = originalShape.Clip;
            }     
            group.Children.Add(geometryToAdd);
        }
        /// <summary>
        /// Adds the Canvas position to the translation and keeps the scale and rotate part.
        /// Example: identity with Canvas.Left 10 and Canvas.Top 5 becomes a translation of 10,5,
        /// and because the matrix is no longer identity the shape is not merged.
        /// </summary>
        static void AdjustTransformMatrix(ref Matrix matrix, double xpos, double ypos) {
            matrix = new Matrix(matrix.M11, matrix.M12, matrix.M21, matrix.M22, matrix.OffsetX + xpos, matrix.OffsetY + ypos);
        }
        /// <summary>
        /// Two nulls are equal and one null is not; only SolidColorBrushes can match, by colour and
        /// opacity, so any other brush type, even the same instance, counts as different and is
        /// never merged.
        /// </summary>
        bool AreBrushesEqual(Brush brush1, Brush brush2) {
            if(brush1 == null || brush2 == null)
                return brush1 == null && brush2 == null;
            if(brush1 is SolidColorBrush && brush2 is SolidColorBrush) {
                SolidColorBrush scb1 = brush1 as SolidColorBrush;
                SolidColorBrush scb2 = brush2 as SolidColorBrush;
                return scb1.Color == scb2.Color && scb1.Opacity == scb2.Opacity;
            }
            return false;
        }
        /// <summary>
        /// The allowed difference grows with the magnitudes, with a floor term of 10 so values near
        /// zero still get some tolerance. Example: 1 and 1.000000000000001 give eps about
        /// (1+1+10)*2.22e-16 = 2.7e-15 and a delta of -1e-15, so they count as equal.
        /// </summary>
        static bool AreClose(double value1, double value2) {
            if(value1 == value2) {
                return true;
            }
            double eps = (Math.Abs(value1) + Math.Abs(value2) + 10.0) * (2.2204460492503131e-016);
            double delta = value1 - value2;
            return (-eps < delta) && (eps > delta);
        }
        /// <summary>
        /// With combineElementWithPenAndBrush on, a matching pen and brush is enough; with it off,
        /// the shape must also lack a stroke or a fill, so shapes that have both are never merged.
        /// </summary>
        bool AreGeometriesSame(Pen newPen, Brush newBrush, GeometryDrawing geometry, bool combineElementWithPenAndBrush) {
            bool result = false;
            if(combineElementWithPenAndBrush) {
                if(ArePensEqual(newPen, geometry.Pen) && AreBrushesEqual(newBrush, geometry.Brush))
                    result = true;
            } else {
                if(ArePensEqual(newPen, geometry.Pen) && AreBrushesEqual(newBrush, geometry.Brush))
                    if(newPen == null || newBrush == null)
                        result = true;
            }
            return result;
        }
        /// <summary>
        /// Two nulls match; otherwise stroke brush, thickness within AreClose tolerance, both line
        /// caps, dash cap, line join and miter limit must all agree.
        /// </summary>
        bool ArePensEqual(Pen pen1, Pen pen2) {
            if(pen1 == null || pen2 == null)
                return pen1 == null && pen2 == null;
            return AreBrushesEqual(pen1.Brush, pen2.Brush) && AreClose(pen1.Thickness, pen2.Thickness) && pen1.StartLineCap == pen2.StartLineCap && pen1.EndLineCap == pen2.EndLineCap && pen1.DashCap == pen2.DashCap && pen1.LineJoin == pen2.LineJoin && pen1.MiterLimit == pen2.MiterLimit;
        }
        /// <summary>
        /// Builds the drawing for one shape's geometry and adds it to parentGroup, or merges the
        /// geometry into an existing drawing. Otherwise the geometry gets its own GeometryDrawing,
        /// wrapped in a DrawingGroup carrying the matrix when that is not identity.
        /// adjustTransformForShapePositon is false for ellipses and rectangles, whose position is
        /// already inside their Rect.
        /// </summary>
        void CreateNewGeometryDrawing(Geometry geometry, Shape shape, DrawingGroup parentGroup, bool adjustTransformForShapePositon) {
            Pen newPen = null;
            int useCount;
            // -1 means no count is recorded; only the paths below set a positive value.
            int penUseCount = -1, brushUseCount = -1;
            SimplePen simplePen;
            Brush newBrush;
            GeometryGroup resultGeometryGroup;
            Color brushColor;
            StreamGeometry streamGeometry;
            bool isCombined = false;
            if(shape.Stroke != null && parentGroup.Transform != null && geometry is StreamGeometry)
                if(geometry.Bounds.Width == 0)
                    if(geometry.Bounds.Height == 0)
                        return; //dashed lines with canvas scaling create 0-sized geometries that are normally visible, so the reader has to ignore degenerate geometries that were supposed to be visible
            // RenderTransform wins over LayoutTransform; the chosen matrix is applied as a
            // DrawingGroup transform, not baked into the geometry.
            Matrix matrix = GetGeometryTransformMatrix(shape);

            double xpos, ypos;
            CanvasUtils.GetCanvasPosition(shape, out xpos, out ypos);
            // Any non-zero Canvas.Left or Canvas.Top position is added as an offset here.
            if(adjustTransformForShapePositon)
                if(xpos != 0 || ypos != 0)
                    AdjustTransformMatrix(ref matrix, xpos, ypos);

            bool isPopulatedWithDefaults;
            // For fully opaque shapes this returns a null pen and brush with the flag set, and the
            // block below fills them; for partly transparent shapes it returns cloned ones with
            // the opacity already folded in.
            GetPenBrushAndOpacity(shape, out newPen, out newBrush, out isPopulatedWithDefaults);
 
            if(isPopulatedWithDefaults) {
                if(shape.Stroke != null) {
                    // Solid strokes are pooled: an identical SimplePen returns the Pen created
                    // earlier. Example: three separate, unmerged shapes with the same 1px black
                    // stroke share one Pen whose count ends at 3.
                    if(shape.Stroke is SolidColorBrush) {
                        brushColor = ((SolidColorBrush)shape.Stroke).Color;
                        if(_usedSolidColorBrushes.TryGetValue(brushColor, out useCount)) {
                            brushUseCount = useCount + 1;
                        } else {
                            _usedSolidColorBrushes.Add(brushColor, 1);
                            brushUseCount = 1;
                        }

                        simplePen = new SimplePen(((SolidColorBrush)shape.Stroke).Color, shape.StrokeThickness, shape.StrokeStartLineCap, shape.StrokeEndLineCap, shape.StrokeDashCap, shape.StrokeLineJoin, shape.StrokeMiterLimit);
                        if(_simplePens.TryGetValue(simplePen, out newPen)) {
                            // The indexer needs a count entry for every pooled pen; that entry is
                            // written at the end of this method.
                            penUseCount = _usedPens[newPen] + 1;
                        } else {
                            newPen = simplePen.GetPen();
                            _simplePens.Add(simplePen, newPen);
                            penUseCount = 1;
                        }

                    } else {
                        // Non-solid strokes get a fresh Pen each time and are not pooled.
                        newPen = new Pen(shape.Stroke, shape.StrokeThickness);
                        SetNonDefaultValues(newPen, shape);
                        simplePen = new SimplePen(newPen);
                        penUseCount = 1;
                    }
                } else {
                    newPen = null;
                }
                // The fill is used as is, not cloned, so the gradient adjustments below change the
                // shape's own brush.
                newBrush = shape.Fill;
                if(newBrush != null) {
                    if(newBrush is SolidColorBrush) {
                        brushColor = ((SolidColorBrush)newBrush).Color;
                        // The fill colour's count is only computed here; it is stored at the end
                        // of the method unless the shape is merged.
                        if(_usedSolidColorBrushes.TryGetValue(brushColor, out useCount))
                            brushUseCount = useCount + 1;
                        else
                            brushUseCount = 1;
                    } else if(newBrush is LinearGradientBrush) {
                        // Absolute-mapped linear gradients are shifted by the Canvas position for
                        // rectangles and ellipses, whose Rect already includes that position;
                        // frozen brushes cannot be changed and are left as they are.
                        if(shape is Rectangle || shape is Ellipse)
                        {   
                            LinearGradientBrush b = newBrush as LinearGradientBrush;
                            if(!b.IsFrozen && b.MappingMode == BrushMappingMode.Absolute) {
                                {
                                    Vector vector = new Vector(xpos, ypos);
                                    b.StartPoint += vector;
                                    b.EndPoint += vector;
                                }
                            }
                        }
                    } else if(newBrush is RadialGradientBrush){
                        // Radial gradients are shifted for every shape type, moving both centre
                        // and gradient origin by the Canvas position.
                        Vector vector = new Vector(xpos, ypos);
                        RadialGradientBrush b = newBrush as RadialGradientBrush;
                        if(!b.IsFrozen && b.MappingMode == BrushMappingMode.Absolute) {
                            b.Center += vector;
                            b.GradientOrigin += vector;
                        }
                    }
                }
            }
            // Merging needs a fully opaque shape, CombineGeometries on and an identity matrix,
            // which also rules out any Canvas offset folded into it.
            if(isPopulatedWithDefaults && _geometrySettings.CombineGeometries && matrix.IsIdentity) {
                if(_geometrySettings.CombineMatchingStyleElementsIntoOneGeometry) {
                    // This is a linear search through every drawing created so far. It takes the
                    // first drawing in the same parent group whose pen and brush match, so the
                    // shape joins a group placed earlier in that canvas.
                    foreach(var geometryDrawing in _allGeometries) {
                        if(parentGroup.Children.Contains(geometryDrawing) && AreGeometriesSame(newPen, newBrush, geometryDrawing, _geometrySettings.CombineElementWithPenAndBrush)) {
                            // Non-stream geometries are rebuilt as a StreamGeometry by the helper
                            // before being added.
                            if(!(geometry is StreamGeometry))
                                streamGeometry = StreamGeoViaPathGeoMiniLang.CreateStreamGeometry(geometry);
                            else
                                streamGeometry = (geometry as StreamGeometry);
                            // Appended geometries use EvenOdd, while the first geometry of each
                            // group is set to Nonzero below.
                            streamGeometry.FillRule = FillRule.EvenOdd;

                            (geometryDrawing.Geometry as GeometryGroup).Children.Add(streamGeometry);
                            isCombined = true;
                            break;
                        }
                    }
                    // No match: a new drawing with a one-child GeometryGroup is created and listed
                    // in _allGeometries so later shapes can join it.
                    if(!isCombined) {
                        GeometryDrawing newGeometryDrawing = new GeometryDrawing();
                        if(shape.Fill != null)
                            newGeometryDrawing.Brush = shape.Fill;
                        if(newPen != null)
                            newGeometryDrawing.Pen = newPen;
                        GeometryGroup newGeometryGroup = new GeometryGroup();
                        newGeometryGroup.FillRule = FillRule.Nonzero;
                        if(!(geometry is StreamGeometry))
                            streamGeometry = StreamGeoViaPathGeoMiniLang.CreateStreamGeometry(geometry);
                        else
                            streamGeometry = (geometry as StreamGeometry);
                        streamGeometry.FillRule = FillRule.Nonzero;
                        newGeometryGroup.Children.Add(streamGeometry);
                        newGeometryDrawing.Geometry = newGeometryGroup;
                        _allGeometries.Add(newGeometryDrawing);
                        AddGeometryToGroup(parentGroup, newGeometryDrawing, shape);
                    }
                } else {
                    // Sequential mode compares only with the last drawing of this canvas, so only
                    // consecutive matching shapes merge; a different shape in between starts a new
                    // drawing.
                    if(_previousGeometryDrawing != null && _previousGeometryDrawing.Geometry is GeometryGroup)
                        isCombined = AreGeometriesSame(newPen, newBrush, _previousGeometryDrawing, _geometrySettings.CombineElementWithPenAndBrush);
                    if(isCombined) {
                        resultGeometryGroup = _previousGeometryDrawing.Geometry as GeometryGroup;
                        if(!(geometry is StreamGeometry))
                            streamGeometry = StreamGeoViaPathGeoMiniLang.CreateStreamGeometry(geometry);
                        else
                            streamGeometry = (geometry as StreamGeometry);
                        streamGeometry.FillRule = FillRule.EvenOdd;
                        resultGeometryGroup.Children.Add(streamGeometry);
                    } else {
                        // Before moving on, a previous group that never got a second geometry is
                        // unwrapped, so that drawing holds its single geometry directly.
                        if(_previousGeometryDrawing != null && _previousGeometryDrawing.Geometry is GeometryGroup) {
                            resultGeometryGroup = _previousGeometryDrawing.Geometry as GeometryGroup;
                            if(resultGeometryGroup.Children.Count == 1) {
                                Geometry child = resultGeometryGroup.Children[0];
                                resultGeometryGroup.Children.Clear();
                                _previousGeometryDrawing.Geometry = child;
                            }
                        }
                        GeometryDrawing newGeometryDrawing = new GeometryDrawing();
                        if(shape.Fill != null)
                            newGeometryDrawing.Brush = shape.Fill;
                        if(newPen != null)
                            newGeometryDrawing.Pen = newPen;
                        // A null geometry still yields a drawing with only pen and brush; it
                        // becomes _previousGeometryDrawing, but with no GeometryGroup nothing can
                        // merge into it.
                        if(geometry != null) {
                            resultGeometryGroup = new GeometryGroup();
                            resultGeometryGroup.FillRule = FillRule.Nonzero;
                            if(!(geometry is StreamGeometry))
                                streamGeometry = StreamGeoViaPathGeoMiniLang.CreateStreamGeometry(geometry);
                            else
                                streamGeometry = (geometry as StreamGeometry);
                            streamGeometry.FillRule = FillRule.Nonzero;
                            resultGeometryGroup.Children.Add(streamGeometry);
                            newGeometryDrawing.Geometry = resultGeometryGroup;
                        }
                        AddGeometryToGroup(parentGroup, newGeometryDrawing, shape);
                        // This drawing is now the merge target for the next shape in the canvas.
                        _previousGeometryDrawing = newGeometryDrawing;
                    }
                }
            } else {
                // Reached for partly transparent or transformed shapes and when combining is off;
                // a null geometry adds nothing.
                if(geometry != null) {
                    GeometryDrawing newGeometryDrawing = new GeometryDrawing();
                    if(newBrush != null)
                        newGeometryDrawing.Brush = newBrush;
                    if(newPen != null)
                        newGeometryDrawing.Pen = newPen;
                    // ConvertToStreamGeometry only affects this branch; merged geometries are
                    // always converted.
                    if(_geometrySettings.ConvertToStreamGeometry) {
                        if(!(geometry is StreamGeometry))
                            streamGeometry = StreamGeoViaPathGeoMiniLang.CreateStreamGeometry(geometry);
                        else
                            streamGeometry = (geometry as StreamGeometry);
                        newGeometryDrawing.Geometry = streamGeometry;
                    } else {
                        newGeometryDrawing.Geometry = geometry;
                    }
                    // A non-identity matrix is applied through a wrapping DrawingGroup, leaving
                    // the geometry untransformed; AddGeometryToGroup then puts any clip on that
                    // group.
                    if(!matrix.IsIdentity) {
                        DrawingGroup drawingGroup = new DrawingGroup();
                        drawingGroup.Children.Add(newGeometryDrawing);
                        drawingGroup.Transform = new MatrixTransform(matrix);
                        AddGeometryToGroup(parentGroup, drawingGroup, shape);
                    } else {
                        AddGeometryToGroup(parentGroup, newGeometryDrawing, shape);
                    }
                }
            }
            // Merged shapes reuse the target drawing's pen and brush, so their counts are not
            // written back.
            if(!isCombined) {
                if(newPen != null && penUseCount > 0)
                    _usedPens[newPen] = penUseCount;
                // Counts are keyed by colour, so a solid stroke and a solid fill of the same
                // colour share one counter.
                if(newBrush != null && brushUseCount > 0 && newBrush is SolidColorBrush)
                    _usedSolidColorBrushes[((SolidColorBrush)newBrush).Color] = brushUseCount;
            }
        }
        /// <summary>
        /// Starts the figure at the first point and puts every remaining point into one
        /// smooth-joined PolyLineSegment; null or empty input gives null, and a single point gives
        /// an empty segment.
        /// </summary>
        PathGeometry CreatePath(PointCollection originalPoints, bool isClosed) {
            if(originalPoints == null || originalPoints.Count == 0)
                return null;
            PointCollection pc = new PointCollection(originalPoints.Count - 1);
            for(int i = 1; i < originalPoints.Count; i++) {
                pc.Add(originalPoints[i]);
            }
            PolyLineSegment seg = new PolyLineSegment();
            seg.Points = pc;
            seg.IsSmoothJoin = true;
            PathFigure pathFigure = new PathFigure();
            pathFigure.StartPoint = originalPoints[0];
            pathFigure.Segments.Add(seg);
            pathFigure.IsClosed = isClosed;
            return new PathGeometry() { Figures = { pathFigure } };
        }
        /// <summary>
        /// Sums the cross products of each pair of consecutive edges, wrapping with modulo, and
        /// treats a negative sum as clockwise; fewer than 3 points return false. Example:
        /// (0,0),(1,0),(1,1) gives 1 at each of the three corners, sum 3, so false and the order is
        /// kept.
        /// </summary>
        static bool IsClockWise(PointCollection p) {
            int i, j, k;
            double z;
            double area = 0;
            int sz = p.Count;

            if(sz < 3)
                return false;

            for(i = 0; i < sz; i++) {
                j = (i + 1) % sz;
                k = (i + 2) % sz;
                z = (p[j].X - p[i].X) * (p[k].Y - p[j].Y);
                z -= (p[j].Y - p[i].Y) * (p[k].X - p[j].X);
                area += z;
            }
            return (area < 0);
        }
        /// <summary>
        /// Uses RenderTransform when set and not identity, else LayoutTransform under the same
        /// rule, else identity; the two are never multiplied together.
        /// </summary>
        Matrix GetGeometryTransformMatrix(Shape shape) {
            Matrix matrix;
            if(shape.RenderTransform != null && !shape.RenderTransform.Value.IsIdentity)
                matrix = shape.RenderTransform.Value;
            else if(shape.LayoutTransform != null && !shape.LayoutTransform.Value.IsIdentity)
                matrix = shape.LayoutTransform.Value;
            else
                matrix = Matrix.Identity;
            return matrix;
        }
        /// <summary>
        /// Opacity 1 or more returns a null pen and brush with the flag true, leaving the caller to
        /// build shareable ones. Otherwise fill and stroke are cloned, so the shape's brushes stay
        /// untouched, and each clone's Opacity is multiplied by the shape's. Example: fill opacity
        /// 0.8 on a shape with Opacity 0.5 gives 0.4.
        /// </summary>
        static void GetPenBrushAndOpacity(Shape shape, out Pen newPen, out Brush newBrush, out bool isFullyOpaque) {
            if(shape.Opacity >= 1.0) {
                newBrush = null;
                newPen = null;
                isFullyOpaque = true;
            } else {
                if(shape.Fill == null)
                    newBrush = null;
                else {
                    newBrush = shape.Fill.Clone();
                    newBrush.Opacity *= shape.Opacity;
                }
                if(shape.Stroke == null)
                    newPen = null;
                else {
                    newPen = new Pen(shape.Stroke.Clone(), shape.StrokeThickness);
                    SetNonDefaultValues(newPen, shape);
                    newPen.Brush.Opacity *= shape.Opacity;
                }
                isFullyOpaque = false;
            }
        }
        void ProcessEllipse(Ellipse ellipse, DrawingGroup parentGroup) {
            Rect r;
            EllipseGeometry geo;
            double strokeThickness, xpos, ypos;
            CanvasUtils.GetCanvasPosition(ellipse, out xpos, out ypos);
            // With a non-identity transform, the Canvas position is mapped through the inverse of
            // the matrix's linear part, so applying the transform later puts the ellipse back at
            // that position. Example: ScaleTransform 2 with Canvas.Left 10 inverts to 0.5, giving
            // x 5, which the later scale turns back into 10.
            if(xpos != 0 || ypos != 0) {
                Matrix matrix = GetGeometryTransformMatrix(ellipse);
                if(!matrix.IsIdentity) {
                    matrix.Invert();
                    double tx = xpos*matrix.M11 + ypos * matrix.M21;
                    double ty = xpos*matrix.M12 + ypos * matrix.M22;
                    xpos = tx;
                    ypos = ty;
                }
            }
            if(ellipse.Stroke != null) {
                strokeThickness = ellipse.StrokeThickness;
            } else {
                strokeThickness = 0.0;
            }
            // The Rect is inset by half the stroke so the stroke's outer edge stays within Width
            // and Height. Example: Width 100 and StrokeThickness 4 give x 2 and width 96, so the
            // stroke spans 0 to 100.
            double halfWidth = strokeThickness / 2;
            r = new Rect(halfWidth + xpos, halfWidth + ypos, Math.Max(0.0, ellipse.Width - strokeThickness), Math.Max(0.0, ellipse.Height - strokeThickness));
            // Zero-sized results, including shapes no wider than their stroke, produce nothing.
            if(r.Width == 0 || r.Height == 0)
                return;
            geo = new EllipseGeometry(r);
            // false, because the position is already inside the Rect.
            CreateNewGeometryDrawing(geo, ellipse, parentGroup, false);
        }
        /// <summary>
        /// Images bypass CreateNewGeometryDrawing, so they are never merged, renamed or clipped
        /// here.
        /// </summary>
        static void ProcessImage(Image image, DrawingGroup parentGroup) {
            Rect r;
            Drawing drawing;
            double xpos, ypos;
            CanvasUtils.GetCanvasPosition(image, out xpos, out ypos);
            if(image.RenderTransform != null) {
                if(!image.RenderTransform.Value.IsIdentity) {
                    xpos += image.RenderTransform.Value.OffsetX;
                    ypos += image.RenderTransform.Value.OffsetY;
                }
            }

            // The Canvas position and the transform's translation both go into the destination
            // Rect, so the wrapper below keeps only scale and rotation.
            r = new Rect(xpos, ypos, image.Width, image.Height);
            var innerDrawing = new ImageDrawing(image.Source, r);
            drawing = innerDrawing;

            if(image.RenderTransform != null) {
                if(!image.RenderTransform.Value.IsIdentity) {
                    var matrix = image.RenderTransform.Value;
                    // only use the rotation/resize, but not the displacement, because it will be included in the Rect 'r'
                    Matrix newMatrix = new Matrix(matrix.M11, matrix.M12, matrix.M21, matrix.M22, 0.0, 0.0);
                    if(!newMatrix.IsIdentity) {
                        drawing = new DrawingGroup() {
                            Transform = new MatrixTransform(newMatrix),
                            Children = { innerDrawing }
                        };
                    }
                }
            }
            parentGroup.Children.Add(drawing);
        }
        void ProcessLine(Line line, DrawingGroup parentGroup) {
            // The Canvas position is added later through the matrix, because adjust is true.
            LineGeometry geo = new LineGeometry(new Point(line.X1, line.Y1), new Point(line.X2, line.Y2));
            CreateNewGeometryDrawing(geo, line, parentGroup, true);
        }
        void ProcessPath(Path path, DrawingGroup parentGroup) {
            // Data is cloned so that FillRule changes made while merging do not touch the source
            // path.
            CreateNewGeometryDrawing(path.Data.Clone(), path, parentGroup, true);
        }
        void ProcessPolygon(Polygon polygon, DrawingGroup parentGroup) {
            // Fewer than two points cannot form a useful figure and are skipped.
            if(polygon.Points == null || polygon.Points.Count < 2)
                return;
            PathGeometry geometryPath;
            // With ForceCounterClockWisePointsOrder, clockwise point lists are reversed before
            // building the figure, so all polygons share one winding, which the Nonzero fill rule
            // depends on.
            if(_geometrySettings.ForceCounterClockWisePointsOrder && IsClockWise(polygon.Points))
                geometryPath = CreatePath(ReversePointCollection(polygon.Points), true);
            else
                geometryPath = CreatePath(polygon.Points, true);

            CreateNewGeometryDrawing(geometryPath, polygon, parentGroup, true);
        }
        /// <summary>
        /// Works like ProcessPolygon, but the figure is left open.
        /// </summary>
        void ProcessPolyline(Polyline polyline, DrawingGroup parentGroup) {
            if(polyline.Points == null || polyline.Points.Count < 2)
                return;
            PathGeometry geometryPath;
            if(_geometrySettings.ForceCounterClockWisePointsOrder && IsClockWise(polyline.Points))
                geometryPath = CreatePath(ReversePointCollection(polyline.Points), false);
            else
                geometryPath = CreatePath(polyline.Points, false);

            CreateNewGeometryDrawing(geometryPath, polyline, parentGroup, true);
        }
        void ProcessRectangle(Rectangle rectangle, DrawingGroup parentGroup) {
            Rect r;
            RectangleGeometry geo;
            double strokeThickness, xpos, ypos;
            CanvasUtils.GetCanvasPosition(rectangle, out xpos, out ypos);
            // Same inverse mapping as ProcessEllipse, so the Rect lands correctly once the shape's
            // transform is applied.
            if (xpos != 0 || ypos != 0) {
                Matrix matrix = GetGeometryTransformMatrix(rectangle);
                if (!matrix.IsIdentity) {
                    matrix.Invert();
                    double tx = xpos * matrix.M11 + ypos * matrix.M21;
                    double ty = xpos * matrix.M12 + ypos * matrix.M22;
                    xpos = tx;
                    ypos = ty;
                }
            }
            if(rectangle.Stroke != null) {
                strokeThickness = rectangle.StrokeThickness;
            } else {
                strokeThickness = 0.0;
            }
            double halfWidth = strokeThickness / 2;
            r = new Rect(halfWidth + xpos, halfWidth + ypos, Math.Max(0.0, rectangle.Width - strokeThickness), Math.Max(0.0, rectangle.Height - strokeThickness));
            if(r.Width == 0 || r.Height == 0)
                return;
            geo = new RectangleGeometry(r);
            // Corner radii are copied only when set, since RectangleGeometry already defaults to
            // 0.
            if(rectangle.RadiusX != 0)
                geo.RadiusX = rectangle.RadiusX;
            if(rectangle.RadiusY != 0)
                geo.RadiusY = rectangle.RadiusY;
            CreateNewGeometryDrawing(geo, rectangle, parentGroup, false);
        }
        /// <summary>
        /// Renders the TextBlock's Text with FormattedText, using its font settings, Foreground,
        /// the current culture and left-to-right flow, either as glyph runs or as outline geometry.
        /// With a non-identity RenderTransform the text is built at the origin, and the transform
        /// plus the Canvas position are put on the result group instead.
        /// </summary>
        void ProcessTextBlock(TextBlock textBlock, DrawingGroup parentGroup) {
            DrawingGroup result;
            DrawingGroup textDrawingGroup;
            DrawingContext drawingContext = null;

            double xpos, ypos;
            CanvasUtils.GetCanvasPosition(textBlock, out xpos, out ypos);
            bool ignoreXpos = textBlock.RenderTransform != null && !textBlock.RenderTransform.Value.IsIdentity;
            Point originPoint;
            if(ignoreXpos)
                originPoint = new Point(0, 0);
            else
                originPoint = new Point(xpos, ypos);
            var typeFace = new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch);
            FormattedText formattedText = new FormattedText(textBlock.Text, System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight, typeFace, textBlock.FontSize, textBlock.Foreground);
            if(_geometrySettings.GeometryTextExport == GeometryTextExportType.GlyphRun) {
                textDrawingGroup = new DrawingGroup();
                try {
                    // The DrawingContext from Open records into textDrawingGroup, and finally
                    // makes sure Close runs even if DrawText throws.
                    drawingContext = textDrawingGroup.Open();
                    drawingContext.DrawText(formattedText, originPoint);
                } finally {
                    if(drawingContext != null)
                        drawingContext.Close();
                }
                if(textDrawingGroup == null || textDrawingGroup.Children.Count == 0)
                    return;
                // The recorded content is expected as a nested DrawingGroup; anything else gives
                // null and the text is dropped below.
                result = textDrawingGroup.Children[0] as DrawingGroup;
            } else if(_geometrySettings.GeometryTextExport == GeometryTextExportType.PathGeometry) {
                result = new DrawingGroup();
                GeometryDrawing geometryDrawing = new GeometryDrawing();
                geometryDrawing.Brush = textBlock.Foreground;
                // Outline mode fills the text shape with Foreground and uses no pen.
                geometryDrawing.Geometry = formattedText.BuildGeometry(originPoint);
                result.Children.Add(geometryDrawing);
            } else {
                return;
            }
            if(result == null || result.Children.Count == 0)
                return;
            // Cloned so the result does not share the TextBlock's transform object.
            if(ignoreXpos)
                result.Transform = textBlock.RenderTransform.Clone();
            if(ignoreXpos) { // if ignored the position, we need to translate by the xpos/ypos
                // The translation comes after the render transform, so the position is applied in
                // canvas space and is not scaled or rotated. Example: RotateTransform 90 with
                // Canvas.Left 20 rotates about the origin, then moves 20 to the right.
                if (xpos != 0.0 || ypos != 0.0) {
                    var translateTransform = new TranslateTransform(xpos, ypos);
                    if(result.Transform == null) {
                        result.Transform = translateTransform;
                    } else {
                        TransformGroup translateGroup;
                        if(result.Transform is TransformGroup) {
                            translateGroup = result.Transform as TransformGroup;
                            translateGroup.Children.Add(translateTransform);
                            result.Transform = translateGroup;
                        } else if(result.Transform is MatrixTransform) {
                            var mt = result.Transform as MatrixTransform;
                            var m = mt.Matrix;
                            m.OffsetX += xpos;
                            m.OffsetY += ypos;
                            mt.Matrix = m;
                        } else {
                            translateGroup = new TransformGroup();
                            translateGroup.Children.Add(result.Transform);
                            translateGroup.Children.Add(translateTransform);
                            result.Transform = translateGroup;
                        }
                    }
                }
            }
            Drawing drawingToAdd;
            // A single child without a transform is added directly to avoid an extra group level.
            if(result.Children.Count == 1 && result.Transform == null) {
                drawingToAdd = result.Children[0];
            } else {
                drawingToAdd = result;
            }
            parentGroup.Children.Add(drawingToAdd);
        }
        /// <summary>
        /// Reports before incrementing, as the integer percentage of elements done, and only when
        /// that value changes. Example: with 8 elements the fourth call uses index 3, giving
        /// 3*100/8 = 37.
        /// </summary>
        void ReportNextElementConverted() {
            if(ProgressChanged != null) {
                int progress = (_currentConvertedElementIndex * 100 / _elementsCount);
                if(progress != _lastReportedProgress) {
                    ProgressChanged(this, new ProgressChangedEventArgs(progress, null));
                    _lastReportedProgress = progress;
                }
                _currentConvertedElementIndex++;
            }
        }
        /// <summary>
        /// Copies the points in reverse order into a new collection; the input is left unchanged.
        /// </summary>
        PointCollection ReversePointCollection(PointCollection originalPoints) {
            if(originalPoints == null || originalPoints.Count == 0)
                return null;
            PointCollection result = new PointCollection(originalPoints.Count);
            for(int i = originalPoints.Count - 1; i >= 0; i--)
                result.Add(originalPoints[i]);
            return result;
        }

        /// <summary>
        /// A non-identity LayoutTransform replaces a RenderTransform set just before, and both are
        /// cloned so the canvas keeps its own. The Canvas position is then added in a form that
        /// fits the transform type, always acting after the existing transform.
        /// </summary>
        static void SetDrawingGroupTransform(DrawingGroup group, Canvas canvas) {
            if(canvas.RenderTransform != null) {
                if(!canvas.RenderTransform.Value.IsIdentity) {
                    group.Transform = canvas.RenderTransform.Clone();
                }
            }
            if(canvas.LayoutTransform != null) {
                if(!canvas.LayoutTransform.Value.IsIdentity) {
                    group.Transform = canvas.LayoutTransform.Clone();
                }
            }
            double xpos, ypos;
            CanvasUtils.GetCanvasPosition(canvas, out xpos, out ypos);
            if(xpos != 0 || ypos != 0) {
                if(group.Transform == null) {
                    group.Transform = new TranslateTransform(xpos, ypos);
                    return;
                }
                if(group.Transform is MatrixTransform) {
                    MatrixTransform mt = group.Transform as MatrixTransform;
                    Matrix m = mt.Matrix;
                    m.OffsetX += xpos;
                    m.OffsetY += ypos;
                    mt.Matrix = m;
                    return;
                }
                if(group.Transform is TransformGroup) {
                    (group.Transform as TransformGroup).Children.Add(new TranslateTransform(xpos, ypos));
                    return;
                }
                if(group.Transform is TranslateTransform) {
                    TranslateTransform tt = group.Transform as TranslateTransform;
                    tt.X += xpos;
                    tt.Y += ypos;
                    return;
                }
                // Other transform types, such as scale or rotate, are wrapped in a TransformGroup
                // with the translation after them.
                Transform oldTransform = group.Transform;
                group.Transform = null;
                TransformGroup tg = new TransformGroup();
                tg.Children.Add(oldTransform);
                tg.Children.Add(new TranslateTransform(xpos, ypos));
                group.Transform = tg;
            }
        }
        /// <summary>
        /// Copies caps, join and miter limit only when they differ from Flat, Miter and 10, leaving
        /// the Pen's own values otherwise.
        /// </summary>
        static void SetNonDefaultValues(Pen newPen, Shape shape) {
            if(shape.StrokeStartLineCap != PenLineCap.Flat)
                newPen.StartLineCap = shape.StrokeStartLineCap;
            if(shape.StrokeEndLineCap != PenLineCap.Flat)
                newPen.EndLineCap = shape.StrokeEndLineCap;
            if(shape.StrokeDashCap != PenLineCap.Flat)
                newPen.DashCap = shape.StrokeDashCap;
            if(shape.StrokeLineJoin != PenLineJoin.Miter)
                newPen.LineJoin = shape.StrokeLineJoin;
            if(shape.StrokeMiterLimit != 10.0)
                newPen.MiterLimit = shape.StrokeMiterLimit;
        }
        #endregion
    }
}
