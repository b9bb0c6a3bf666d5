/*
 * Adapts the IDE's WPF text editor view to the core TextView contract by translating between
 * 1-based line/offset source positions, editor buffer positions and pixel coordinates. The
 * constructor gets the IWpfTextView through the editor adapter service and subscribes to its
 * close, layout, hover and zoom events. Layout and zoom changes invalidate cached data and are
 * re-raised through EventNexus, each with one reused argument object. Coordinate methods measure
 * the screen distance between the host control and the editor's visual element and cache it,
 * together with per-SourcePoint visual points, until OnLayoutChanged clears both. Several
 * overrides fall back to the base class when no WPF view is present, and outlining queries use a
 * lazily fetched outlining manager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.Editor;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Formatting;
using Microsoft.VisualStudio.Text.Outlining;
using Microsoft.VisualStudio.TextManager.Interop;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using PixelFormat = System.Windows.Media.PixelFormat;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;
using Image = DevExpress.ZenmeRix.Platform.Drawing.Image;
using FontStyle = DevExpress.ZenmeRix.Platform.Drawing.FontStyle;


namespace DevExpress.ZenmeRix.Wpf.TextViews {

    /// <summary>
    /// Besides the TextView overrides, it provides the IScrollableTextView pixel scrolling through
    /// ScrollVerticallyByPixels and ScrollHorizontallyByPixels near the end of the class.
    /// </summary>
    public class WpfTextView : TextView, IScrollableTextView {
        #region Fields

        /// <summary>
        /// Null when the adapter service returned no WPF view, and again after ehClosed or Dispose;
        /// many members test it and return an empty result or defer to the base class.
        /// </summary>
        IWpfTextView _VsWpfTextView;
        /// <summary>
        /// Fetched on first use by GetOutliningManager and set back to null in ehClosed, so a later
        /// query asks the outlining service again.
        /// </summary>
        IOutliningManager _OutliningManager;

        /// <summary>
        /// Maps a SourcePoint to its point in visual-element coordinates. Every access locks the
        /// dictionary itself, and OnLayoutChanged empties it because scrolling, zoom or edits move
        /// every point.
        /// </summary>
        Dictionary<SourcePoint, Point> _VisualElementPointCache = new
            Dictionary<SourcePoint, Point>();
        /// <summary>
        /// These three argument objects are created lazily and reused for every raise; SetValues
        /// fills one before the event and ClearValues empties it right after.
        /// </summary>
        EditorEventArgs _EditorSizeChangedArgs;
        EditorMouseHoverEventArgs _EditorMouseHoverArgs;
        EditorEventArgs _EditorZoomLevelChangedArgs;

        /// <summary>
        /// The host-to-visual-element offset computed by GetWpfTextViewHostOffset; it is valid only
        /// while _HasCachedOffsetValues is true.
        /// </summary>
        double _CachedXOffset;
        double _CachedYOffset;
        bool _HasCachedOffsetValues;
        /// <summary>
        /// Guards the two cached offsets and their valid flag, which are read and written both in
        /// GetWpfTextViewHostOffset and in OnLayoutChanged.
        /// </summary>
        object _CachedOffsetValuesSync = new object();

        #endregion



        /// <summary>
        /// The base constructor runs first so that the VsTextView property already holds the native
        /// view when it is handed to the adapter service. If the service returns no WPF view, no
        /// handlers are attached and the object works through its null-view paths.
        /// </summary>
        public WpfTextView(IVsTextView vsTextView)
            : base(vsTextView) {
            IVsEditorAdaptersFactoryService service =
                GetComponentModelService<IVsEditorAdaptersFactoryService>();
            _VsWpfTextView = service.GetWpfTextView(VsTextView);
            if (_VsWpfTextView != null) {
                _VsWpfTextView.Closed += ehClosed;
                _VsWpfTextView.LayoutChanged += ehLayoutChanged;
                _VsWpfTextView.MouseHover += ehMouseHover;
                _VsWpfTextView.ZoomLevelChanged += ehZoomLevelChanged;
            }
        }

        /// <summary>
        /// Detaches the same four handlers the constructor attached and nulls the view, so every
        /// later call takes the null-view branches. The outlining manager belongs to the closed
        /// view, so it is dropped as well.
        /// </summary>
        void ehClosed(object sender, EventArgs e) {
            if (_VsWpfTextView != null) {
                _VsWpfTextView.Closed -= ehClosed;
                _VsWpfTextView.LayoutChanged -= ehLayoutChanged;
                _VsWpfTextView.MouseHover -= ehMouseHover;
                _VsWpfTextView.ZoomLevelChanged -= ehZoomLevelChanged;

                this._VsWpfTextView = null;
            }
            _OutliningManager = null;
        }

        /// <summary>
        /// Only the viewport's width and height are compared. Scrolling changes the viewport's top
        /// or left but not its size, so it yields false; a height going from 600 to 620 yields
        /// true. A missing state on either side also yields false.
        /// </summary>
        bool SizeWasChanged(Microsoft.VisualStudio.Text.Editor.ViewState oldState, Microsoft.VisualStudio.Text.Editor.ViewState newState) {
            if (oldState == null || newState == null)
                return false;
            return oldState.ViewportHeight != newState.ViewportHeight || oldState.ViewportWidth != newState.ViewportWidth;
        }

        /// <summary>
        /// Cached data is invalidated on every layout pass, including plain scrolling and edits,
        /// while the size-changed event is raised only when the viewport's dimensions differ
        /// between the old and new state.
        /// </summary>
        void ehLayoutChanged(object sender, TextViewLayoutChangedEventArgs e) {
            InvalidateAllData();
            if (SizeWasChanged(e.OldViewState, e.NewViewState)) {
                EditorSizeChangedArgs.SetValues(this);
                EventNexus.OnEditorSizeChanged(EditorSizeChangedArgs);
                EditorSizeChangedArgs.ClearValues();
            }
        }

        /// <summary>
        /// Returns the first issue in the enumeration order of the issues service whose range
        /// contains the position. An empty position returns null without querying the service.
        /// </summary>
        CodeIssue GetIssueAtPos(SourcePoint pos) {
            if (pos.IsEmpty)
                return null;

            IEnumerable<CodeIssue> issues = DevExpress.CodeRush.Core.CodeRush.Issues.GetIssuesInView(this);
            foreach (CodeIssue ci in issues)
                if (ci.Range.Contains(pos))
                    return ci;

            return null;
        }

        /// <summary>
        /// When nothing lies under the position, null is passed on to the base class as the active
        /// issue.
        /// </summary>
        void SetActiveIssue(SourcePoint pos) {
            CodeIssue issue = GetIssueAtPos(pos);
            base.SetActiveIssue(issue);
        }

        /// <summary>
        /// The buffer position under the mouse is turned into a SourcePoint, and the active issue
        /// is set before the hover event is raised, so handlers of that event already see the issue
        /// under the pointer.
        /// </summary>
        void ehMouseHover(object sender, MouseHoverEventArgs e) {
            if (e.View == null)
                return;

            SourcePoint pos = SourceRangeConverter.GetSourcePoint(e.View.TextSnapshot, e.Position);
            SetActiveIssue(pos);

            EditorMouseHoverArgs.SetValues(this, pos);
            EventNexus.OnEditorMouseHover(EditorMouseHoverArgs);
            EditorMouseHoverArgs.ClearValues();
        }

        /// <summary>
        /// Zoom changes every pixel position, so the cached data is invalidated before listeners
        /// are told.
        /// </summary>
        void ehZoomLevelChanged(object sender, ZoomLevelChangedEventArgs e) {
            this.InvalidateAllData();
            EditorZoomLevelChangedArgs.SetValues(this);
            EventNexus.OnEditorZoomLevelChanged(EditorZoomLevelChangedArgs);
            EditorZoomLevelChangedArgs.ClearValues();
        }

        #region Infrastructure

        /// <summary>
        /// This is the buffer's newest snapshot, which can be ahead of the view's TextSnapshot
        /// while a layout is pending; IsLayoutInSync compares the two versions.
        /// </summary>
        ITextSnapshot CurrentSnapshot {
            get {
                if(VsWpfTextView == null)
                     return null;

                return VsWpfTextView.TextBuffer.CurrentSnapshot;
            }
        }
        /// <summary>
        /// Lazily created on the first zoom event and reused afterwards.
        /// </summary>
        EditorEventArgs EditorZoomLevelChangedArgs {
            get {
                if (_EditorZoomLevelChangedArgs == null)
                    _EditorZoomLevelChangedArgs = new EditorEventArgs();
                return _EditorZoomLevelChangedArgs;
            }
        }

        /// <summary>
        /// Lazily created on the first size change and reused afterwards.
        /// </summary>
        EditorEventArgs EditorSizeChangedArgs {
            get {
                if (_EditorSizeChangedArgs == null)
                    _EditorSizeChangedArgs = new EditorEventArgs();
                return _EditorSizeChangedArgs;
            }
        }

        /// <summary>
        /// Lazily created on the first hover and reused afterwards.
        /// </summary>
        EditorMouseHoverEventArgs EditorMouseHoverArgs {
            get {
                if (_EditorMouseHoverArgs == null)
                    _EditorMouseHoverArgs = new EditorMouseHoverEventArgs();
                return _EditorMouseHoverArgs;
            }
        }

        #endregion

        [EditorBrowsable(EditorBrowsableState.Never)]
        public IWpfTextView VsWpfTextView {
            get { return _VsWpfTextView; }
        }

        /// <summary>
        /// Asks the application object, used as an OLE service provider, for SComponentModel and
        /// then asks that component model for the requested service type. Both the adapter service
        /// in the constructor and the outlining service are looked up this way.
        /// </summary>
        TService GetComponentModelService<TService>() where TService : class {
            return (new Microsoft.VisualStudio.Shell.ServiceProvider((object)DevExpress.CodeRush.Core.CodeRush.ApplicationObject as Microsoft.VisualStudio.OLE.Interop.IServiceProvider)
                .GetService(typeof(SComponentModel)) as IComponentModel).GetService<TService>();
        }

        /// <summary>
        /// The manager is fetched once for the current view and kept until ehClosed clears it.
        /// </summary>
        IOutliningManager GetOutliningManager() {
            if (_OutliningManager == null) {
                IOutliningManagerService service = GetComponentModelService<IOutliningManagerService>();
                _OutliningManager = service.GetOutliningManager(VsWpfTextView);
            }
            return _OutliningManager;
        }

        /// <summary>
        /// DocPoint.Column counts display columns with tabs expanded, so TextDocument turns it into
        /// a character offset within the row before the SourcePoint is built.
        /// </summary>
        SourcePoint GetSourcePoint(DocPoint point) {
            int offset = TextDocument.TabColumnToOffset(point.Row, point.Column);
            return new SourcePoint(point.Row, offset);
        }

        /// <summary>
        /// Scans the visible lines from top to bottom separately for each edge and keeps the first
        /// line that gives an answer other than -1; both outputs stay -1 when no line in the range
        /// gives one.
        /// </summary>
        public override void GetDisplayLeftAndRightColumns(out int left, out int right) {
            int topLine = DisplayTopLine;
            int bottomLine = BottomLine;

            left = right = -1;
            for (int i = topLine; i <= bottomLine; i++) {
                left = GetDisplayLeftColumn(i);
                if (left != -1)
                    break;
            }
            for (int i = topLine; i <= bottomLine; i++) {
                right = GetDisplayRightColumn(i);
                if (right != -1)
                    break;
            }
        }
        /// <summary>
        /// The line argument is 1-based and is made 0-based for the snapshot. The view line holding
        /// the end of that buffer line is probed at the viewport's left edge. If nothing is found
        /// there, the probe steps right one pixel at a time for up to ten tries. When all tries
        /// miss, the column is estimated from the scroll distance: a ViewportLeft of 140 with a
        /// ColumnWidth of 7 gives 20.
        /// </summary>
        public override int GetDisplayLeftColumn(int line) {
            line--;

            if (line < 0 || VsWpfTextView == null)
                return -1;

            ITextSnapshot currentSnapshot = VsWpfTextView.TextSnapshot;
            if (currentSnapshot == null || currentSnapshot.LineCount < line)
                return -1;

            ITextSnapshotLine snapshotLine = currentSnapshot.GetLineFromLineNumber(line);
            if (snapshotLine == null)
                return -1;

            // The point at the line's end is used only to find the formatted view line that
            // contains it.
            VirtualSnapshotPoint snapshotPoint = new VirtualSnapshotPoint(snapshotLine, snapshotLine.Length);

            ITextViewLine textViewLine = VsWpfTextView.GetTextViewLineContainingBufferPosition(snapshotPoint.Position);
            if (textViewLine == null)
                return -1;

            double xCoordinate = VsWpfTextView.ViewportLeft;

            SnapshotPoint? sourcePoint = null;
            for (int i = 0; i < 10; ++i) {
                sourcePoint =
                    textViewLine.GetBufferPositionFromXCoordinate(xCoordinate);
                if (sourcePoint != null)
                    break;
                xCoordinate++;
            }
            if (sourcePoint == null || !sourcePoint.HasValue)
                return (int)(VsWpfTextView.ViewportLeft / ColumnWidth);

            // The found buffer position is turned into a SourcePoint and its offset within the
            // line is the result; an empty conversion gives -1.
            SourcePoint sourceRangePoint = SourceRangeConverter.GetSourcePoint(sourcePoint.Value);
            if (sourceRangePoint.IsEmpty)
                return -1;

            return sourceRangePoint.Offset;
        }

        /// <summary>
        /// Mirrors GetDisplayLeftColumn, but it probes from the viewport's right edge and steps one
        /// pixel left per try; the fallback divides ViewportRight by the column width.
        /// </summary>
        int GetDisplayRightColumn(int line) {
            line--;

            if (line < 0 || VsWpfTextView == null)
                return -1;

            ITextSnapshot currentSnapshot = VsWpfTextView.TextSnapshot;
            if (currentSnapshot == null || currentSnapshot.LineCount < line)
                return -1;

            ITextSnapshotLine snapshotLine = currentSnapshot.GetLineFromLineNumber(line);
            if (snapshotLine == null)
                return -1;

            VirtualSnapshotPoint snapshotPoint = new VirtualSnapshotPoint(snapshotLine, snapshotLine.Length);

            ITextViewLine textViewLine = VsWpfTextView.GetTextViewLineContainingBufferPosition(snapshotPoint.Position);
            if (textViewLine == null)
                return -1;

            double xCoordinate = VsWpfTextView.ViewportRight;

            SnapshotPoint? sourcePoint = null;
            for (int i = 0; i < 10; ++i) {
                sourcePoint =
                    textViewLine.GetBufferPositionFromXCoordinate(xCoordinate);
                if (sourcePoint != null)
                    break;
                xCoordinate--;
            }
            if (sourcePoint == null || !sourcePoint.HasValue)
                return (int)(VsWpfTextView.ViewportRight / ColumnWidth);

            SourcePoint sourceRangePoint = SourceRangeConverter.GetSourcePoint(sourcePoint.Value);
            if (sourceRangePoint.IsEmpty)
                return -1;

            return sourceRangePoint.Offset;
        }

        /// <summary>
        /// Prefers the first fully visible formatted line; if only partly visible lines exist it
        /// returns the first one, and it returns null for a missing or empty collection.
        /// </summary>
        ITextViewLine GetFirstVisibleLine(IWpfTextViewLineCollection lines) {
            if (lines == null || lines.Count == 0)
                return null;

            foreach (ITextViewLine line in lines) {
                if (line.VisibilityState == VisibilityState.FullyVisible)
                    return line;
            }

            return lines[0];
        }


        /// <summary>
        /// The Y coordinate is moved into view space by adding ViewportTop before the view line
        /// under it is looked up. The X coordinate goes to GetSourcePointFromLineAndXCoordinate,
        /// which adds horizontal scrolling. Line and column stay -1 when there is no view, no
        /// formatted line or no position.
        /// </summary>
        void GetLineAndColumn(System.Windows.Point wpfClientPoint, bool needToUpdateCoordinates, out int line, out int column) {
            line = -1;
            column = -1;
            if (VsWpfTextView == null)
                return;

            IWpfTextViewLineCollection textViewLines = VsWpfTextView.TextViewLines;
            // The first visible line is used only to check that any formatted lines exist before
            // the Y lookup.
            ITextViewLine firstVisibleLine = GetFirstVisibleLine(textViewLines);
            if (firstVisibleLine == null)
                return;

            double lineYCoord = wpfClientPoint.Y + VsWpfTextView.ViewportTop;
            ITextViewLine textViewLine = textViewLines.GetTextViewLineContainingYCoordinate(lineYCoord);

            SourcePoint sourcePoint = GetSourcePointFromLineAndXCoordinate(textViewLine, wpfClientPoint.X, needToUpdateCoordinates);
            if (!sourcePoint.IsEmpty) {
                line = sourcePoint.Line;
                column = sourcePoint.Offset;
            }
        }

        //return SourcePoint offset calculation with a scrolling support!!!
        SourcePoint GetSourcePointFromLineAndXCoordinate(ITextViewLine textViewLine, double xCoordinate, bool needToUpdateCoordinates) {
            // A missing view line or an unconnected visual element gives SourcePoint.Empty.
            if (textViewLine == null)
                return SourcePoint.Empty;
            FrameworkElement editorElement = GetTextViewVisualElement();
            PresentationSource source1 = PresentationSource.FromDependencyObject(editorElement);
            if (source1 == null)
                return SourcePoint.Empty;
            FrameworkElement hostControlElement = GetTextViewHostControl();
            if (editorElement == null || hostControlElement == null)
                return SourcePoint.Empty;

            // xOffset is the screen distance from the host control's origin to the editor
            // element's origin, which is the space taken by the margins left of the text.
            System.Windows.Point parentScreenPoint = hostControlElement.PointToScreen(new System.Windows.Point(0, 0));
            System.Windows.Point childScreenPoint = editorElement.PointToScreen(new System.Windows.Point(0, 0));

            double xOffset = childScreenPoint.X - parentScreenPoint.X;

            // For example, a host-relative X of 150 with a horizontal scroll of 30 and a margin
            // offset of 40 becomes 150 + 30 - 40 = 140 in text coordinates. The margin offset is
            // not subtracted when needToUpdateCoordinates is false, which is how the mouse path
            // passes positions already relative to the editor element.
            xCoordinate += HorizontalScrollPosition;
            if (xCoordinate > 0 && needToUpdateCoordinates)
                xCoordinate -= xOffset;

            // The insertion position is the caret slot nearest to the X coordinate, so a point
            // past the middle of a character resolves to the slot after it.
            return SourceRangeConverter.GetSourcePoint(textViewLine.GetInsertionBufferPositionFromXCoordinate(xCoordinate));
        }

        /// <summary>
        /// The WPF host is read from the native view's user data under the editor's host GUID; a
        /// native view without IVsUserData gives null.
        /// </summary>
        IWpfTextViewHost GetTextViewHost() {
            IVsUserData data = VsTextView as IVsUserData;
            if (data == null)
                return null;
            object obj2;
            Guid guidIWpfTextViewHost = Microsoft.VisualStudio.Editor.DefGuidList.guidIWpfTextViewHost;
            data.GetData(ref guidIWpfTextViewHost, out obj2);
            return (IWpfTextViewHost)obj2;
        }

        /// <summary>
        /// Uses offset 1 within the line, which only serves to locate the containing view line.
        /// </summary>
        ITextViewLine GetTextViewLine(int line) {
            return GetTextViewLine(line, 1);
        }

        /// <summary>
        /// Takes a 0-based line number and returns null for negative numbers or when there is no
        /// view or snapshot.
        /// </summary>
        ITextSnapshotLine GetSnapshotLine(int line) {
            if (line < 0 || CurrentSnapshot == null || line > CurrentSnapshot.LineCount || VsWpfTextView == null)
                return null;

            return CurrentSnapshot.GetLineFromLineNumber(line);
        }

        /// <summary>
        /// The VirtualSnapshotPoint places an offset past the line's end in virtual space, and its
        /// real Position is then used to find the formatted view line.
        /// </summary>
        ITextViewLine GetTextViewLine(int line, int offset) {
            ITextSnapshotLine snapshotLine = GetSnapshotLine(line);
            if (snapshotLine == null)
                return null;
            VirtualSnapshotPoint pos = new VirtualSnapshotPoint(snapshotLine, offset);
            return VsWpfTextView.GetTextViewLineContainingBufferPosition(pos.Position);
        }

        FrameworkElement GetTextViewHostControl() {
            return GetTextViewHost().HostControl;
        }

        FrameworkElement GetTextViewVisualElement() {
            if (VsWpfTextView == null)
                return null;
            return VsWpfTextView.VisualElement;
        }

        /// <summary>
        /// Returns the 0-based buffer line number where the view line starts, or -1 for null; for a
        /// wrapped line this is the buffer line shared by all its pieces.
        /// </summary>
        int GetLineNumber(ITextViewLine line) {
            if (line == null)
                return -1;
            return line.Start.GetContainingLine().LineNumber;
        }

        /// <summary>
        /// Draws the bitmap stretched into a rectangle of the requested width and height and
        /// renders that drawing into a new bitmap that keeps the source's DPI and pixel format.
        /// </summary>
        BitmapSource ResizeImageToFitBounds(DevExpress.ZenmeRix.Platform.Drawing.Rect rectangle, BitmapSource sourceBitmap) {
            Rect rect = new Rect(0, 0, rectangle.Width, rectangle.Height);
            DrawingVisual drawingVisual = new DrawingVisual();
            using (DrawingContext drawingContext = drawingVisual.RenderOpen()) {
                drawingContext.DrawImage(sourceBitmap, rect);
            }
            RenderTargetBitmap rtb = new RenderTargetBitmap(
                (int)rect.Width, //width 
                (int)rect.Height, //height 
                sourceBitmap.DpiX, //dpi x 
                sourceBitmap.DpiY, //dpi y 
                sourceBitmap.Format // pixelformat 
            );
            rtb.Render(drawingVisual);
            return rtb;
        }

        /// <summary>
        /// Converts a rectangle from host coordinates into pixel coordinates of the zoomed view
        /// image, where M11 and M22 of the editor's layout transform are the zoom factors. The left
        /// edge simplifies to (Left - offset.X) * zoom + offset.X, so only the text part is scaled
        /// and the margin keeps its own width. For example, a Left of 100, an offset of 40 and a
        /// zoom of 1.5 give 60 * 1.5 + 40 = 130. The top edge drops offset.Y and is scaled, and
        /// width and height are scaled directly.
        /// </summary>
        DevExpress.ZenmeRix.Platform.Drawing.Rect PerformScalingCorrections(DevExpress.ZenmeRix.Platform.Drawing.Rect sourceRect) {
            DevExpress.ZenmeRix.Platform.Drawing.Point offset = GetTextViewHostOffset();
            FrameworkElement editorElement = GetTextViewVisualElement();

            var left = (sourceRect.Left - (double)offset.X + ((double)offset.X / editorElement.LayoutTransform.Value.M11)) * editorElement.LayoutTransform.Value.M11;
            var top = (sourceRect.Top - (double)offset.Y + 0) * editorElement.LayoutTransform.Value.M22;
            var width = sourceRect.Width * editorElement.LayoutTransform.Value.M11;
            var height = sourceRect.Height * editorElement.LayoutTransform.Value.M22;

           return new DevExpress.ZenmeRix.Platform.Drawing.Rect(left, top, width, height);
        }

        protected override TextViewLines CreateTextViewLines() {
            return new WpfTextViewLines(this);
        }

        /// <summary>
        /// The cached display values are recomputed from the scroll information under a lock on
        /// this object. The minimum and maximum outputs of the two calls are not used here.
        /// </summary>
        protected override void CalcCoordinates() {
            base.CalcCoordinates();

            lock (this) {
                int minValue, maxValue;
                int visibleLineCount, topLine;
                int visibleColumnCount, leftColumn;

                this.GetVerticalScrollInfo(out minValue, out maxValue, out visibleLineCount, out topLine);
                this.GetHorizontalScrollInfo(out minValue, out maxValue, out visibleColumnCount, out leftColumn);

                CachedDisplayTopLine = topLine;
                CachedDisplayLeftColumn = leftColumn;
                CachedVisibleLineCount = visibleLineCount;
                CachedVisibleColumnCount = visibleColumnCount;
                CachedCoordinatesValid = true;
            }
        }

        protected override void CalcTopAndBottomLines() {
            base.CalcTopAndBottomLines();

            if (VsWpfTextView == null) {
                CachedTopLine = -1;
                CachedBottomLine = -1;
                return;
            }

            IWpfTextViewLineCollection textViewLines = VsWpfTextView.TextViewLines;
            if (textViewLines == null || textViewLines.Count == 0) {
                CachedTopLine = -1;
                CachedBottomLine = -1;
                return;
            }

            if (!CachedCoordinatesValid)
                CalcCoordinates();

            CachedTopLine = GetLineNumber(textViewLines.FirstVisibleLine);
            CachedBottomLine = GetLineNumber(textViewLines.LastVisibleLine);

            CachedTopLine++;
            CachedBottomLine++;

            CachedTopAndBottomLinesValid = true;
        }

        /// <summary>
        /// A zero-length range at the point is mapped into the view's snapshot. The point counts as
        /// visible only when a formatted view line holds it and no collapsed outlining region
        /// covers it.
        /// </summary>
        protected override bool CheckLineOffsetIsVisible(int line, int offset) {
            if (VsWpfTextView == null)
                return false;

            SourcePoint sourcePoint = new SourcePoint(line, offset);
            SourceRange sourceRange = new SourceRange(sourcePoint, sourcePoint);

            SnapshotSpan snapshotSpan = SourceRangeConverter.GetSnapshotSpan(VsWpfTextView.TextSnapshot, sourceRange);
            IWpfTextViewLine textViewLine = VsWpfTextView.TextViewLines.GetTextViewLineContainingBufferPosition(snapshotSpan.Start);
            if (textViewLine == null)
                return false;

            return !IsInCollapsedRegion(snapshotSpan);
        }

        /// <summary>
        /// Unsubscribes exactly as ehClosed does; if the view was already closed, the field is null
        /// and only the base disposal runs.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (_VsWpfTextView != null) {
                _VsWpfTextView.Closed -= ehClosed;
                _VsWpfTextView.LayoutChanged -= ehLayoutChanged;
                _VsWpfTextView.MouseHover -= ehMouseHover;
                _VsWpfTextView.ZoomLevelChanged -= ehZoomLevelChanged;
            }
            this._VsWpfTextView = null;
            base.Dispose(disposing);
        }

        protected override Point GetPointOfLineColumn(int line, int virtualOffset, bool logErrors, bool useDpiCorrection) {
            // A view the IDE gives no WPF editor answers as the core's view does (WPF's types are
            // touched only past this check: a runtime without WPF can't compile a method naming them).
            if (VsWpfTextView == null)
                return base.GetPointOfLineColumn(line, virtualOffset, logErrors, useDpiCorrection);
            return GetWpfPointOfLineColumn(line, virtualOffset, useDpiCorrection);
        }

        /// <summary>
        /// Line and offset arrive 1-based and are made 0-based. The result starts from the negative
        /// viewport scroll and adds the distance from the host's origin to the editor element's
        /// origin, so the point is in host-control coordinates. It returns Point.Empty when the
        /// element is missing or unconnected or when the view's snapshot lags behind the buffer.
        /// </summary>
        Point GetWpfPointOfLineColumn(int line, int virtualOffset, bool useDpiCorrection) {
            double clX = -VsWpfTextView.ViewportLeft;
            double clY = -VsWpfTextView.ViewportTop;

            double dpix = 1d;
            double dpiy = 1d;

            line--;
            virtualOffset--;

            FrameworkElement contentElement = GetTextViewVisualElement();
            if (contentElement == null)
                return Point.Empty;

            // TransformToDevice holds the monitor scale, for example 1.5 at 144 DPI, and it
            // multiplies the text bounds; without correction both factors stay 1.
            if (useDpiCorrection) {
                PresentationSource source = PresentationSource.FromVisual(contentElement);
                if (source != null) {
                    dpix = source.CompositionTarget.TransformToDevice.M11;
                    dpiy = source.CompositionTarget.TransformToDevice.M22;
                }
            }

            PresentationSource source1 = PresentationSource.FromDependencyObject(contentElement);
            if (source1 == null)
                return Point.Empty;

            if (!IsLayoutInSync)
                return Point.Empty;


            FrameworkElement hostControl = GetTextViewHostControl();

            System.Windows.Point view1ClientPoint = VsWpfTextView.VisualElement.PointToScreen(new System.Windows.Point(0d, 0d));
            System.Windows.Point view0ClientPoint = hostControl.PointToScreen(new System.Windows.Point(0d, 0d));

            clX += view1ClientPoint.X - view0ClientPoint.X;
            clY += view1ClientPoint.Y - view0ClientPoint.Y;

            if (line < 0 || line > CurrentSnapshot.LineCount || virtualOffset < 0)
                return Point.Empty;

            ITextSnapshotLine snapshotLine = CurrentSnapshot.GetLineFromLineNumber(line);
            // Rejects an offset so large that adding it to the line start wraps around to a
            // smaller position.
            if (snapshotLine.Start.Position + virtualOffset < snapshotLine.Start.Position)
                return Point.Empty;

            VirtualSnapshotPoint snapshotPoint = new VirtualSnapshotPoint(snapshotLine, virtualOffset);

            ITextViewLine textViewLine =
                VsWpfTextView.GetTextViewLineContainingBufferPosition(snapshotPoint.Position);

            TextBounds textBounds;
            // If the view line does not hold the position itself, the bounds of the view line's
            // first character are used instead.
            if (textViewLine.ContainsBufferPosition(snapshotPoint.Position))
                textBounds = textViewLine.GetCharacterBounds(snapshotPoint.Position);
            else {
                textBounds = textViewLine.GetCharacterBounds(textViewLine.Start);
            }
            LineTransform transform = textViewLine.LineTransform;
                

            // For example, a ViewportLeft of 20, a margin offset of 40 and a character Left of 120
            // at scale 1 give -20 + 40 + 120 = 140. Each virtual space past the line's end adds
            // one column width, so 3 spaces at width 7 add 21.
            double clientx = clX + (textBounds.Left * dpix);
            if (snapshotPoint.IsInVirtualSpace)
                clientx += snapshotPoint.VirtualSpaces * VsWpfTextView.FormattedLineSource.ColumnWidth;

            // TopSpace is the extra space that the line transform puts above the line's text.
            double clienty0 = transform.TopSpace;
            double clienty = clY;
            if (textViewLine.VisibilityState != VisibilityState.Unattached) {
                clienty += clienty0 + textBounds.Top;
                // Both the attached and the extrapolated branch scale Y by the DPI factor.
                clienty *= dpiy;
            }
            else {
                ITextViewLine nearestTextViewLine = snapshotPoint.Position < VsWpfTextView.TextViewLines.FormattedSpan.Start
                                                        ? VsWpfTextView.TextViewLines[0]
                                                        : VsWpfTextView.TextViewLines[VsWpfTextView.TextViewLines.Count - 1];

                int firstLine = CurrentSnapshot.GetLineNumberFromPosition((int)nearestTextViewLine.Start);

                clienty += clienty0 + nearestTextViewLine.Top + (nearestTextViewLine.Height * (snapshotLine.LineNumber - firstLine));
                clienty *= dpiy;
            }



            return WpfDrawingHelper.ToGdiPoint(new System.Windows.Point(clientx, clienty));
        }

        /// <summary>
        /// The anchor line is 1-based. A line with a layout is redisplayed at the same distance
        /// from the viewport top, which makes the view reformat around it without moving it; an
        /// unattached line or an anchor past the snapshot's line count does nothing.
        /// </summary>
        public override void ApplyLineTransformationsIfPossible(int anchorLine) {
            if (VsWpfTextView == null || anchorLine > VsWpfTextView.TextSnapshot.LineCount)
                return;
            ITextSnapshotLine snapshotLine = VsWpfTextView.TextSnapshot.GetLineFromLineNumber(anchorLine - 1);
            if (snapshotLine == null)
                return;

            VirtualSnapshotPoint snapshotPoint = new VirtualSnapshotPoint(snapshotLine, 1);
            IWpfTextViewLine textViewLine = VsWpfTextView.GetTextViewLineContainingBufferPosition(snapshotPoint.Position);

            if (textViewLine.VisibilityState != VisibilityState.Unattached)
                VsWpfTextView.DisplayTextLineContainingBufferPosition(textViewLine.Start,
                    textViewLine.Top - VsWpfTextView.ViewportTop,
                    ViewRelativePosition.Top);
        }

        /// <summary>
        /// Converts from visual-element coordinates to host coordinates by adding the margin
        /// offset; an empty point stays empty.
        /// </summary>
        public override Point GetHostElementPoint(Point visualPoint) {
            if (visualPoint.IsEmpty)
                return Point.Empty;

            DevExpress.ZenmeRix.Platform.Drawing.Point offset = GetTextViewHostOffset();

            return WpfDrawingHelper.ToGdiPoint(new System.Windows.Point(visualPoint.X + (double)offset.X, visualPoint.Y + (double)offset.Y));
        }

        /// <summary>
        /// Only the location is moved; the size is the same in both coordinate spaces.
        /// </summary>
        public override Rectangle GetHostElementRect(Rectangle visualRect) {
            if (visualRect.IsEmpty)
                return Rectangle.Empty;

            visualRect.Location = GetHostElementPoint(visualRect.Location);
            return visualRect;
        }

        /// <summary>
        /// The inverse of GetHostElementPoint: the margin offset is subtracted with no check for an
        /// empty point.
        /// </summary>
        public override Point GetVisualElementPoint(Point hostPoint) {
            DevExpress.ZenmeRix.Platform.Drawing.Point offset = GetTextViewHostOffset();

            return WpfDrawingHelper.ToGdiPoint(new System.Windows.Point(hostPoint.X - (double)offset.X, hostPoint.Y - (double)offset.Y));
        }

        /// <summary>
        /// Results are cached per SourcePoint until OnLayoutChanged. A miss computes the host point
        /// with GetPointOfLineColumn, turns it into visual-element coordinates and stores it while
        /// the cache lock is still held.
        /// </summary>
        public override Point GetVisualElementPoint(SourcePoint point) {
            if (point.IsEmpty)
                return Point.Empty;

            lock (_VisualElementPointCache) {
                Point cachedPoint;
                if (_VisualElementPointCache.TryGetValue(point, out cachedPoint))
                    return cachedPoint;
                Point hostPoint = GetPointOfLineColumn(point.Line, point.Offset);
                Point clientPoint = GetVisualElementPoint(hostPoint);
                _VisualElementPointCache.Add(point, clientPoint);
                return clientPoint;
            }
        }

        public override Point ToScreenPoint(Point clientPoint) {
            return VsWpfTextView == null ? base.ToScreenPoint(clientPoint) : ToWpfScreenPoint(clientPoint);
        }

        /// <summary>
        /// A point at or left of the margin offset is mapped through the host control, and any
        /// other point through the editor element after the offsets are removed. With a margin 40
        /// wide, X 30 goes through the host as is, while X 100 goes through the editor element as
        /// 60.
        /// </summary>
        Point ToWpfScreenPoint(Point clientPoint) {
            FrameworkElement contentElement = GetTextViewVisualElement();
            FrameworkElement hostControl = GetTextViewHostControl();

            if (contentElement == null || hostControl == null)
                return Point.Empty;

            PresentationSource source = PresentationSource.FromDependencyObject(contentElement);
            if (source == null)
                return Point.Empty;

            System.Windows.Point zeroPointScreenCoord = hostControl.PointToScreen(new System.Windows.Point(0, 0));
            System.Windows.Point zeroPointScreenCoord1 = contentElement.PointToScreen(new System.Windows.Point(0, 0));

            double globalXOffset = zeroPointScreenCoord1.X - zeroPointScreenCoord.X;
            double globalYOffset = zeroPointScreenCoord1.Y - zeroPointScreenCoord.Y;

            System.Windows.Point resultWpfPoint = WpfDrawingHelper.ToWpfPoint(clientPoint);
            System.Windows.Point locationOnScreen = new System.Windows.Point(0, 0);

            if (clientPoint.X <= globalXOffset) {
                locationOnScreen = hostControl.PointToScreen(resultWpfPoint);
            }
            else {
                resultWpfPoint.X -= globalXOffset;
                resultWpfPoint.Y -= globalYOffset;
                locationOnScreen = contentElement.PointToScreen(resultWpfPoint);
            }

            return WpfDrawingHelper.ToGdiPoint(locationOnScreen);
        }

        /// <summary>
        /// The screen point is first turned into editor-element coordinates and then shifted by the
        /// margin offset, which gives host coordinates to match GetPointOfLineColumn.
        /// </summary>
        public override Point ToClientPoint(Point screenPoint) {
            DevExpress.ZenmeRix.Platform.Drawing.Point offset = GetTextViewHostOffset();
            System.Windows.Point screenWpfPoint = WpfDrawingHelper.ToWpfPoint(screenPoint);

            FrameworkElement contentElement = GetTextViewVisualElement();
            if (contentElement == null)
                return Point.Empty;

            PresentationSource source = PresentationSource.FromDependencyObject(contentElement);
            if (source == null)
                return Point.Empty;

            System.Windows.Point resultWpfPoint = contentElement.PointFromScreen(screenWpfPoint);

            resultWpfPoint.X += (double)offset.X;
            resultWpfPoint.Y += (double)offset.Y;

            return WpfDrawingHelper.ToGdiPoint(resultWpfPoint);
        }

        /// <summary>
        /// Both corners are mapped separately, and absolute differences keep the size positive
        /// whichever corner lands further left or up.
        /// </summary>
        public override Rectangle ToScreenRect(Rectangle clientRect) {
            Point p1 = ToScreenPoint(clientRect.Location);
            Point p2 = ToScreenPoint(new Point(clientRect.Right, clientRect.Bottom));

            int width = Math.Abs(p2.X - p1.X);
            int height = Math.Abs(p2.Y - p1.Y);
            return new Rectangle(p1, new Size(width, height));
        }

        public override void SetFocus() {
            // A view without the IDE's WPF editor (a host that has none) has nothing to focus; the
            // WPF calls are apart, so such a host needs no WPF to get here.
            if (VsWpfTextView == null)
                return;
            FocusVisualElement();
        }

        /// <summary>
        /// Focus is requested only while the element is connected to a presentation source.
        /// </summary>
        void FocusVisualElement() {
            FrameworkElement content = GetTextViewVisualElement();
            if (content == null)
                return;

            PresentationSource source = PresentationSource.FromDependencyObject(content);
            if (source == null)
                return;
            content.Focus();
        }

        /// <summary>
        /// The integer point of the display position comes from GetPointFromLineAndColumn. The
        /// character's bounds then add a fraction of its width and height, cut to an integer. For
        /// example, a PercentageOfColumnWidth of 0.5 on a character 7 wide adds 3, not 3.5.
        /// </summary>
        public override bool GetPoint(DocPoint point, out Point result) {
            if (VsWpfTextView == null)
                return base.GetPoint(point, out result);
            result = Point.Empty;

            if (!GetPointFromLineAndColumn(point.Row, point.Column, out result)) {
                result = Point.Empty;
                return false;
            }

            // The display column is turned into a character offset so that the right character's
            // bounds are measured.
            SourcePoint sourcePoint = GetSourcePoint(point);
            ITextSnapshot snapshot = CurrentSnapshot;
            SnapshotPoint snapshotPoint = SourceRangeConverter.GetSnapshotPoint(CurrentSnapshot, sourcePoint);
            IWpfTextViewLine textViewLine = VsWpfTextView.GetTextViewLineContainingBufferPosition(snapshotPoint);
            if (textViewLine == null) {
                result = Point.Empty;
                return false;
            }

            TextBounds textBounds = textViewLine.GetCharacterBounds(snapshotPoint);
            result = new Point(result.X + (int)(point.PercentageOfColumnWidth * textBounds.Width),
                result.Y + (int)(point.PercentageOfRowHeight * textBounds.Height));

            return true;
        }

        /// <summary>
        /// The line is 1-based. The X coordinate is treated as host-relative, so the margin offset
        /// is taken off before the column is resolved; -1 means no view line or no position.
        /// </summary>
        public override int GetColumnFromLineAndXCoordinate(int line, double xCoordinate) {
            ITextViewLine textViewLine = GetTextViewLine(line - 1);
            SourcePoint sourcePoint = GetSourcePointFromLineAndXCoordinate(textViewLine, xCoordinate, true);
            if (sourcePoint.IsEmpty)
                return -1;

            return sourcePoint.Offset;
        }

        /// <summary>
        /// The client point comes in device pixels, and TransformFromDevice turns it into WPF
        /// units, so at a scale of 1.5 an X of 150 becomes 100. Host-relative correction is then
        /// applied.
        /// </summary>
        public override void GetLineAndColumn(Point clientPoint, out int line,
            out int column) {
            line = -1;
            column = -1;

            FrameworkElement ownerControl = GetTextViewVisualElement();
            PresentationSource source = ownerControl != null ? PresentationSource.FromVisual(ownerControl) : null;

            System.Windows.Point wpfClientPoint = WpfDrawingHelper.ToWpfPoint(clientPoint);
            if (source != null)
                wpfClientPoint = source.CompositionTarget.TransformFromDevice.Transform(wpfClientPoint);

            GetLineAndColumn(wpfClientPoint, true, out line, out column);
        }

        /// <summary>
        /// Mouse.GetPosition is already relative to the editor element, so the margin offset is not
        /// subtracted again.
        /// </summary>
        public override void GetLineAndColumnUnderMouse(out int lineNumber,
            out int column) {
            lineNumber = -1;
            column = -1;
            FrameworkElement ownerControl = GetTextViewVisualElement();
            if (ownerControl == null)
                return;

            PresentationSource source = PresentationSource.FromDependencyObject(ownerControl);
            if (source == null)
                return;

            System.Windows.Point wpfClientPoint = Mouse.GetPosition(ownerControl);
            GetLineAndColumn(wpfClientPoint, false, out lineNumber, out column);
        }

        public override void LockView() {
        }

        public override void UnlockView() {
        }

        /// <summary>
        /// Hides the view's caret; with no view or no caret nothing changes.
        /// </summary>
        public override void HideCaret() {
            if (VsWpfTextView == null)
                return;

            ITextCaret caret = VsWpfTextView.Caret;
            if (caret == null)
                return;

            caret.IsHidden = true;
        }

        /// <summary>
        /// Shows the view's caret again; with no view or no caret nothing changes.
        /// </summary>
        public override void ShowCaret() {
            if (VsWpfTextView == null)
                return;

            ITextCaret caret = VsWpfTextView.Caret;
            if (caret == null)
                return;

            caret.IsHidden = false;
        }

        /// <summary>
        /// Focus goes to the editor element only while it is connected to a presentation source.
        /// </summary>
        public override void Activate() {
            FrameworkElement element = GetTextViewVisualElement();
            if (element == null)
                return;

            PresentationSource source = PresentationSource.FromDependencyObject(element);
            if (source == null)
                return;

            element.Focus();
        }

        /// <summary>
        /// Returns the horizontal scale factor of the device transform, such as 1.25 at 120 DPI,
        /// not a dots-per-inch count; it returns 1 when the host is not connected.
        /// </summary>
        protected override double GetDpiX() {
            PresentationSource presentationSource = PresentationSource.FromVisual(GetTextViewHostControl());
            if (presentationSource != null && presentationSource.CompositionTarget != null) {
                Matrix rr = presentationSource.CompositionTarget.TransformToDevice;

                return presentationSource.CompositionTarget.TransformToDevice.M11;
            }

            return 1d;
        }

        /// <summary>
        /// Returns the vertical scale factor in the same way, with 1 as the fallback.
        /// </summary>
        protected override double GetDpiY() {
            PresentationSource presentationSource = PresentationSource.FromVisual(GetTextViewHostControl());
            if (presentationSource != null && presentationSource.CompositionTarget != null) {
                Matrix transformationMatrix = presentationSource.CompositionTarget.TransformToDevice;

                return presentationSource.CompositionTarget.TransformToDevice.M22;
            }
            return 1d;
        }

        /// <summary>
        /// Renders the whole host control, margins included, into a Pbgra32 bitmap. The DPI is 96
        /// times the device scale, and the pixel size is the actual size times the layout
        /// transform's scale.
        /// </summary>
        public override Image GetTextViewImage() {
            FrameworkElement compositionContext = GetTextViewHostControl();
            PresentationSource presentationSource = PresentationSource.FromVisual(compositionContext);

            double dpiX = 96;
            double dpiY = 96;
            int width, height;

            if (presentationSource != null && presentationSource.CompositionTarget != null) {
                Matrix transformationMatrix = presentationSource.CompositionTarget.TransformToDevice;
                dpiX = dpiX * transformationMatrix.M11;
                dpiY = dpiY * transformationMatrix.M22;
            }
            width = (int)(compositionContext.ActualWidth * compositionContext.LayoutTransform.Value.M11);
            height = (int)(compositionContext.ActualHeight * compositionContext.LayoutTransform.Value.M22);

            RenderTargetBitmap rtb = new RenderTargetBitmap(width, height, dpiX, dpiY, PixelFormats.Pbgra32);
            rtb.Render(compositionContext);
            return new Image(rtb);
        }

        /// <summary>
        /// Crops a rectangle from the full view image and scales the crop back to the requested
        /// size. Stride is the bytes per row rounded up, so 100 pixels at 32 bits give (3200 + 7) /
        /// 8 = 400. The region is copied from the base bitmap at positions corrected for zoom.
        /// </summary>
        public override Image GetTextViewImage(DevExpress.ZenmeRix.Platform.Drawing.Rect rectangle) {
            Image wpfBaseViewImage = GetTextViewImage();
            DevExpress.ZenmeRix.Platform.Drawing.Rect translatedRectangle = PerformScalingCorrections(rectangle);
            if (wpfBaseViewImage == null)
                return null;

            RenderTargetBitmap baseBitmap = wpfBaseViewImage.GetSpecificImage<RenderTargetBitmap>() as RenderTargetBitmap;
            if (baseBitmap == null)
                return null;
            PixelFormat pf = baseBitmap.Format;
            int width = (int)translatedRectangle.Width;
            int height = (int)translatedRectangle.Height;
            int stride = (width * pf.BitsPerPixel + 7) / 8;
            byte[] pixels = new byte[stride * height];
            Int32Rect region = new Int32Rect((int)translatedRectangle.X, (int)translatedRectangle.Y, width, height);
            baseBitmap.CopyPixels(region, pixels, stride, 0);

            BitmapSource result = BitmapSource.Create(width, height, 96, 96, pf, null, pixels, stride);

            result = ResizeImageToFitBounds(rectangle, result);
            return new Image(result);
        }

        /// <summary>
        /// Without DPI correction, the rectangle stays in WPF units.
        /// </summary>
        public override DevExpress.ZenmeRix.Platform.Drawing.Rect GetRectangleFromSourceRange(SourceRange sourceRange) {
            return GetRectangleFromSourceRange(sourceRange, false);
        }

        public override DevExpress.ZenmeRix.Platform.Drawing.Rect GetRectangleFromSourceRange(SourceRange sourceRange, bool useDpiCorrection) {
            SourceRange logicalRange = sourceRange.LogicalRange;
            SourcePoint start = logicalRange.Start;
            SourcePoint end = logicalRange.End;

            Point locationOnWinControl1 = GetPoint(start.Line, start.Offset, useDpiCorrection);
            Point locationOnWinControl2 = GetPoint(end.Line, end.Offset, useDpiCorrection);

            double width = Math.Abs(locationOnWinControl2.X - locationOnWinControl1.X);
            double height = 0;
            double dpiY = 1;
            if (useDpiCorrection)
                dpiY = DpiY;
            for (int lineNumber = start.Line - 1; lineNumber <= end.Line - 1; lineNumber++) {
                ITextViewLine viewLine = GetTextViewLine(lineNumber);
                if (viewLine != null)
                    height += viewLine.TextHeight * dpiY;
            }
            return new DevExpress.ZenmeRix.Platform.Drawing.Rect(locationOnWinControl1.X, locationOnWinControl1.Y, width, height);
        }

        public override void UnlockView(bool invalidate) {
        }

        /// <summary>
        /// The font size is multiplied by FontScalingFactor to go from points to WPF units, so a
        /// 9-point font is measured at 12. When display formatting is requested, the text is
        /// measured a second time in Display mode and that result replaces the first.
        /// </summary>
        [Obsolete("Use MeasureString(string text, string fontName, double fontSize, FontStyle fontStyle, bool useDisplayFormat) instead.")]
        public override SizeF MeasureString(string text, Font font,
                                            bool useDisplayFormat) {
            Typeface typeface = new Typeface(font.Name);
            Brush whiteBrush = Brushes.Black;
            double size = (font.Size * FontScalingFactor);
            FormattedText ft = new FormattedText(text,
                                               System.Globalization.CultureInfo.InvariantCulture,
                                               FlowDirection.LeftToRight,
                                               typeface,
                                               size,
                                               whiteBrush);
            if (useDisplayFormat)
                ft = new FormattedText(text,
                    System.Globalization.CultureInfo.InvariantCulture,
                    FlowDirection.LeftToRight,
                    typeface,
                    size,
                    whiteBrush,
                    new NumberSubstitution(), TextFormattingMode.Display);
            return new SizeF((float)ft.Width, (float)ft.Height);
        }

        /// <summary>
        /// Measuring is delegated to PlatformEngine with this view as context.
        /// </summary>
        public override DevExpress.ZenmeRix.Platform.Drawing.Size MeasureString(string text, string fontName, double fontSize,
            FontStyle fontStyle, bool useDisplayFormat) {
            return PlatformEngine.MeasureString<WpfTextView>(this, text, fontName, fontSize, fontStyle, useDisplayFormat);
        }
        

        /// <summary>
        /// Computes the character rectangles at both ends of the range and the points at the given
        /// fractions of each. The offset is set to the negative margin offset. If anything throws,
        /// whatever geometry holds at that moment is returned, which is Zero when the failure comes
        /// before construction.
        /// </summary>
        public override ElementFrameGeometry CalculateGeometry(SourceRange range, DevExpress.ZenmeRix.Platform.Drawing.Point startFraction, DevExpress.ZenmeRix.Platform.Drawing.Point endFraction) {
            ElementFrameGeometry geometry = ElementFrameGeometry.Zero;
            if (range.IsEmpty || VsWpfTextView == null)
                return geometry;
            try {
                ITextSnapshot currentSnapshot = VsWpfTextView.TextSnapshot;
                DevExpress.ZenmeRix.Platform.Drawing.Rect startRect = GetCharRect(SourceRangeConverter.GetSnapshotPoint(currentSnapshot, range.Start));
                DevExpress.ZenmeRix.Platform.Drawing.Point start = GetCharPoint(startRect, (double)startFraction.X, (double)startFraction.Y);
                DevExpress.ZenmeRix.Platform.Drawing.Rect endRect = GetCharRect(SourceRangeConverter.GetSnapshotPoint(currentSnapshot, range.End));
                DevExpress.ZenmeRix.Platform.Drawing.Point end = GetCharPoint(endRect, (double)endFraction.X, (double)endFraction.Y);
                geometry = new ElementFrameGeometry(start, startRect, end, endRect);
                var offset = GetTextViewHostOffset();
                geometry.Offset = new DevExpress.ZenmeRix.Platform.Drawing.Point(-(double)offset.X, -(double)offset.Y);
                return geometry;
            } catch {
                return geometry;
            }
        }

        /// <summary>
        /// The rectangle sits at the character's visual-element point and takes its width and
        /// height from the character bounds of the view line.
        /// </summary>
        public DevExpress.ZenmeRix.Platform.Drawing.Rect GetCharRect(SnapshotPoint snapshotPoint) {
            DevExpress.ZenmeRix.Platform.Drawing.Point start = GetPoint(snapshotPoint);
            IWpfTextViewLine textViewLine = VsWpfTextView.GetTextViewLineContainingBufferPosition(snapshotPoint);
            TextBounds bt = textViewLine.GetCharacterBounds(snapshotPoint);
            DevExpress.ZenmeRix.Platform.Drawing.Point end = new DevExpress.ZenmeRix.Platform.Drawing.Point((double)start.X + bt.Width, (double)start.Y + bt.Height);
            return new DevExpress.ZenmeRix.Platform.Drawing.Rect((double)start.X, (double)start.Y, Math.Abs((double)end.X - (double)start.X), Math.Abs((double)end.Y - (double)start.Y));
        }
        /// <summary>
        /// The host point from the line/offset overload is shifted by the negative margin offset,
        /// so the result is in visual-element coordinates.
        /// </summary>
        public DevExpress.ZenmeRix.Platform.Drawing.Point GetPoint(SnapshotPoint snapshotPoint) {
            DevExpress.ZenmeRix.Platform.Drawing.Point offset = GetTextViewHostOffset();
            SourcePoint point = SourceRangeConverter.GetSourcePoint(snapshotPoint);
            System.Drawing.Point result = GetPoint(point.Line, point.Offset);
            return new DevExpress.ZenmeRix.Platform.Drawing.Point(result.X - (double)offset.X, result.Y - (double)offset.Y);
        }

        /// <summary>
        /// For example, a rectangle at (10, 20) of size 7 by 16 with fractions 0.5 and 1 gives
        /// (13.5, 36).
        /// </summary>
        public DevExpress.ZenmeRix.Platform.Drawing.Point GetCharPoint(DevExpress.ZenmeRix.Platform.Drawing.Rect rect, double xFraction, double yFraction) {
            return new DevExpress.ZenmeRix.Platform.Drawing.Point(rect.X + xFraction * rect.Width, rect.Y + yFraction * rect.Height);
        }

        /// <summary>
        /// Both caches depend on layout, so the point cache is emptied and the offset flag cleared,
        /// each under its own lock.
        /// </summary>
        public override void OnLayoutChanged() {
            base.OnLayoutChanged();
            lock (_VisualElementPointCache)
                _VisualElementPointCache.Clear();
            lock (_CachedOffsetValuesSync)
                _HasCachedOffsetValues = false;
        }

        public override void GetTextViewHostOffset(out double xOffset, out double yOffset) {
            if (VsWpfTextView == null)
                base.GetTextViewHostOffset(out xOffset, out yOffset);
            else
                GetWpfTextViewHostOffset(out xOffset, out yOffset);
        }

        /// <summary>
        /// Returns the cached offset when it is valid. Otherwise it measures the editor element's
        /// screen origin minus the host control's. With no presentation source, no host or an
        /// exception during measuring, it reports 0 and 0 and caches nothing, so the next call
        /// tries again.
        /// </summary>
        void GetWpfTextViewHostOffset(out double xOffset, out double yOffset) {
            lock (_CachedOffsetValuesSync) {
                if (_HasCachedOffsetValues) {
                    xOffset = _CachedXOffset;
                    yOffset = _CachedYOffset;
                    return;
                }
            }

            xOffset = 0;
            yOffset = 0;
            
            var zeroLevelElement = GetTextViewVisualElement();
            // PointToScreen needs the element to be connected to a presentation source, so it is
            // checked before the screen measurement.
            if (PresentationSource.FromDependencyObject(zeroLevelElement) == null)
                return;
            try {
                System.Windows.Point parentScreenPoint = zeroLevelElement.PointToScreen(new System.Windows.Point(0, 0));
                var hostControl = GetTextViewHost();
                if (hostControl == null)
                    return;
                System.Windows.Point childScreenPoint = hostControl.HostControl.PointToScreen(new System.Windows.Point(0, 0));
                xOffset = parentScreenPoint.X - childScreenPoint.X;
                yOffset = parentScreenPoint.Y - childScreenPoint.Y;

                lock (_CachedOffsetValuesSync) {
                    _CachedXOffset = xOffset;
                    _CachedYOffset = yOffset;
                    _HasCachedOffsetValues = true;
                }
            }
            catch {
            }
        }


        public override void Invalidate() {
        }

        /// <summary>
        /// True as soon as any collapsed region intersects the span; the loop returns on its first
        /// item.
        /// </summary>
        public bool IsInCollapsedRegion(SnapshotSpan span) {
            IOutliningManager outliningManager = GetOutliningManager();
            if (outliningManager == null)
                return false;
            IEnumerable<ICollapsed> collapsedRegions = outliningManager.GetCollapsedRegions(span);
            if (collapsedRegions == null)
                return false;
            foreach (ICollapsed region in collapsedRegions)
                return true;

            return false;
        }

        /// <summary>
        /// The line number is 1-based. The line starts a region when any outlining region touching
        /// the line has its start point on the line, its line break included.
        /// </summary>
        public bool StartsRegion(int lineNumber) {
            ITextSnapshotLine snapshotLine = GetSnapshotLine(lineNumber - 1);
            if (snapshotLine == null)
                return false;

            IOutliningManager outliningManager = GetOutliningManager();
            if (outliningManager == null)
                return false;

            IEnumerable<ICollapsible> allRegions = outliningManager.GetAllRegions(snapshotLine.Extent);
            if (allRegions == null)
                return false;

            foreach (ICollapsible collapsing in allRegions) {
                SnapshotPoint collapsingStart = collapsing.Extent.GetStartPoint(CurrentSnapshot);
                if (snapshotLine.ExtentIncludingLineBreak.Contains(collapsingStart))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The same test as StartsRegion, but on each region's end point.
        /// </summary>
        public bool EndsRegion(int lineNumber) {
            ITextSnapshotLine snapshotLine = GetSnapshotLine(lineNumber - 1);
            if (snapshotLine == null)
                return false;

            IOutliningManager outliningManager = GetOutliningManager();
            if (outliningManager == null)
                return false;

            IEnumerable<ICollapsible> allRegions = outliningManager
                .GetAllRegions(snapshotLine.Extent);
            if (allRegions == null)
                return false;

            foreach (ICollapsible collapsing in allRegions) {
                SnapshotPoint collapsingStart = collapsing.Extent.GetEndPoint(CurrentSnapshot);
                if (snapshotLine.ExtentIncludingLineBreak.Contains(collapsingStart))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The line number is 1-based; the whole line is tested against collapsed regions.
        /// </summary>
        public bool InCollapsedRegion(int lineNumber) {
            ITextSnapshotLine snapshotLine = GetSnapshotLine(lineNumber - 1);
            if (snapshotLine == null)
                return false;

            return IsInCollapsedRegion(snapshotLine.Extent);
        }

        /// <summary>
        /// For each collapsed region touching the line of pos: if the region starts on this line,
        /// pos counts as inside when its offset is past the start, or equal to it with checkStart.
        /// If the region ends on this line, pos counts when its offset is before the end, or equal
        /// to it with checkEnd. For a region starting at offset 10, offset 12 matches, and offset
        /// 10 matches only with checkStart.
        /// </summary>
        public bool InCollapsedRegion(SourcePoint pos, bool checkStart, bool checkEnd) {
            IOutliningManager outliningManager = GetOutliningManager();
            if (outliningManager == null)
                return false;

            ITextSnapshotLine snapshotLine = GetSnapshotLine(pos.Line - 1);
            if (snapshotLine == null)
                return false;

            IEnumerable<ICollapsed> collapsedRegions = outliningManager.GetCollapsedRegions(snapshotLine.Extent);
            if (collapsedRegions == null)
                return false;

            foreach (ICollapsible region in collapsedRegions) {
                SnapshotPoint startPoint = region.Extent.GetStartPoint(CurrentSnapshot);
                SourcePoint startPointSourcePoint = SourceRangeConverter.GetSourcePoint(startPoint);
                if (snapshotLine.ExtentIncludingLineBreak.Contains(startPoint)
                    && ((checkStart && pos.Offset == startPointSourcePoint.Offset) || (pos.Offset > startPointSourcePoint.Offset)))
                    return true;

                SnapshotPoint endPoint = region.Extent.GetEndPoint(CurrentSnapshot);
                SourcePoint endPointSourcePoint = SourceRangeConverter.GetSourcePoint(endPoint);
                if (snapshotLine.ExtentIncludingLineBreak.Contains(endPoint)
                    && ((checkEnd && pos.Offset == endPointSourcePoint.Offset) || (pos.Offset < endPointSourcePoint.Offset)))
                    return true;
            }
            return false;
        }


        /// <summary>
        /// Scrolls only when the view and its scroller exist.
        /// </summary>
        public void ScrollVerticallyByPixels(double distanceToScroll) {
            if (VsWpfTextView != null && VsWpfTextView.ViewScroller != null)
                VsWpfTextView.ViewScroller.ScrollViewportVerticallyByPixels(distanceToScroll);
        }

        public void ScrollHorizontallyByPixels(double distanceToScroll) {
            if (VsWpfTextView != null && VsWpfTextView.ViewScroller != null)
                VsWpfTextView.ViewScroller.ScrollViewportHorizontallyByPixels(distanceToScroll);
        }

        #region Properties

        /// <summary>
        /// Aggregate focus counts focus anywhere inside the editor's visual tree.
        /// </summary>
        public override bool IsFocused { get { return VsWpfTextView != null ? VsWpfTextView.HasAggregateFocus : base.IsFocused; } }

        public override int TabSize {
            get {
                return VsWpfTextView.FormattedLineSource.TabSize;
            }
        }

        /// <summary>
        /// Convert.ToInt32 rounds the column width, so 7.2 becomes 7.
        /// </summary>
        public override int SpaceWidth {
            get {
                return Convert.ToInt32(VsWpfTextView.FormattedLineSource.ColumnWidth);
            }
        }

        /// <summary>
        /// The rectangle starts at the origin and spans the viewport size plus the margin offset,
        /// so an 800 by 600 viewport with a 40 by 0 offset gives 840 by 600.
        /// </summary>
        public override Rectangle Bounds {
            get {
                DevExpress.ZenmeRix.Platform.Drawing.Point offset = GetTextViewHostOffset();
                DevExpress.ZenmeRix.Platform.Drawing.Rect screenRect = new DevExpress.ZenmeRix.Platform.Drawing.Rect(0, 0, this.Width + offset.X.Value, this.Height + offset.Y.Value);
                return screenRect.ConvertTo<Rectangle>();
            }
        }

        /// <summary>
        /// In sync only when both snapshots exist and have the same version number; a missing
        /// snapshot counts as version -1 and gives false.
        /// </summary>
        public override bool IsLayoutInSync {
            get {
                if (VsWpfTextView == null)
                    return false;

                ITextSnapshot slTextViewSnapshot = VsWpfTextView.TextSnapshot;
                ITextSnapshot bufferSnapshot = VsWpfTextView.TextBuffer.CurrentSnapshot;
                int svn = slTextViewSnapshot != null ? slTextViewSnapshot.Version.VersionNumber : -1;
                int bvn = bufferSnapshot != null ? bufferSnapshot.Version.VersionNumber : -1;
                return svn >= 0 && svn == bvn;
            }
        }

        /// <summary>
        /// Maps the top-left and bottom-right corners of Bounds to the screen and takes their
        /// difference as the size.
        /// </summary>
        public override Rectangle ScreenBounds {
            get {
                Point p1 = ToScreenPoint(Bounds.Location);
                Point p2 = ToScreenPoint(new Point(Bounds.Right, Bounds.Bottom));
                return new Rectangle(p1, new Size(p2.X - p1.X, p2.Y - p1.Y));
            }
        }

        /// <summary>
        /// Convert.ToInt32 rounds half to even, so a viewport width of 800.5 gives 800.
        /// </summary>
        public override int Width {
            get {
                return VsWpfTextView == null ? base.Width : Convert.ToInt32(VsWpfTextView.ViewportWidth);
            }
        }

        public override int Height {
            get {
                return VsWpfTextView == null ? base.Height : Convert.ToInt32(VsWpfTextView.ViewportHeight);
            }
        }

        public override double TextLineHeight {
            get {
                return VsWpfTextView.LineHeight;
            }
        }

        /// <summary>
        /// 4/3 is 96 divided by 72, the factor from typographic points to WPF units.
        /// </summary>
        public override double FontScalingFactor {
            get { return 4d / 3d; }
        }

        /// <summary>
        /// The margin width is read as the horizontal host-to-editor offset, cut to an integer.
        /// </summary>
        public override int GutterWidth {
            get {
                return (int)(GetTextViewHostOffset().X.Value);
            }
        }
        /// <summary>
        /// Decorations need the editor element to be in a connected visual tree, because the
        /// coordinate methods call PointToScreen on it.
        /// </summary>
        public override bool CanBeDecorated {
            get {
                FrameworkElement visualElement = GetTextViewVisualElement();
                return visualElement != null && PresentationSource.FromDependencyObject(visualElement) != null;
            }
        }
        #endregion
    }
}
