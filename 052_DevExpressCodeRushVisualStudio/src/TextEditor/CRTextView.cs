/*
 * Adapts a Visual Studio editor view, held both as a COM IVsTextView and as a WPF IWpfTextView, to
 * the CodeRush ITextView contract. It covers coordinate conversion between buffer positions, the
 * text visual element, its host control and the screen, along with visibility, outlining,
 * scrolling, per-feature line transformations and bitmap snapshots of the editor. Most geometry
 * queries go through snapshot lines and formatted view lines, and they return null, false or a
 * default Point when a position is out of range or the view is in the middle of a layout. The
 * offset between the text visual element and its host control is measured from their screen
 * origins and cached. Both cached values are cleared on each layout or zoom change, before this
 * class raises its own LayoutChanged or ZoomLevelChanged event. Callers must call UnregisterEvents
 * to detach this object, its caret and its selection from the WPF view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DevExpress.CodeRush.Platform.Collections;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.VisualStudio.LineTransformations;
using DevExpress.CodeRush.Win32;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Formatting;
using Microsoft.VisualStudio.Text.Outlining;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Utilities;
using ITextBuffer = DevExpress.CodeRush.TextEditor.ITextBuffer;
using ITextView = DevExpress.CodeRush.TextEditor.ITextView;
using ITextCaret = DevExpress.CodeRush.TextEditor.ITextCaret;
using ITextSelection = DevExpress.CodeRush.TextEditor.ITextSelection;
using Size = System.Windows.Size;

namespace DevExpress.CodeRush.VisualStudio.TextEditor
{
    /// <summary>
    /// Wraps one WPF text view together with the COM view passed alongside it. The caret and
    /// selection wrappers are created once in the constructor and share this instance. The
    /// outlining manager, property collection and options wrappers are created on first use and
    /// reused afterwards.
    /// </summary>
    public class CRTextView : ITextView
    {
        /// <summary>
        /// COM-interop view, used for scrolling, span visibility, the hiding layer and the
        /// active-view comparison in IsActive.
        /// </summary>
        IVsTextView vsTextView;
        /// <summary>
        /// WPF view that supplies snapshots, formatted lines, viewport metrics, outlining and the
        /// visual element for every geometry query.
        /// </summary>
        IWpfTextView wpfTextView;
        IOutliningManager outliningManager;
        CRTextCaret crTextCaret;
        CRTextSelection crTextSelection;
        /// <summary>
        /// Line transformations keyed by feature tag, so each feature keeps its own per-line
        /// spacing and scale. The dictionary stays null until the first SetLineTransformation call,
        /// and every reader treats null as "no transformations".
        /// </summary>
        Dictionary<object, LineTransformationHolder> lineTransformations;
        CRPropertyCollection properties;
        CRTextViewOptions options;
        /// <summary>
        /// Cached offset of the text visual element inside the host control. Null means it must be
        /// measured again; both values are set or cleared together.
        /// </summary>
        double? storedXOffset;
        double? storedYOffset;

        /// <summary>
        /// Hooks the zoom and layout events first and clears the cached offsets, so the first
        /// coordinate query measures the offset fresh. The caret and selection wrappers receive
        /// this view and the same event source and must later be detached through UnregisterEvents.
        /// </summary>
        public CRTextView(IVsTextView vsView, IWpfTextView wpfTextView, IVSEvents vsEvents)
        {
            vsTextView = vsView;
            this.wpfTextView = wpfTextView;
            this.wpfTextView.ZoomLevelChanged += WpfTextView_ZoomLevelChanged;
            this.wpfTextView.LayoutChanged += WpfTextView_LayoutChanged;
            ClearCachedOffsets();
            crTextCaret = new CRTextCaret(this, wpfTextView.Caret, vsEvents);
            crTextSelection = new CRTextSelection(this, wpfTextView.Selection);
        }

        /// <summary>
        /// Both values are nulled together because TryGetTextViewHostOffset trusts the cache only
        /// when both are present.
        /// </summary>
        void ClearCachedOffsets()
        {
            storedXOffset = null;
            storedYOffset = null;
        }

        /// <summary>
        /// A layout can move the text area inside its host (margins appear or resize), so the
        /// cached offset is dropped before listeners are told. A listener that asks for coordinates
        /// therefore gets freshly measured values.
        /// </summary>
        void WpfTextView_LayoutChanged(object sender, TextViewLayoutChangedEventArgs e)
        {
            ClearCachedOffsets();
            OnLayoutChanged();
        }

        /// <summary>
        /// Zooming rescales the visual element relative to its host, which makes the cached offset
        /// stale; it is cleared before the event is raised, in the same order as the layout
        /// handler.
        /// </summary>
        void WpfTextView_ZoomLevelChanged(object sender, ZoomLevelChangedEventArgs e)
        {
            ClearCachedOffsets();
            OnZoomLevelChanged();
        }

        void OnZoomLevelChanged()
        {
            ZoomLevelChanged?.Invoke(this, EventArgs.Empty);
        }

        void OnLayoutChanged()
        {
            LayoutChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Maps a formatted view line to the buffer line containing its start. With word wrap,
        /// several view lines can share one buffer line number. A null line gives null, which
        /// callers turn into -1.
        /// </summary>
        int? GetLineNumber(ITextViewLine line)
        {
            if (line == null)
                return null;
             return line.Start.GetContainingLine().LineNumber;
        }

        /// <summary>
        /// Returns the offset of the text visual element's origin from the host control's origin,
        /// in screen units. Example: visual element at screen (540, 300) and host at (500, 300)
        /// gives (40, 0). It returns false, with zero offsets and a cleared cache, when measuring
        /// is not possible.
        /// </summary>
        bool TryGetTextViewHostOffset(out double xOffset, out double yOffset)
        {
            xOffset = 0;
            yOffset = 0;

            FrameworkElement visualElement = wpfTextView.VisualElement;

            // PointToScreen needs the element to be connected to a PresentationSource, and an
            // out-of-sync layout could report positions from an older snapshot. Either condition
            // invalidates the cache, so later calls measure again once the view recovers.
            if ((visualElement == null) || (System.Windows.PresentationSource.FromDependencyObject(visualElement) == null) || !IsLayoutInSync())
            {
                ClearCachedOffsets();
                return false;
            }

            FrameworkElement textViewHostControl = GetTextViewHostControl();
            if (textViewHostControl == null)
            {
                ClearCachedOffsets();
                return false;
            }

            // The cache is used only after the validity checks above pass, so a detached or
            // out-of-sync view never returns stale offsets.
            if (storedYOffset != null && storedXOffset != null)
            {
                xOffset = storedXOffset.Value;
                yOffset = storedYOffset.Value;
                return true;
            }

            // The offset is measured from the two screen origins and then stored, so it is
            // computed once per layout or zoom change.
            Point visualElementOrigin = visualElement.PointToScreen(new Point(0, 0));
            Point hostOrigin = textViewHostControl.PointToScreen(new Point(0, 0));
            xOffset = visualElementOrigin.X - hostOrigin.X;
            yOffset = visualElementOrigin.Y - hostOrigin.Y;
            storedXOffset = xOffset;
            storedYOffset = yOffset;
            return true;
        }

        /// <summary>
        /// Converts a line and virtual character, which may lie past the line end, into a point.
        /// Invalid input gives (0,0) rather than an exception: a negative or too-large line, or a
        /// negative character.
        /// </summary>
        Point GetPointOfLineCharacter(int line, int virtualCharacter, bool calculateHostOffset)
        {
            if ((line < 0) || (line >= TextBuffer.LineCount) || (virtualCharacter < 0))
                return default(Point);

            ITextSnapshotLine snapshotLine = wpfTextView.TextBuffer.CurrentSnapshot.GetLineFromLineNumber(line);
            // The sum can only be smaller than the line start if adding the character offset
            // wrapped past int.MaxValue, so such huge offsets are rejected as well.
            if (snapshotLine.Start.Position + virtualCharacter < snapshotLine.Start.Position)
                return default(Point);

            VirtualSnapshotPoint snapshotPoint = new VirtualSnapshotPoint(snapshotLine, virtualCharacter);
            return GetPointOfVirtualSnapshotPoint(snapshotPoint, calculateHostOffset);
        }

        /// <summary>
        /// A position equal to the snapshot length (the very end of the buffer) is rejected here
        /// and yields (0,0).
        /// </summary>
        Point GetPointOfSpanPosition(int position, bool calculateHostOffset)
        {
            if ((position < 0) || (position >= wpfTextView.TextSnapshot.Length))
                return default(Point);

            VirtualSnapshotPoint snapshotPoint = new VirtualSnapshotPoint(wpfTextView.TextBuffer.CurrentSnapshot, position);
            return GetPointOfVirtualSnapshotPoint(snapshotPoint, calculateHostOffset);
        }

        /// <summary>
        /// Computes x and y in visual-element coordinates, or in host coordinates when
        /// calculateHostOffset is set, by shifting character bounds by the viewport origin.
        /// Example: host offset 40, ViewportLeft 10 and character Left 110 give x = 40 - 10 + 110 =
        /// 140. A host-offset failure yields (0,0).
        /// </summary>
        Point GetPointOfVirtualSnapshotPoint(VirtualSnapshotPoint virtualPoint, bool calculateHostOffset)
        {
            double xOffset = 0;
            double yOffset = 0;
            if (calculateHostOffset && !TryGetTextViewHostOffset(out xOffset, out yOffset))
                return default(Point);
            xOffset -= wpfTextView.ViewportLeft;
            yOffset -= wpfTextView.ViewportTop;
            ITextViewLine viewLine = wpfTextView.GetTextViewLineContainingBufferPosition(virtualPoint.Position);
            TextBounds bounds;
            // A point outside the returned view line falls back to the bounds of that line's first
            // character, so a position that is not formatted still gets a usable x.
            if (viewLine.ContainsBufferPosition(virtualPoint.Position))
            {
                bounds = viewLine.GetCharacterBounds(virtualPoint.Position);
            }
            else
            {
                bounds = viewLine.GetCharacterBounds(viewLine.Start);
            }

            double x = xOffset + bounds.Left;
            // Virtual spaces past the line end have no characters to measure, so each adds one
            // column width. Example: 3 virtual spaces with ColumnWidth 7 add 21.
            if (virtualPoint.IsInVirtualSpace)
            {
                x += virtualPoint.VirtualSpaces * wpfTextView.FormattedLineSource.ColumnWidth;
            }

            double y = yOffset;
            if (viewLine.VisibilityState != VisibilityState.Unattached)
            {
                y += bounds.Top;
            }
            else
            {
                int lineOfPosition = TextBuffer.GetLineNumberContainingPosition(virtualPoint.Position.Position);
                // The reference line is the first formatted line when the position lies above the
                // formatted span and the last one otherwise, so the line-count difference is
                // negative above and positive below.
                ITextViewLine firstViewLine = (virtualPoint.Position < wpfTextView.TextViewLines.FormattedSpan.Start) ?
                    wpfTextView.TextViewLines[0] : wpfTextView.TextViewLines[wpfTextView.TextViewLines.Count - 1];
                int lineNumberOfFirstViewLine = wpfTextView.TextBuffer.CurrentSnapshot.GetLineNumberFromPosition(firstViewLine.Start);
                y += firstViewLine.Top + (firstViewLine.Height * (lineOfPosition - lineNumberOfFirstViewLine));
            }

            return new Point(x, y);
        }

        /// <summary>
        /// The manager is looked up once and kept. A null result is not cached, so later calls
        /// query the service again.
        /// </summary>
        IOutliningManager GetOutliningManager()
        {
            if (outliningManager == null)
            {
                IOutliningManagerService service = VSServices.Instance.GetOutliningManagerService();
                outliningManager = service.GetOutliningManager(wpfTextView);
            }

            return outliningManager;
        }

        /// <summary>
        /// A span counts as hidden only if the outlining manager reports at least one collapsed
        /// region intersecting it. With no manager, nothing is treated as collapsed.
        /// </summary>
        bool IsInCollapsedRegion(SnapshotSpan span)
        {
            IOutliningManager manager = GetOutliningManager();
            if (manager == null)
                return false;
            var regions = manager.GetCollapsedRegions(span);
            return (regions != null) && regions.Any();
        }

        /// <summary>
        /// These helpers return null for out-of-range input instead of letting the snapshot throw,
        /// and callers propagate that null outward.
        /// </summary>
        ITextSnapshotLine GetTextSnapshotLineFromLineNumber(int line)
        {
            if ((line < 0) || (line >= TextBuffer.LineCount))
                return null;
            return VisualStudioWpfTextView.TextBuffer.CurrentSnapshot.GetLineFromLineNumber(line);
        }

        ITextSnapshotLine GetTextSnapshotLineFromPosition(int position)
        {
            if ((position < 0) || (position >= VisualStudioWpfTextView.TextBuffer.CurrentSnapshot.Length))
                return null;
            return VisualStudioWpfTextView.TextBuffer.CurrentSnapshot.GetLineFromPosition(position);
        }

        IWpfTextViewLine GetWpfTextViewLine(ITextSnapshotLine line)
        {
            if (line == null)
                return null;
            return GetWpfTextViewLine(line.Start);
        }

        /// <summary>
        /// The formatted-line collection cannot be used while a layout is running, so the method
        /// returns null then. A position outside the formatted lines can also give null from the
        /// collection.
        /// </summary>
        IWpfTextViewLine GetWpfTextViewLine(SnapshotPoint snapshotPoint)
        {
            if (VisualStudioWpfTextView.InLayout)
                return null;
            return VisualStudioWpfTextView.TextViewLines.GetTextViewLineContainingBufferPosition(snapshotPoint);
        }

        IWpfTextViewLine GetWpfTextViewLineFromLineNumber(int line)
        {
            ITextSnapshotLine snapshotLine = GetTextSnapshotLineFromLineNumber(line);
            return GetWpfTextViewLine(snapshotLine);
        }

        IWpfTextViewLine GetWpfTextViewLineFromPosition(int position)
        {
            ITextSnapshotLine snapshotLine = GetTextSnapshotLineFromPosition(position);
            return GetWpfTextViewLine(snapshotLine);
        }

        IWpfTextViewHost GetTextViewHost()
        {
            IVsServices services = VSServices.Instance;
            if (services == null)
                return null;
            return services.GetWpfTextViewHost(wpfTextView);
        }

        SnapshotPoint? GetSnapshotPoint(int position)
        {
            if ((position < 0) || (position >= VisualStudioWpfTextView.TextBuffer.CurrentSnapshot.Length))
                return null;
            return new SnapshotPoint(VisualStudioWpfTextView.TextBuffer.CurrentSnapshot, position);
        }

        /// <summary>
        /// The character is not checked against the line length: a VirtualSnapshotPoint with an
        /// offset past the line end sits at the line end with the excess as virtual spaces.
        /// </summary>
        VirtualSnapshotPoint? GetSnapshotPoint(int line, int character)
        {
            ITextSnapshotLine snapshotLine = GetTextSnapshotLineFromLineNumber(line);
            if (snapshotLine == null)
                return null;

            return new VirtualSnapshotPoint(snapshotLine, character);
        }

        FrameworkElement GetTextViewHostControl()
        {
            IWpfTextViewHost host = GetTextViewHost();
            if (host != null)
                return host.HostControl;
            return null;
        }
        
        /// <summary>
        /// Returns null when the view is not layered or when GetTopmostLayer reports a failing
        /// HRESULT, so the caller can fall back to the plain view.
        /// </summary>
        IVsTextLayer GetTopLayer(IVsTextView view)
        {
            if (view == null)
                return null;

            IVsLayeredTextView layeredView = view as IVsLayeredTextView;
            if (layeredView == null)
                return null;

            IVsTextLayer layer;
            if (HResult.Failed(layeredView.GetTopmostLayer(out layer)))
                return null;

            return layer;
        }

        IVsTextHidingLayerModule GetTextHidingLayerModule()
        {
            return GetTopLayer(vsTextView) as IVsTextHidingLayerModule;
        }

        /// <summary>
        /// When the top layer is a text-hiding module, it is asked to reveal the base span, which
        /// unhides hidden text. Otherwise the COM view just scrolls the span into view.
        /// </summary>
        void MakeSpanVisible(TextSpan span)
        {
            IVsTextHidingLayerModule textHidingLayer = GetTextHidingLayerModule();
            if (textHidingLayer == null)
            {
                vsTextView.EnsureSpanVisible(span);
                return;
            }
            textHidingLayer.MakeBaseSpanVisible(new[] {span});
        }
        
        /// <summary>
        /// Turns a rectangle in host coordinates into pixel coordinates inside the rendered host
        /// bitmap, using the visual element's layout-transform scale. Left simplifies to (Left -
        /// hostX) * M11 + hostX. Example: hostX 40, M11 1.25 and Left 140 give 165. Top becomes
        /// (Top - hostY) * M22, and width and height are multiplied by M11 and M22.
        /// </summary>
        Rect PerformScalingCorrections(Rect sourceRect)
        {
            System.Windows.Point hostOffset = GetTextViewHostOffset();

            FrameworkElement visualElement = wpfTextView.VisualElement;

            double adjustedLeft = ((sourceRect.Left - hostOffset.X) + (hostOffset.X / visualElement.LayoutTransform.Value.M11)) * visualElement.LayoutTransform.Value.M11;
            double adjustedTop = (sourceRect.Top - hostOffset.Y + 0) * visualElement.LayoutTransform.Value.M22;
            double adjustedWidth = sourceRect.Width * visualElement.LayoutTransform.Value.M11;
            double adjustedHeight = sourceRect.Height * visualElement.LayoutTransform.Value.M22;

            return new Rect(adjustedLeft, adjustedTop, adjustedWidth, adjustedHeight);
        }

        /// <summary>
        /// Draws the bitmap stretched into a rectangle of the requested width and height and
        /// renders that into a new bitmap with the source's DPI and pixel format. Fractional sizes
        /// are truncated by the int casts.
        /// </summary>
        BitmapSource ResizeImageToFitBounds(Rect rectangle, BitmapSource sourceBitmap)
        {
            Rect bounds = new Rect(0, 0, rectangle.Width, rectangle.Height);
            DrawingVisual drawingVisual = new DrawingVisual();
            using (DrawingContext context = drawingVisual.RenderOpen())
            {
                context.DrawImage(sourceBitmap, bounds);
            }

            RenderTargetBitmap resizedBitmap = new RenderTargetBitmap((int) bounds.Width, (int) bounds.Height, sourceBitmap.DpiX, sourceBitmap.DpiY, sourceBitmap.Format);
            resizedBitmap.Render(drawingVisual);
            return resizedBitmap;
        }

        /// <summary>
        /// Returns the device transform of the host control's composition target, whose diagonal
        /// holds the DPI scale factors. It returns null when the host has no presentation source or
        /// composition target, or the transform equals the default Matrix.
        /// </summary>
        Matrix? TryGetDpiMatrix()
        {
            PresentationSource visualSource = PresentationSource.FromVisual(GetTextViewHostControl());
            if ((visualSource != null) && (visualSource.CompositionTarget != null))
            {
                if (visualSource.CompositionTarget.TransformToDevice != default(Matrix))
                    return visualSource.CompositionTarget.TransformToDevice;
            }
            return null;
        }

        #region Private Properties

        /// <summary>
        /// Null when there is no WPF view, which GetSnapshotLine checks before using it.
        /// </summary>
        ITextSnapshot CurrentSnapshot { get { return (wpfTextView != null) ? wpfTextView.TextBuffer.CurrentSnapshot : null; } }

        #endregion

        #region Private Methods

        /// <summary>
        /// Finds the view line through character offset 1 on the buffer line. On an empty line that
        /// offset lies in virtual space, so Position stays at the line start and the line is still
        /// found.
        /// </summary>
        ITextViewLine GetTextViewLine(int line)
        {
            return GetTextViewLine(line, 1);
        }

        /// <summary>
        /// Returns null for a negative line, a missing snapshot or a line at or past LineCount, so
        /// GetTextViewLine never asks the snapshot for an invalid line.
        /// </summary>
        ITextSnapshotLine GetSnapshotLine(int line)
        {
            if (line < 0 || CurrentSnapshot == null || line >= CurrentSnapshot.LineCount || wpfTextView == null)
            {
                return null;
            }
            return CurrentSnapshot.GetLineFromLineNumber(line);
        }

        ITextViewLine GetTextViewLine(int line, int offset)
        {
            ITextSnapshotLine snapshotLine = GetSnapshotLine(line);
            if (snapshotLine == null)
            {
                return null;
            }
            VirtualSnapshotPoint snapshotPoint = new VirtualSnapshotPoint(snapshotLine, offset);
            return wpfTextView.GetTextViewLineContainingBufferPosition(snapshotPoint.Position);
        }

        /// <summary>
        /// Passes the scrollbar constant through to IVsTextView.GetScrollInfo. The units and counts
        /// are whatever the COM view reports for that bar.
        /// </summary>
        void GetScrollInfo(ScrollBarConstants bar, out int minUnit, out int maxUnit, out int visibleLineCount, out int firstVisibleUnit)
        {
            VisualStudioTextView.GetScrollInfo((int)bar, out minUnit, out maxUnit, out visibleLineCount, out firstVisibleUnit);
        }

        void GetVerticalScrollInfo(out int minUnit, out int maxUnit, out int visibleLineCount, out int firstVisibleUnit)
        {
            GetScrollInfo(ScrollBarConstants.SB_VERT, out minUnit, out maxUnit, out visibleLineCount, out firstVisibleUnit);
        }

        void GetHorizontalScrollInfo(out int minUnit, out int maxUnit, out int visibleLineCount, out int firstVisibleUnit)
        {
            GetScrollInfo(ScrollBarConstants.SB_HORZ, out minUnit, out maxUnit, out visibleLineCount, out firstVisibleUnit);
        }

        /// <summary>
        /// Packs the four vertical scroll values into a ScrollInfo tagged with SB_VERT.
        /// SaveScrollPosition reads only FirstVisibleUnit from it.
        /// </summary>
        ScrollInfo GetVerticalScrollInfo()
        {
            int minUnit;
            int maxUnit;
            int visibleCount;
            int firstVisibleUnit;
            GetVerticalScrollInfo(out minUnit, out maxUnit, out visibleCount, out firstVisibleUnit);
            ScrollInfo info = new ScrollInfo();
            info.BarType = ScrollBarConstants.SB_VERT;
            info.MinUnit = minUnit;
            info.MaxUnit = maxUnit;
            info.VisibleCount = visibleCount;
            info.FirstVisibleUnit = firstVisibleUnit;
            return info;
        }

        ScrollInfo GetHorizontalScrollInfo()
        {
            int minUnit;
            int maxUnit;
            int visibleCount;
            int firstVisibleUnit;
            GetHorizontalScrollInfo(out minUnit, out maxUnit, out visibleCount, out firstVisibleUnit);
            ScrollInfo info = new ScrollInfo();
            info.BarType = ScrollBarConstants.SB_HORZ;
            info.MinUnit = minUnit;
            info.MaxUnit = maxUnit;
            info.VisibleCount = visibleCount;
            info.FirstVisibleUnit = firstVisibleUnit;
            return info;
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Reads the object stored under the "TextViewObjects" key in the view's property bag. The
        /// result is null when nothing was stored or the stored value is not a TextViewObjects.
        /// </summary>
        internal ITextViewObjects GetTextViewObjects()
        {
            TextViewObjects result;
            wpfTextView.Properties.TryGetProperty("TextViewObjects", out result);
            return result;
        }

        /// <summary>
        /// Folds every feature's transform for the line into one transform with
        /// LineTransform.Combine, starting from a neutral transform with scale 1.0. With no
        /// features registered, only that neutral transform is returned.
        /// </summary>
        internal LineTransform GetLineTransformation(int line)
        {
            LineTransform result = new LineTransform(1.0);
            if (lineTransformations == null)
                return result;

            foreach (LineTransformationHolder lineTransformationHolder in lineTransformations.Values)
            {
                result = LineTransform.Combine(result, lineTransformationHolder.GetLineTransformation(line));
            }
            return result;
        }

        /// <summary>
        /// Creates the dictionary on first use. A tag that is already present returns its existing
        /// holder, so repeated calls with the same tag never replace the transforms set earlier.
        /// </summary>
        internal LineTransformationHolder GetOrCreateLineTransformationHolder(object featureTag)
        {
            lineTransformations = lineTransformations ?? new Dictionary<object, LineTransformationHolder>();
            LineTransformationHolder result;
            if (lineTransformations.TryGetValue(featureTag, out result))
                return result;
            result = new LineTransformationHolder();
            lineTransformations.Add(featureTag, result);
            return result;
        }

        /// <summary>
        /// Must be called before the view is dropped: the WPF view's events keep referencing this
        /// object until they are detached, and the caret and selection wrappers detach their own
        /// handlers here.
        /// </summary>
        internal void UnregisterEvents()
        {
            wpfTextView.ZoomLevelChanged -= WpfTextView_ZoomLevelChanged;
            wpfTextView.LayoutChanged -= WpfTextView_LayoutChanged;
            crTextCaret.UnregisterEvents();
            crTextSelection.UnregisterEvents();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// True only when the visual element exists, is initialized and loaded, and is connected to
        /// a PresentationSource. Any exception while checking these is treated as "no valid
        /// visual".
        /// </summary>
        public bool HasValidVisual()
        {
            try
            {
                if (wpfTextView == null)
                    return false;

                FrameworkElement visualElement = wpfTextView.VisualElement;
                return
                    wpfTextView != null &&
                    visualElement != null &&
                    visualElement.IsInitialized &&
                    visualElement.IsLoaded &&
                    System.Windows.PresentationSource.FromDependencyObject(visualElement) != null;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The layout is in sync when the view's snapshot has the same version number as the
        /// buffer's current snapshot. A missing snapshot maps to -1, which is never treated as in
        /// sync.
        /// </summary>
        public bool IsLayoutInSync()
        {
            if (wpfTextView == null)
                return false;

            var textSnapshot = wpfTextView.TextSnapshot;
            var textBuffer = wpfTextView.TextBuffer;
            var bufferCurrentSnapshot = textBuffer.CurrentSnapshot;
            int textSnapshotVersion = textSnapshot != null ? textSnapshot.Version.VersionNumber : -1;
            int textViewSnapshotVersion = bufferCurrentSnapshot != null ? bufferCurrentSnapshot.Version.VersionNumber : -1;
            return textSnapshotVersion >= 0 && textSnapshotVersion == textViewSnapshotVersion;
        }

        /// <summary>
        /// Re-displays an anchor line at its current distance from the viewport top, which makes
        /// the view lay itself out again without visibly scrolling. The method does nothing while a
        /// layout is running or the view is missing.
        /// </summary>
        public void DoLayout(int? anchorLine)
        {
            if (VisualStudioWpfTextView == null || VisualStudioWpfTextView.InLayout)
                return;

            IWpfTextViewLine anchorViewLine;
            // A null or negative anchor line uses the caret's line. An anchor at or beyond
            // LineCount makes the whole call a no-op.
            if (anchorLine != null && anchorLine.Value >= 0)
            {
                if (anchorLine.Value >= VisualStudioWpfTextView.TextSnapshot.LineCount)
                    return;
                ITextSnapshotLine snapshotLine = VisualStudioWpfTextView.TextSnapshot.GetLineFromLineNumber(anchorLine.Value);
                if (snapshotLine == null)
                    return;
                anchorViewLine = VisualStudioWpfTextView.GetTextViewLineContainingBufferPosition(snapshotLine.Start);
            }
            else
                anchorViewLine = VisualStudioWpfTextView.GetTextViewLineContainingBufferPosition(VisualStudioWpfTextView.Caret.Position.BufferPosition);

            // An unattached line has no meaningful Top, so no re-display is requested for it. For
            // an attached line, Top - ViewportTop keeps it where it currently appears.
            if (anchorViewLine.VisibilityState != VisibilityState.Unattached)
                VisualStudioWpfTextView.DisplayTextLineContainingBufferPosition(anchorViewLine.Start, anchorViewLine.Top - VisualStudioWpfTextView.ViewportTop, ViewRelativePosition.Top);
        }

        /// <summary>
        /// A character counts as visible when a formatted view line contains it and it is not
        /// inside a collapsed outlining region. Text inside a formatted line but scrolled
        /// horizontally out of the viewport still counts as visible.
        /// </summary>
        public bool IsLineCharacterVisible(int line, int virtualCharacter)
        {
            if ((wpfTextView == null) || wpfTextView.InLayout)
                return false;
            int position = TextBuffer.GetPositionFromLineAndCharacter(line, virtualCharacter);
            SnapshotPoint point = new SnapshotPoint(wpfTextView.TextSnapshot, position);
            SnapshotSpan span = new SnapshotSpan(point, point);
            ITextViewLine viewLine = wpfTextView.TextViewLines.GetTextViewLineContainingBufferPosition(span.Start);
            if (viewLine == null)
                return false;
            return !IsInCollapsedRegion(span);
        }

        /// <summary>
        /// Uses a zero-length span at the position, so only collapsed regions that cover that point
        /// are expanded. A missing view, snapshot, manager or region list makes it do nothing.
        /// </summary>
        public void ExpandCollapsedRegions(int position)
        {
            if (wpfTextView == null)
                return;
            if (wpfTextView.TextSnapshot == null)
                return;
            SnapshotPoint point = new SnapshotPoint(wpfTextView.TextSnapshot, position);
            SnapshotSpan span = new SnapshotSpan(point, point);

            IOutliningManager manager = GetOutliningManager();
            if (manager == null)
                return;
            var regions = manager.GetCollapsedRegions(span);
            if (regions == null)
                return;

            // Only regions still collapsed are expanded. A region that is already expanded is left
            // alone.
            foreach (var region in regions)
            {
                if (region.IsCollapsed)
                    manager.Expand(region);
            }
        }

        public void MakeVisiblePosition(int position)
        {
            int line;
            int character;
            TextBuffer.GetLineAndCharacterFromPosition(position, out line, out character);
            MakeVisibleLineAndCharacter(line, character, line, character);
        }

        /// <summary>
        /// When start and end are equal, the end is copied from the start instead of being
        /// converted a second time.
        /// </summary>
        public void MakeVisiblePosition(int startPosition, int endPosition)
        {
            int startIndex;
            int startLine;
            TextBuffer.GetLineAndCharacterFromPosition(startPosition, out startLine, out startIndex);
            int endIndex;
            int endLine;
            if (startPosition != endPosition)
                TextBuffer.GetLineAndCharacterFromPosition(endPosition, out endLine, out endIndex);
            else
            {
                endLine = startLine;
                endIndex = startIndex;
            }
            MakeVisibleLineAndCharacter(startLine, startIndex, endLine, endIndex);
        }

        public void MakeVisibleLineAndCharacter(int line, int character)
        {
            MakeVisibleLineAndCharacter(line, character, line, character);
        }

        /// <summary>
        /// First reveals hidden text through the hiding layer, or scrolls when there is none. It
        /// then asks the COM view to scroll the span into view.
        /// </summary>
        public void MakeVisibleLineAndCharacter(int startLine, int startCharacter, int endLine, int endCharacter)
        {
            TextSpan span = new TextSpan();
            span.iStartLine = startLine;
            span.iStartIndex = startCharacter;
            span.iEndLine = endLine;
            span.iEndIndex = endCharacter;
            MakeSpanVisible(span);
            VisualStudioTextView.EnsureSpanVisible(span);
        }

        public Point GetVisualElementPoint(int line, int virtualCharacter)
        {
            return GetPointOfLineCharacter(line, virtualCharacter, false);
        }

        public Point GetVisualElementPoint(int position)
        {
            return GetPointOfSpanPosition(position, false);
        }

        /// <summary>
        /// Subtracting the host offset turns a host-control point into a visual-element point. The
        /// offset is (0,0) when it cannot be measured, so the point then comes back unchanged.
        /// </summary>
        public Point GetVisualElementPoint(Point hostPoint)
        {
            Point hostOffset = GetTextViewHostOffset();
            hostPoint.Offset(-hostOffset.X, -hostOffset.Y);
            return hostPoint;
        }

        /// <summary>
        /// The inverse of GetVisualElementPoint(Point): the host offset is added back.
        /// </summary>
        public Point GetTextViewHostPoint(Point visualElementPoint)
        {
            Point hostOffset = GetTextViewHostOffset();
            visualElementPoint.Offset(hostOffset.X, hostOffset.Y);
            return visualElementPoint;
        }

        public Point GetTextViewHostPoint(int line, int virtualCharacter)
        {
            return GetPointOfLineCharacter(line, virtualCharacter, true);
        }

        public Point GetTextViewHostPoint(int position)
        {
            return GetPointOfSpanPosition(position, true);
        }

        public Point GetTextViewHostOffset()
        {
            double xOffset, yOffset;
            if (TryGetTextViewHostOffset(out xOffset, out yOffset))
                return new Point(xOffset, yOffset);
            return default(Point);
        }

        /// <summary>
        /// Converts a point in host-control coordinates to screen coordinates. The host offset is
        /// measured directly here rather than read from the cache. Any missing or disconnected
        /// element gives (0,0).
        /// </summary>
        public Point ToScreenPoint(Point clientPoint)
        {
            FrameworkElement visualElement = wpfTextView.VisualElement;
            FrameworkElement textViewHostControl = GetTextViewHostControl();

            if (visualElement == null || textViewHostControl == null)
                return default(Point);

            if (System.Windows.PresentationSource.FromDependencyObject(visualElement) == null)
                return default(Point);

            // Find the offset in screen points that the client coordinates need to be offset by.
            Point host = textViewHostControl.PointToScreen(new Point(0, 0));
            Point me = visualElement.PointToScreen(new Point(0, 0));

            double xOffset = me.X - host.X;
            double yOffset = me.Y - host.Y;

            // If the x-coordinate lies left of the text area within the host, then we need to use the original point when finding the screen point.
            Point offsetClientPoint = clientPoint;

            Point result = new Point(0, 0);
            // Example: with a 40-pixel left margin, client x 30 is converted through the host
            // control unchanged, while client x 140 becomes visual-element x 100 before
            // PointToScreen.
            if (clientPoint.X <= xOffset)
            {
                result = textViewHostControl.PointToScreen(offsetClientPoint);
            }
            else
            {
                // Otherwise, we need to offset the client point by the control's offset.
                offsetClientPoint.X -= xOffset;
                offsetClientPoint.Y -= yOffset;
                result = visualElement.PointToScreen(offsetClientPoint);
            }
            return result;
        }

        /// <summary>
        /// Screen point to host coordinates: the visual element gives the point relative to itself
        /// and the cached host offset is then added. A missing or disconnected element gives (0,0).
        /// </summary>
        public Point ToClientPoint(Point screenPoint)
        {
            Point textViewHostOffset = GetTextViewHostOffset();
            Point offsetScreenPoint = screenPoint;

            FrameworkElement visualElement = wpfTextView.VisualElement;
            if (visualElement == null)
                return default(Point);
            if (System.Windows.PresentationSource.FromDependencyObject(visualElement) == null)
                return default(Point);

            Point result = visualElement.PointFromScreen(offsetScreenPoint);
            result.X += textViewHostOffset.X;
            result.Y += textViewHostOffset.Y;
            return result;
        }

        /// <summary>
        /// Both outputs stay -1 during a layout, when there are no formatted lines, or when the
        /// first or last visible line is null.
        /// </summary>
        public void GetTopAndBottomLines(out int topLine, out int bottomLine)
        {
            topLine = -1;
            bottomLine = -1;
            if (VisualStudioWpfTextView.InLayout)
                return;
            
            IWpfTextViewLineCollection textViewLines = wpfTextView.TextViewLines;
            if (textViewLines == null || textViewLines.Count == 0)
                return;

            topLine = GetLineNumber(textViewLines.FirstVisibleLine) ?? -1;
            bottomLine = GetLineNumber(textViewLines.LastVisibleLine) ?? -1;
        }

        /// <summary>
        /// Finds the buffer line under a y coordinate in visual-element space. The candidate line
        /// is corrected by walking up or down the formatted lines, and null is returned when y
        /// falls outside every line's top and bottom.
        /// </summary>
        public int? GetLineFromVisualElementYCoordinate(double yCoordinate)
        {
            if (wpfTextView.InLayout)
                return null;

            var textViewLines = wpfTextView.TextViewLines;
            if ((textViewLines == null) || (textViewLines.Count == 0))
                return null;

            ITextViewLine textViewLine = textViewLines.GetTextViewLineContainingYCoordinate(yCoordinate);
            if (textViewLine == null)
                return null;

            // Walks upward until a line's Top is at or above y, stopping at the first formatted
            // line. If even that line starts below y, the coordinate is above all lines.
            if (textViewLine.Top > yCoordinate)
            {
                int index = textViewLines.IndexOf(textViewLine);
                while ((index > 0) && (textViewLine.Top > yCoordinate))
                    textViewLine = textViewLines[--index];
                if (textViewLine.Top > yCoordinate)
                    return null;
            }

            // Walks downward until a line's Bottom reaches y, stopping at the last formatted line.
            // If that line still ends above y, the coordinate is below all lines.
            if (textViewLine.Bottom < yCoordinate)
            {
                for (int index = textViewLines.IndexOf(textViewLine); ((index < (textViewLines.Count - 1)) && (textViewLine.Bottom < yCoordinate)); )
                    textViewLine = textViewLines[++index];
                if (textViewLine.Bottom < yCoordinate)
                    return null;
            }

            return GetLineNumber(textViewLine);
        }

        /// <summary>
        /// Returns the caret insertion column for an x coordinate, counting virtual spaces.
        /// Example: line start 100, insertion point 112 and 3 virtual spaces give 15. It returns
        /// null for an invalid line, a line that is not formatted, or a call made during layout.
        /// </summary>
        public int? GetInsertionCharacterFromLineAndVisualElementXCoordinate(int line, double xCoordinate)
        {
            ITextSnapshotLine snapshotLine = GetTextSnapshotLineFromLineNumber(line);
            if (snapshotLine == null)
                return null;
            IWpfTextViewLine viewLine = GetWpfTextViewLine(snapshotLine);
            if (viewLine == null)
                return null;
            VirtualSnapshotPoint snapshotPoint = viewLine.GetInsertionBufferPositionFromXCoordinate(xCoordinate);
            SnapshotPoint position = snapshotPoint.Position;
            return position.Position - snapshotLine.Start.Position + snapshotPoint.VirtualSpaces;
        }

        /// <summary>
        /// Like the insertion lookup, but it returns the character whose box contains x rather than
        /// the nearest caret gap. When the position lies in the view line, the column is then
        /// corrected against the actual character bounds.
        /// </summary>
        public int? GetVirtualCharacterFromLineAndVisualElementXCoordinate(int line, double xCoordinate)
        {
            ITextSnapshotLine snapshotLine = GetTextSnapshotLineFromLineNumber(line);
            if (snapshotLine == null)
                return null;
            IWpfTextViewLine viewLine = GetWpfTextViewLine(snapshotLine);
            if (viewLine == null)
                return null;
            VirtualSnapshotPoint snapshotPoint = viewLine.GetVirtualBufferPositionFromXCoordinate(xCoordinate);
            SnapshotPoint position = snapshotPoint.Position;
            int character = position.Position - snapshotLine.Start.Position + snapshotPoint.VirtualSpaces;
            if (viewLine.ContainsBufferPosition(position))
            {
                TextBounds bounds = viewLine.GetCharacterBounds(snapshotPoint);
                // Steps left while x lies before the current character's Left, never below column
                // 0.
                while (character > 0)
                {
                    if (xCoordinate >= bounds.Left)
                        break;
                    --character;
                    snapshotPoint = new VirtualSnapshotPoint(snapshotLine, character);
                    bounds = viewLine.GetCharacterBounds(snapshotPoint);
                }
                // Then steps right while x lies at or past the current character's Right. Example:
                // if column 5 spans 35 to 42 and x is 44, the column moves to 6.
                while (xCoordinate >= bounds.Right)
                {
                    ++character;
                    snapshotPoint = new VirtualSnapshotPoint(snapshotLine, character);
                    bounds = viewLine.GetCharacterBounds(snapshotPoint);
                }
            }
            return character;
        }

        /// <summary>
        /// Returns the character box using the text-only top and height rather than the full line
        /// height with its spacing. A point outside the view line uses the line's first character.
        /// </summary>
        public Rect? GetCharacterBounds(int line, int virtualCharacter)
        {
            VirtualSnapshotPoint? snapshotPoint = GetSnapshotPoint(line, virtualCharacter);
            if (!snapshotPoint.HasValue)
                return null;
            IWpfTextViewLine viewLine = GetWpfTextViewLine(snapshotPoint.Value.Position);
            if (viewLine == null)
                return null;
            TextBounds textBounds;
            if (viewLine.ContainsBufferPosition(snapshotPoint.Value.Position))
            {
                textBounds = viewLine.GetCharacterBounds(snapshotPoint.Value);
            }
            else
            {
                textBounds = viewLine.GetCharacterBounds(viewLine.Start);
            }
            return new Rect(textBounds.Left, textBounds.TextTop, textBounds.Width, textBounds.TextHeight);
        }

        /// <summary>
        /// Same bounds calculation by absolute position. The end-of-buffer position is rejected by
        /// GetSnapshotPoint and gives null.
        /// </summary>
        public Rect? GetCharacterBounds(int position)
        {
            SnapshotPoint? snapshotPoint = GetSnapshotPoint(position);
            if (!snapshotPoint.HasValue)
                return null;
            IWpfTextViewLine viewLine = GetWpfTextViewLine(snapshotPoint.Value);
            if (viewLine == null)
                return null;
            TextBounds textBounds;
            if (viewLine.ContainsBufferPosition(snapshotPoint.Value))
            {
                textBounds = viewLine.GetCharacterBounds(snapshotPoint.Value);
            }
            else
            {
                textBounds = viewLine.GetCharacterBounds(viewLine.Start);
            }
            return new Rect(textBounds.Left, textBounds.TextTop, textBounds.Width, textBounds.TextHeight);
        }

        public double? GetTextBottom(int line)
        {
            IWpfTextViewLine viewLine = GetWpfTextViewLineFromLineNumber(line);
            return viewLine?.TextBottom;
        }

        public double? GetTextTop(int line)
        {
            IWpfTextViewLine viewLine = GetWpfTextViewLineFromLineNumber(line);
            return viewLine?.TextTop;
        }

        public int? LengthOfLine(int line)
        {
            ITextViewLine viewLine = GetTextViewLine(line);
            if (viewLine == null)
                return null;
            return viewLine.Length;
        }

        public double? GetLineHeight(int line)
        {
            IWpfTextViewLine viewLine = GetWpfTextViewLineFromLineNumber(line);
            return viewLine?.Height;
        }

        /// <summary>
        /// Uses the view's default line height whenever the line has no formatted view line.
        /// </summary>
        public double GetLineHeightOrDefault(int line)
        {
            var result = GetLineHeight(line);
            return result ?? VisualStudioWpfTextView.LineHeight;
        }

        /// <summary>
        /// These per-line getters read the combined transform that the editor actually applied to
        /// the formatted line, not the per-feature values stored in lineTransformations.
        /// </summary>
        public double? GetLineTransformationBottomSpace(int line)
        {
            var wpfLine = GetWpfTextViewLineFromLineNumber(line);
            if (wpfLine == null)
                return null;
            return wpfLine.LineTransform.BottomSpace;
        }

        public double? GetLineTransformationTopSpace(int line)
        {
            var wpfLine = GetWpfTextViewLineFromLineNumber(line);
            if (wpfLine == null)
                return null;
            return wpfLine.LineTransform.TopSpace;
        }

        public double? GetLineTransformationVerticalScale(int line)
        {
            var wpfLine = GetWpfTextViewLineFromLineNumber(line);
            if (wpfLine == null)
                return null;
            return wpfLine.LineTransform.VerticalScale;
        }

        /// <summary>
        /// Each output is null when the line has no formatted view line, for example during layout.
        /// </summary>
        public void GetLineTransformation(int line, out double? topSpace, out double? bottomSpace, out double? verticalScale)
        {
            var wpfLine = GetWpfTextViewLineFromLineNumber(line);
            verticalScale = wpfLine?.LineTransform.VerticalScale;
            topSpace = wpfLine?.LineTransform.TopSpace;
            bottomSpace = wpfLine?.LineTransform.BottomSpace;
        }

        /// <summary>
        /// The per-feature getters return neutral values (0 spacing, 1.0 scale) when nothing was
        /// stored for the feature tag.
        /// </summary>
        public double GetLineTransformationBottomSpace(int line, object featureTag)
        {
            LineTransformationHolder holder;
            if (lineTransformations == null || !lineTransformations.TryGetValue(featureTag, out holder))
                return 0;
            return holder.GetLineTransformation(line).BottomSpace;
        }

        public double GetLineTransformationTopSpace(int line, object featureTag)
        {
            LineTransformationHolder holder;
            if (lineTransformations == null || !lineTransformations.TryGetValue(featureTag, out holder))
                return 0;
            return holder.GetLineTransformation(line).TopSpace;
        }

        public double GetLineTransformationVerticalScale(int line, object featureTag)
        {
            LineTransformationHolder holder;
            if (lineTransformations == null || !lineTransformations.TryGetValue(featureTag, out holder))
                return 1.0;
            return holder.GetLineTransformation(line).VerticalScale;
        }

        public void GetLineTransformation(int line, object featureTag, out double topSpace, out double bottomSpace, out double verticalScale)
        {
            topSpace = 0;
            bottomSpace = 0;
            verticalScale = 1.0;

            LineTransformationHolder holder;
            if (lineTransformations == null || !lineTransformations.TryGetValue(featureTag, out holder))
                return;
            LineTransform result = holder.GetLineTransformation(line);
            topSpace = result.TopSpace;
            bottomSpace = result.BottomSpace;
            verticalScale = result.VerticalScale;
        }

        /// <summary>
        /// Stores the transform in the feature's holder, creating it if needed. Only the stored
        /// value changes here; the editor's applied transform is read back through
        /// GetLineTransformation(int).
        /// </summary>
        public void SetLineTransformation(int line, object featureTag, double topSpace, double bottomSpace, double verticalScale)
        {
            LineTransformationHolder holder = GetOrCreateLineTransformationHolder(featureTag);
            holder.SetLineTransformation(line, new LineTransform(topSpace, bottomSpace, verticalScale));
        }

        /// <summary>
        /// Removing a tag that is absent, or calling this before any transformation was set, does
        /// nothing.
        /// </summary>
        public void ClearLineTransformations(object featureTag)
        {
            lineTransformations?.Remove(featureTag);
        }

        /// <summary>
        /// Computes a host-relative point for a line and virtual offset, with DPI scale factors
        /// taken from the visual element's composition target. The host offset is measured directly
        /// rather than from the cache. It returns false for a missing or disconnected element, a
        /// missing host, a negative offset or an out-of-range line.
        /// </summary>
        public bool TryGetPointFromLineAndOffset(int line, int virtualOffset, out Point point)
        {
            point = default(Point);
            var applyDpiScaling = true;
            double xOffset = -wpfTextView.ViewportLeft;
            double yOffset = -wpfTextView.ViewportTop;
            double zoomX = 1.0;
            double zoomY = 1.0;
            FrameworkElement viewElement = wpfTextView.VisualElement;
            if (viewElement == null)
                return false;
            // When the element has no presentation source, the scale factors stay at 1.0.
            if (applyDpiScaling)
            {
                PresentationSource source = PresentationSource.FromVisual(viewElement);
                if (source != null)
                {
                    zoomX = source.CompositionTarget.TransformToDevice.M11;
                    zoomY = source.CompositionTarget.TransformToDevice.M22;
                }
            }
            if (PresentationSource.FromDependencyObject(viewElement) == null)
                return false;
            FrameworkElement hostElement = GetTextViewHostControl();
            if (hostElement == null)
                return false;
            Point viewOrigin = viewElement.PointToScreen(new Point(0, 0));
            Point hostOrigin = hostElement.PointToScreen(new Point(0, 0));
            xOffset += viewOrigin.X - hostOrigin.X;
            yOffset += viewOrigin.Y - hostOrigin.Y;
            var snapshot = wpfTextView.TextBuffer.CurrentSnapshot;
            if ((line < 0) || (line >= snapshot.LineCount) || (virtualOffset < 0))
                return false;
            ITextSnapshotLine snapshotLine = snapshot.GetLineFromLineNumber(line);
            // A sum below the line start can only come from int overflow of a huge offset, and
            // that offset is rejected.
            if (snapshotLine.Start.Position + virtualOffset < snapshotLine.Start.Position)
                return false;
            VirtualSnapshotPoint snapshotPoint = new VirtualSnapshotPoint(snapshotLine, virtualOffset);
            ITextViewLine viewLine = wpfTextView.GetTextViewLineContainingBufferPosition(snapshotPoint.Position);
            TextBounds bounds;
            if (viewLine.ContainsBufferPosition(snapshotPoint.Position))
            {
                bounds = viewLine.GetCharacterBounds(snapshotPoint.Position);
            }
            else
            {
                bounds = viewLine.GetCharacterBounds(viewLine.Start);
            }

            // The character's Left is multiplied by the horizontal scale factor before being added
            // to the viewport-adjusted host offset. Virtual spaces then add one unscaled column
            // width each.
            double x = xOffset + bounds.Left * zoomX;
            if (snapshotPoint.IsInVirtualSpace)
            {
                x += snapshotPoint.VirtualSpaces * wpfTextView.FormattedLineSource.ColumnWidth;
            }

            LineTransform lineTransform = viewLine.LineTransform;
            double topSpace = lineTransform.TopSpace;
            double y = yOffset;
            // For an attached line, the line's top spacing and the character top are added to the
            // offset and the whole sum is multiplied by the vertical scale factor.
            if (viewLine.VisibilityState != VisibilityState.Unattached)
            {
                y += (topSpace + (bounds.Top));
                y *= zoomY;
            }
            else
            {
                // For an unattached line, y is extrapolated from the first or last formatted line
                // by line height and line-count difference, as in GetPointOfVirtualSnapshotPoint,
                // with the top spacing added.
                ITextViewLine firstViewLine = (snapshotPoint.Position < wpfTextView.TextViewLines.FormattedSpan.Start) ?
                    wpfTextView.TextViewLines[0] : wpfTextView.TextViewLines[wpfTextView.TextViewLines.Count - 1];
                int lineNumberOfFirstViewLine = snapshot.GetLineNumberFromPosition(firstViewLine.Start);
                y += topSpace + firstViewLine.Top + (firstViewLine.Height * (snapshotLine.LineNumber - lineNumberOfFirstViewLine));
            }

            point = new Point(x, y);
            return true;
        }

        /// <summary>
        /// Converts the span's start and end positions to line and column pairs and delegates to
        /// TryGetRectangleFromSourceRange.
        /// </summary>
        public bool TryGetRectangleFromSpan(Microsoft.CodeAnalysis.Text.TextSpan span, out Rect rect)
        {
            int startLine;
            int startIndex;
            TextBuffer.GetLineAndCharacterFromPosition(span.Start, out startLine, out startIndex);
            int endLine;
            int endIndex;
            TextBuffer.GetLineAndCharacterFromPosition(span.End, out endLine, out endIndex);
            return TryGetRectangleFromSourceRange(startLine, startIndex, endLine, endIndex, out rect);
        }

        /// <summary>
        /// The rectangle starts at the start point. Its width is the horizontal distance between
        /// the start and end points, and its height is the sum of the covered line heights times
        /// the vertical DPI factor.
        /// </summary>
        public bool TryGetRectangleFromSourceRange(int startLine, int startOffset, int endLine, int endOffset, out Rect rect)
        {
            var flag = true;
            rect = new Rect();

            Point origin, terminus;
            if (!TryGetPointFromLineAndOffset(startLine, startOffset, out origin) ||
                !TryGetPointFromLineAndOffset(endLine, endOffset, out terminus))
                return false;

            double x = Math.Abs(terminus.X - origin.X);
            double height = 0;
            double zoomY = 1;
            if (flag)
                zoomY = GetDpiY();

            for (int lineValue = startLine; lineValue <= endLine; lineValue++)
            {
                double? lineHeight = GetLineHeight(lineValue);
                if (lineHeight.HasValue && lineHeight != null)
                    height += lineHeight.Value * zoomY;
            }

            rect = new Rect(origin.X, origin.Y, x, height);
            return true;
        }

        FrameworkElement GetWpfHost()
        {
            FrameworkElement remoteUserContent = GetTextViewHostControl();

            var controlEnumerator = (((System.Windows.Controls.ContentControl)(object)remoteUserContent).Content as System.Windows.Controls.Grid).Children.GetEnumerator();
            while (controlEnumerator.MoveNext())
            {
                var current = controlEnumerator.Current;
                string typeName = current.GetType().Name;

                if (!string.IsNullOrEmpty(typeName) && typeName.Contains("TextView"))
                {
                    System.Windows.Controls.ContentControl contentControl = current as System.Windows.Controls.ContentControl;
                    if (contentControl != null)
                        return contentControl.Content as FrameworkElement;
                }
            }

            return remoteUserContent;
        }

        /// <summary>
        /// Returns the horizontal device scale factor, for example 1.5 at 144 DPI, or 1.0 when no
        /// usable transform is available.
        /// </summary>
        public double GetDpiX()
        {
            Matrix? dpiMatrix = TryGetDpiMatrix();
            if (dpiMatrix == null || dpiMatrix == default(Matrix))
                return 1.0;
            return dpiMatrix.Value.M11;
        }

        public double GetDpiY()
        {
            Matrix? dpiMatrix = TryGetDpiMatrix();
            if (dpiMatrix == null || dpiMatrix == default(Matrix))
                return 1.0;
            return dpiMatrix.Value.M22;
        }

        /// <summary>
        /// Renders the whole host control into a bitmap with a fixed pixel width of 2000. The
        /// height is the control's actual height scaled by its vertical layout transform, and the
        /// DPI is 96 times the device scale, for example 144 at a factor of 1.5.
        /// </summary>
        public ImageSource GetTextViewImage()
        {
            FrameworkElement userControl = GetTextViewHostControl();

            double DPIX = 96 * GetDpiX();
            double DPIY = 96 * GetDpiY();

            int height = (int)(userControl.ActualHeight * userControl.LayoutTransform.Value.M22);
            RenderTargetBitmap bmp = new RenderTargetBitmap(2000, height, DPIX, DPIY, PixelFormats.Pbgra32);
            bmp.Render(userControl);
            return bmp;
        }

        /// <summary>
        /// Null when the source range cannot be turned into a rectangle; otherwise that rectangle
        /// is cropped out of a full render.
        /// </summary>
        public ImageSource GetTextViewImage(int startLine, int startOffset, int endLine, int endOffset)
        {
            Rect rect;
            if (!TryGetRectangleFromSourceRange(startLine, startOffset, endLine, endOffset, out rect))
                return null;

            return GetTextViewImage(rect);
        }

        /// <summary>
        /// Crops the scaled rectangle out of a full render of the host control and then resizes the
        /// crop back to the rectangle's own size.
        /// </summary>
        public ImageSource GetTextViewImage(Rect rectangle)
        {
            RenderTargetBitmap originalBitmap = GetTextViewImage() as RenderTargetBitmap;
            Rect adjustedRect = PerformScalingCorrections(rectangle);

            if (originalBitmap == null)
                return null;

            PixelFormat pixelFormat = originalBitmap.Format;
            int width = (int)adjustedRect.Width;
            int height = (int)adjustedRect.Height;
            // Stride is the byte width of one pixel row, with bits rounded up to whole bytes.
            // Example: 10 pixels at 32 bits per pixel give (320 + 7) / 8 = 40 bytes.
            int stride = (width * pixelFormat.BitsPerPixel + 7) / 8;
            byte[] pixels = new byte[stride * height];
            var area = new Int32Rect((int)adjustedRect.X, (int)adjustedRect.Y, width, height);
            originalBitmap.CopyPixels(area, pixels, stride, 0);
            // The cropped pixels are wrapped at 96 DPI. ResizeImageToFitBounds then redraws them
            // at the requested width and height using that DPI.
            var subBitmap = BitmapSource.Create(width, height, 96, 96, pixelFormat, null, pixels, stride);
            return ResizeImageToFitBounds(rectangle, subBitmap);
        }

        public void Close()
        {
            VisualStudioWpfTextView.Close();
        }
        
        public void Activate()
        {
            var visualElement = VisualStudioWpfTextView?.VisualElement;
            visualElement?.Focus();
        }

        /// <summary>
        /// Exceptions from the COM call are logged and swallowed, so a failed scroll leaves the
        /// view where it was.
        /// </summary>
        public void SetHorizontalScrollPosition(int position)
        {
            try
            {
                VisualStudioTextView.SetScrollPosition((int)ScrollBarConstants.SB_HORZ, position);
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }

        public void SetVerticalScrollPosition(int position)
        {
            try
            {
                VisualStudioTextView.SetScrollPosition((int)ScrollBarConstants.SB_VERT, position);
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }

        /// <summary>
        /// Negative line numbers are ignored, and failures from the COM view are logged rather than
        /// thrown.
        /// </summary>
        public void SetTopLine(int lineNumber)
        {
            if (lineNumber < 0)
                return;

            try
            {
                VisualStudioTextView.SetTopLine(lineNumber);
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }

        /// <summary>
        /// Only the first visible horizontal and vertical scroll units are saved;
        /// RestoreScrollPosition writes them back through the scroll setters.
        /// </summary>
        public ISavedScrollPosition SaveScrollPosition()
        {
            SavedScrollPosition result = new SavedScrollPosition();
            ScrollInfo horizontal = GetHorizontalScrollInfo();
            ScrollInfo vertical = GetVerticalScrollInfo();

            result.ViewportLeft = horizontal.FirstVisibleUnit;
            result.ViewportTop = vertical.FirstVisibleUnit;

            return result;
        }

        /// <summary>
        /// Restores horizontal first and then vertical, and ignores a null position.
        /// </summary>
        public void RestoreScrollPosition(ISavedScrollPosition position)
        {
            if (position == null)
                return;

            SetHorizontalScrollPosition((int)position.ViewportLeft);
            SetVerticalScrollPosition((int)position.ViewportTop);
        }

        /// <summary>
        /// True when any outlining region, collapsed or not, starts between this line's start and
        /// end positions. Errors are logged and reported as false.
        /// </summary>
        public bool IsLineOnCollapsibleRegionStart(int line)
        {
            try
            {
                var manager = GetOutliningManager();
                if (manager == null)
                    return false;

                var lineStartPosition = TextBuffer.GetLineStartPosition(line);
                var lineEndPosition = TextBuffer.GetLineEndPosition(line);
                // The query span runs from the line start to the end of the snapshot, so regions
                // that begin on this line are returned even if they extend far beyond it.
                SnapshotSpan span = new SnapshotSpan(CurrentSnapshot, lineStartPosition, CurrentSnapshot.Length - lineStartPosition);

                var regions = manager.GetAllRegions(span);
                if (regions == null)
                    return false;

                foreach (var region in regions)
                {
                    // Region extents are tracking spans, so their start is mapped into the current
                    // snapshot before it is compared with the line bounds.
                    var regionStartInSnapshot = region.Extent.GetStartPoint(CurrentSnapshot);

                    if (regionStartInSnapshot.Position >= lineStartPosition && regionStartInSnapshot.Position <= lineEndPosition)
                        return true;
                }
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }

            return false;
        }

        #endregion

        #region Public Properties

        public IWpfTextView VisualStudioWpfTextView => wpfTextView;
        public IVsTextView VisualStudioTextView => vsTextView;
        public DevExpress.CodeRush.TextEditor.ITextDocument TextDocument => VisualStudioWpfTextView.TextBuffer.ToCRTextDocument();
        public ITextCaret Caret => crTextCaret;
        public ITextSelection Selection => crTextSelection;
        public ITextBuffer TextBuffer => VisualStudioWpfTextView.TextBuffer.ToCRTextBuffer();

        public bool IsClosed => VisualStudioWpfTextView.IsClosed;

        /// <summary>
        /// Uses keyboard focus on the visual element; when there is no element, it falls back to
        /// the view's aggregate focus.
        /// </summary>
        public bool IsFocused
        {
            get
            {
                if (VisualStudioWpfTextView == null)
                    return false;
                if (VisualStudioWpfTextView.VisualElement == null)
                    return VisualStudioWpfTextView.HasAggregateFocus;
                return VisualStudioWpfTextView.VisualElement.IsKeyboardFocused;
            }
        }

        /// <summary>
        /// Compares the COM view with the one the services report as active, so it depends on
        /// VSServices.Instance being available.
        /// </summary>
        public bool IsActive => VSServices.Instance.GetActiveVsTextView() == VisualStudioTextView;
        /// <summary>
        /// Each access runs the full GetTopAndBottomLines query and returns -1 in the same cases
        /// that method does.
        /// </summary>
        public int TopLine { get { int topLine, bottomLine; GetTopAndBottomLines(out topLine, out bottomLine); return topLine; } }
        public double ViewportTop => VisualStudioWpfTextView.ViewportTop;
        public double ViewportBottom => VisualStudioWpfTextView.ViewportBottom;
        public double ViewportLeft => VisualStudioWpfTextView.ViewportLeft;
        public double ViewportRight => VisualStudioWpfTextView.ViewportRight;
        public int BottomLine { get { int topLine, bottomLine; GetTopAndBottomLines(out topLine, out bottomLine); return bottomLine; } }
        public int TabSize => VisualStudioWpfTextView.FormattedLineSource.TabSize;
        public double LineHeight => VisualStudioWpfTextView.LineHeight;
        public double SpaceWidth => VisualStudioWpfTextView.FormattedLineSource.ColumnWidth;
        public double Width => wpfTextView.ViewportWidth;
        public double Height => wpfTextView.ViewportHeight;
        /// <summary>
        /// Starts at (0,0) of the host and extends by the viewport size plus the host offset, so
        /// the left and top margins are included.
        /// </summary>
        public Rect Bounds { get { System.Windows.Point hostOffset = GetTextViewHostOffset(); return new Rect(0, 0, Width + hostOffset.X, Height + hostOffset.Y); } }
        /// <summary>
        /// Converts the bounds' top-left and bottom-right corners to screen points and builds the
        /// rectangle from them. A negative size here would make the Size constructor throw.
        /// </summary>
        public Rect ScreenBounds { get { Point origin = ToScreenPoint(Bounds.Location); Point terminus = ToScreenPoint(new Point(Bounds.Right, Bounds.Bottom)); return new Rect(origin, new Size(terminus.X - origin.X, terminus.Y - origin.Y)); } }
        /// <summary>
        /// Wraps the WPF view's property bag on first access and returns the same wrapper
        /// afterwards.
        /// </summary>
        public IPropertyCollection Properties
        {
            get
            {
                if (properties == null)
                {
                    properties = new CRPropertyCollection(wpfTextView.Properties);
                }
                return properties;
            }
        }
        public ITextViewOptions Options
        {
            get
            {
                if (options == null)
                {
                    options = new CRTextViewOptions(wpfTextView.Options);
                }
                return options;
            }
        }

        #endregion

        #region Public Events

        /// <summary>
        /// Raised after the cached host offset has been cleared, with EventArgs.Empty, whenever the
        /// WPF view reports a layout change.
        /// </summary>
        public event EventHandler LayoutChanged;
        public event EventHandler ZoomLevelChanged;

        #endregion
    }

}
