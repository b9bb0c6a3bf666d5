/*
 * Animates moving a parameter inside an editor text view, then performs the move. Animate raises
 * AnimationStarted so a handler can fill AnimationEventArgs with the view and up to four
 * descriptions: source, destination and their commas. From these it computes a bounding picture,
 * captures the view image and one bitmap per range, erases the moving ranges from the captured
 * image, and builds ReplacementAnimation regions that travel from each range to its target. A
 * timer then steps and redraws the regions until the step count is reached, and the last tick
 * calls the selector's RefactorTargetMove. If no description is supplied, the bounds are empty or
 * no view image is captured, the move happens at once without animation.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Collections;

using DevExpress.ZenmeRix;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;

using DevExpress.Refactor.Diagnostics;

using SysMath = System.Math;
using Rect = DevExpress.ZenmeRix.Platform.Drawing.Rect;
using PlatformImage = DevExpress.ZenmeRix.Platform.Drawing.Image;

namespace Refactor_ReorderParams {
    /// <summary>
    /// One run's state lives in these fields so the timer tick handler can continue what Animate
    /// started; _AnimationEventArgs, set in OnAnimationStarted, is read by nearly every later step.
    /// </summary>
    public class ParamReorderAnimation {
        private ReorderSelector _Selector;
        private ReplacementAnimation _Animation;

        /// <summary>
        /// _AnimationBitmap is the captured view background with the moving ranges erased; the
        /// other four hold images of the individual ranges, and the source image is replaced by a
        /// framed, padded version.
        /// </summary>
        private Bitmap _AnimationBitmap;
        private Bitmap _SrcBitmap;
        private Bitmap _DestBitmap;
        private Bitmap _SrcCommaBitmap;
        private Bitmap _DestCommaBitmap;

        /// <summary>
        /// _AnimationStepCount is the tick at which a run ends, _AnimationCnt the current tick, and
        /// _AnimationHeight both the vertical margin added to the picture and the height passed to
        /// the parameter regions.
        /// </summary>
        private int _AnimationStepCount;
        private int _AnimationCnt;
        private int _AnimationHeight;

        private MoveDirection _Direction;
        private AnimationEventArgs _AnimationEventArgs;
        
        /// <summary>
        /// Drives the frames; the run is active exactly while this timer is enabled.
        /// </summary>
        private Timer tmrAnimation;
        public ParamReorderAnimation(ReorderSelector selector) {
            _Selector = selector;
            Initialize();
        }

        public void Initialize() {
            // With 30 steps, a run that starts at count 0 steps on ticks 1 to 29 and finishes on
            // tick 30, when the count exceeds 29.
            _AnimationStepCount = 30;
            _AnimationCnt = 1;
            // The default height is one editor font line, so the picture gets about a line of room
            // above and below the moved text.
            _AnimationHeight = CodeRush.VSSettings.Font.Height;

            _Animation = new ReplacementAnimation();

            tmrAnimation = new Timer();
            tmrAnimation.Interval = 10;
            tmrAnimation.Tick += new EventHandler(tmrAnimation_Tick);
        }

        #region animation preparation

        /// <summary>
        /// Collects the points a moving piece touches: its range start and end, its target, and the
        /// point just past its untabified text placed at the target, so the box also covers where
        /// the text lands. Null descriptions add nothing.
        /// </summary>
        private void AddAnimationPointsToCollection(ArrayList collection, AnimationDescription description) {
            if (description == null)
                return;
            var document = _AnimationEventArgs.TextView.TextDocument;

            if (document == null)
                return;

            collection.Add(description.Range.Start);
            collection.Add(description.Range.End);
            collection.Add(description.Target);
            var line = CodeRush.StrUtil.UntabifyLine(description.Text, document.TabSize);

            var length = 0;
            if (!CodeRush.StrUtil.IsNullOrEmpty(line))
                length = line.Length;

            // Example: target (5,10) and untabified text "int x" of length 5 give (5,16); the
            // point is kept only when line and offset are both positive.
            var arrowBottom = new SourcePoint(description.Target.Line, description.Target.Offset + length + 1);
            if ((arrowBottom.Line > 0) && (arrowBottom.Offset > 0))
                collection.Add(arrowBottom);
        }

        private void AddAnimationPointsToCollection(ArrayList collection) {
            AddAnimationPointsToCollection(collection, _AnimationEventArgs.SrcDescription);
            AddAnimationPointsToCollection(collection, _AnimationEventArgs.DestDescription);
            AddAnimationPointsToCollection(collection, _AnimationEventArgs.SrcCommaDescription);
            AddAnimationPointsToCollection(collection, _AnimationEventArgs.DestCommaDescription);
        }

        /// <summary>
        /// Takes the minimum and maximum of lines and offsets independently, so the result is a box
        /// and not a text span. Example: points (3,20) and (5,4) give (3,4)-(5,20). A null or empty
        /// list gives SourceRange.Empty.
        /// </summary>
        private SourceRange GetMaxRangeFromPoints(ArrayList points) {
            if (points == null || points.Count == 0)
                return SourceRange.Empty;
            int minLine = ((SourcePoint)points[0]).Line,
                minOffset = ((SourcePoint)points[0]).Offset,
                maxLine = minLine,
                maxOffset = minOffset;

            for (var i = 0; i < points.Count; i++) {
                var point = (SourcePoint)points[i];
                if (point.Line < minLine)
                    minLine = point.Line;
                if (point.Offset < minOffset)
                    minOffset = point.Offset;
                if (point.Line > maxLine)
                    maxLine = point.Line;
                if (point.Offset > maxOffset)
                    maxOffset = point.Offset;
            }
            return new SourceRange(minLine, minOffset, maxLine, maxOffset);
        }
        /// <summary>
        /// Builds the bounding range of all four descriptions' points.
        /// </summary>
        private SourceRange GetPictureRange() {
            ArrayList points = new ArrayList();
            AddAnimationPointsToCollection(points);
            return GetMaxRangeFromPoints(points);
        }

        /// <summary>
        /// Adds 0.5 before truncating, or 1 when the scale factor is above 1.3, so high-DPI values
        /// always round up. Example: 2.3 gives 2 at factor 1.0 and 3 at factor 1.5.
        /// </summary>
        int Round(double value, double dpiCorrection) {
            var round = 0.5;
            if (dpiCorrection > 1.3)
                round = 1;
            return (int)(value + round);
        }

        /// <summary>
        /// When useDpiCorrection is true the divisors stay 1; when false the margins are divided by
        /// the view's DPI factors. The box is moved left by one arrow length and up by
        /// AnimationHeight less half a line, then widened by two arrows plus 4 and made taller by
        /// two AnimationHeights plus one line.
        /// </summary>
        private Rectangle GetPictureBounds(bool useDpiCorrection) {
            var range = GetPictureRange();
            if ((range == SourceRange.Empty) || (_AnimationEventArgs == null) || (_AnimationEventArgs.TextView == null))
                return Rectangle.Empty;

            // Example with divisors 1, ArrowLength 10, AnimationHeight 16 and LineHeight 20:
            // offset (-10, -6), width +24, height +52.
            double dpiX = 1, dpiY = 1;
            if (!useDpiCorrection) {
                dpiX = _AnimationEventArgs.TextView.DpiX;
                dpiY = _AnimationEventArgs.TextView.DpiY;
            }
            var resultRect = CodeRush.Graphics.GetRectangleFromMaxRange(_AnimationEventArgs.TextView, range, useDpiCorrection);

            // Only the margin arithmetic is guarded; if it throws, the error is logged and the
            // rectangle is returned as far as it was adjusted.
            if (!resultRect.IsEmpty)
            try {
                resultRect.Offset(
                    -this.Round(this.Selector.Sign.ArrowLength / dpiX, _AnimationEventArgs.TextView.DpiX),
                    -this.Round((this._AnimationHeight - _AnimationEventArgs.TextView.LineHeight / 2.0) / dpiY, _AnimationEventArgs.TextView.DpiY)
                );
                resultRect.Width += this.Round((4 + 2* this.Selector.Sign.ArrowLength) / dpiX, _AnimationEventArgs.TextView.DpiX);
                resultRect.Height += this.Round((2 * _AnimationHeight + _AnimationEventArgs.TextView.LineHeight) / dpiY, _AnimationEventArgs.TextView.DpiY);
            }
            catch(Exception ex) {
                Log.SendException("ParamReorder prepare animation", ex);
            }

            return resultRect;
        }
        /// <summary>
        /// Scrolls the whole animated span into view before any screen rectangle is measured, so
        /// the bounds and captured image match what is on screen.
        /// </summary>
        private void MakeOptimalVisibility() {
            var range = GetPictureRange();
            if (range != SourceRange.Empty)
                _AnimationEventArgs.TextView.EnsureSpanIsVisible(range);
        }

        /// <summary>
        /// Paints the range's on-screen rectangle with the editor background after
        /// GraphicUtils.CorrectRectangle adjusts it by the picture's left and top. Failures are
        /// logged, not thrown, so one bad range does not stop the animation.
        /// </summary>
        private void ClearSingleLineRangeFromBitmap(Graphics gr, TextView view, Rectangle pictureRect, SourceRange range) {
            if ((gr == null) || (view == null) || (range == SourceRange.Empty) || (pictureRect == Rectangle.Empty))
                return;
            try {
                using (Brush brush = new SolidBrush(CodeRush.VSSettings.BackgroundColor)) {
                    Rectangle r;

                    r = Rect.ConvertTo<Rectangle>(view.GetRectangleFromSourceRange(range, true));
                    r = GraphicUtils.CorrectRectangle(r, pictureRect.Left, pictureRect.Top);

                    gr.FillRectangle(brush, r);
                }
            }
            catch (Exception ex) {
                Log.SendError(string.Format("ParamReorder animation : Exception occured while getting rectangle from range. SourceRange = {0}. Exception: {1}", range, ex.Message));
            }
        }

        /// <summary>
        /// A multi-line range is cleared line by line because one rectangle would also cover text
        /// outside the span.
        /// </summary>
        private void ClearSourceRangeFromBitmap(TextView view, Rectangle pictureRect, SourceRange sourceRange, Bitmap bm) {
            var grap = Graphics.FromImage(bm);
            try {
                if (sourceRange.Start.Line == sourceRange.End.Line) {
                    this.ClearSingleLineRangeFromBitmap(grap, view, pictureRect, sourceRange);
                    return;
                }

                for (var line = sourceRange.Start.Line; line <= sourceRange.End.Line; line++) {
                    SourcePoint from, to;

                    if (line == sourceRange.Start.Line) {
                        from = new SourcePoint(line, sourceRange.Start.Offset);
                        to = new SourcePoint(line, view.LengthOfLine(line) + 1);
                    }
                    else
                        if (line == sourceRange.End.Line) {
                            from = new SourcePoint(line, 1);
                            to = new SourcePoint(line, sourceRange.End.Offset);
                        }
                        else {
                            from = new SourcePoint(line, 1);
                            to = new SourcePoint(line, view.LengthOfLine(line) + 1);
                        }
                    var range = new SourceRange(from, to);
                    this.ClearSingleLineRangeFromBitmap(grap, view, pictureRect, range);
                }
            }
            finally {
                // The finally block disposes the Graphics on the single-line early return as well.
                if (grap != null)
                    grap.Dispose();
            }
        }

        /// <summary>
        /// Pads the image by 4 pixels on every side, draws it at (4,4), optionally adds the
        /// translucent selector fill, draws the selector frame around it, then makes the editor
        /// background transparent so only text and frame show. Example: 100x20 becomes 108x28.
        /// </summary>
        private Bitmap TransformToSetectBitmap(Bitmap sourceBitmap, bool fillPicture) {
            Color selectedBackColor =
                Color.FromArgb(ReorderSelector.Appearance.FillOpacity, ReorderSelector.Appearance.SelectorColor), backColor = CodeRush.VSSettings.BackgroundColor,
                frameColor = ReorderSelector.Appearance.SelectorColor;

            var targetBitmap = new Bitmap(sourceBitmap.Width + 8, sourceBitmap.Height + 8);

            Rectangle drawRect = new Rectangle(4, 4, sourceBitmap.Width, sourceBitmap.Height);
            using (Graphics grap = Graphics.FromImage(targetBitmap)) {
                grap.Clear(backColor);
                grap.DrawImage(sourceBitmap, 4, 4);

                if (fillPicture)
                    grap.FillRectangle(new SolidBrush(selectedBackColor), drawRect);

                ReorderSelectorSign.Draw(grap, SelectorPosition.Region, SelectorArrowType.Line, false, false, true, drawRect.Location, new Point(drawRect.Left + drawRect.Width, drawRect.Top + drawRect.Height));
            }
            targetBitmap.MakeTransparent(backColor);

            return targetBitmap;
        }
        /// <summary>
        /// Takes the field by ref so it is set to null after disposal and cannot be disposed twice.
        /// </summary>
        private static void DisposeBitmap(ref Bitmap bitmap) {
            if (bitmap != null)
                bitmap.Dispose();
            bitmap = null;
        }
        /// <summary>
        /// Turns off the selected frame, repaints and hides the previous animation image so the
        /// captured view shows plain text; the finally block restores the frame and repaints even
        /// if capture fails.
        /// </summary>
        private void PrepareBitmaps(Rectangle pictureRect) {
            if (_AnimationEventArgs == null)
                return;

            var backColor = CodeRush.VSSettings.BackgroundColor;
            var foreColor = CodeRush.VSSettings.Keyword.ForegroundColor;

            var view = _AnimationEventArgs.TextView;
            _Selector.Sign.DrawSelectedFrame = false;

            var gdiView = view as IGdiTextView;
            if (gdiView != null)
                gdiView.Repaint(pictureRect);
            if (_Animation != null)
                _Animation.HideImageAdornment();

            try {
                // Bitmaps from the previous run are released here, since nothing else disposes
                // them.
                DisposeBitmap(ref _AnimationBitmap);
                DisposeBitmap(ref _SrcBitmap);
                DisposeBitmap(ref _DestBitmap);
                DisposeBitmap(ref _SrcCommaBitmap);
                DisposeBitmap(ref _DestCommaBitmap);
                PlatformImage animationImage = view.GetTextViewImage(Rect.ConvertFrom(pictureRect));
                if (animationImage != null)
                    _AnimationBitmap = PlatformImage.ConvertTo<Bitmap>(animationImage);

                _SrcBitmap = _AnimationEventArgs.SrcDescription != null ? CodeRush.Graphics.MakeBitmapFromRange(view, _AnimationEventArgs.SrcDescription.Range) : null;
                _DestBitmap = _AnimationEventArgs.DestDescription != null ? CodeRush.Graphics.MakeBitmapFromRange(view, _AnimationEventArgs.DestDescription.Range) : null;
                _SrcCommaBitmap = _AnimationEventArgs.SrcCommaDescription != null ? CodeRush.Graphics.MakeBitmapFromRange(view, _AnimationEventArgs.SrcCommaDescription.Range) : null;
                _DestCommaBitmap = _AnimationEventArgs.DestCommaDescription != null ? CodeRush.Graphics.MakeBitmapFromRange(view, _AnimationEventArgs.DestCommaDescription.Range) : null;

                if (_SrcBitmap != null) {
                    // The transform returns a new bitmap, so the unframed original is disposed
                    // once it has been copied.
                    Bitmap capturedSrc = _SrcBitmap;
                    _SrcBitmap = this.TransformToSetectBitmap(capturedSrc, false);
                    capturedSrc.Dispose();
                }
              
            }
            finally {
                _Selector.Sign.DrawSelectedFrame = true;
                if (gdiView != null)
                    gdiView.Repaint(pictureRect);
                if (_Animation != null)
                    _Animation.HideImageAdornment();
            }
        }
        /// <summary>
        /// Resets both counters to 0 so the tick handler runs the full step count. Bounds take the
        /// picture rectangle computed with useDpiCorrection true; DisplayPoint and ImageSize come
        /// from the one computed with it false.
        /// </summary>
        private void InitializeReplacementAnimation(Rectangle pictureRect, Rectangle textViewRect) {
            _Animation.ClearRegions();

            _Animation.Step = 0;
            _AnimationCnt = 0;
            _Animation.Picture = _AnimationBitmap;

            _Animation.Bounds = pictureRect;
            _Animation.DisplayPoint = textViewRect.Location;
            _Animation.ImageSize = textViewRect.Size;

            // Each call also erases its range from _AnimationBitmap, so the background no longer
            // shows the text being moved. Parameters pass AnimationHeight; commas pass 0.
            AnimationRegion srcRegion = this.ToAnimationRegion(_AnimationEventArgs.SrcDescription, pictureRect, _AnimationBitmap, _SrcBitmap, this.AnimationHeight);
            AnimationRegion destRegion = this.ToAnimationRegion(_AnimationEventArgs.DestDescription, pictureRect, _AnimationBitmap, _DestBitmap, this.AnimationHeight);
            AnimationRegion srcCommaRegion = this.ToAnimationRegion(_AnimationEventArgs.SrcCommaDescription, pictureRect, _AnimationBitmap, _SrcCommaBitmap, 0);
            AnimationRegion destCommaRegion = this.ToAnimationRegion(_AnimationEventArgs.DestCommaDescription, pictureRect, _AnimationBitmap, _DestCommaBitmap, 0);

            _Animation.AddRegion(srcRegion);
            _Animation.AddRegion(destRegion);
            _Animation.AddRegion(srcCommaRegion);
            _Animation.AddRegion(destCommaRegion);

            // The animation's maximum equals the step count, matching the tick at which the timer
            // stops.
            _Animation.MaxValue = _AnimationStepCount;
        }

        /// <summary>
        /// Returns null when the description or either bitmap is missing. Both points sit half a
        /// line below the top of the range or target and are adjusted by the picture's left and top
        /// through GraphicUtils.CorrectPoint.
        /// </summary>
        AnimationRegion ToAnimationRegion(AnimationDescription description, Rectangle animationPictureRect, Bitmap animationPicture, Bitmap regionPicture, int animationHeight) {
            if ((description == null) || (animationPicture == null) || (regionPicture == null))
                return null;
            var view = _AnimationEventArgs.TextView;
            ClearSourceRangeFromBitmap(view, animationPictureRect, description.Range, animationPicture);
            Rectangle rect = CodeRush.Graphics.GetRectangleFromMaxRange(view, description.Range, true);
            var p1 = rect.Location;
            p1.Offset(0, view.LineHeight / 2);
            p1 = GraphicUtils.CorrectPoint(p1, animationPictureRect.Left, animationPictureRect.Top);
            var p2 = view.GetPoint(description.Target.Line, description.Target.Offset, true);
            p2.Offset(0, view.LineHeight / 2);
            p2 = GraphicUtils.CorrectPoint(p2, animationPictureRect.Left, animationPictureRect.Top);
            return new AnimationRegion(regionPicture, p1, p2, animationHeight);
        }

        #endregion animation preparation
        
        /// <summary>
        /// The order matters: raise the event to get descriptions, scroll, hide the selector,
        /// measure, capture, build regions, draw the first frame, start the timer. Each early
        /// return applies the move immediately instead.
        /// </summary>
        public void Animate(MoveDirection moveDirection) {
            _Direction = moveDirection;
            if (!OnAnimationStarted(moveDirection)) {
                _Selector.RefactorTargetMove(moveDirection);
                return;
            }

            this.MakeOptimalVisibility();
            _Selector.HideSelectorAdornment();

            // Two rectangles are measured from the same range with the correction flag set each
            // way.
            var pictureRect = GetPictureBounds(true);
            var textViewRect = GetPictureBounds(false);
            
            if (pictureRect.IsEmpty) {
                _Selector.RefactorTargetMove(moveDirection);
                return;
            }
            this.PrepareBitmaps(pictureRect);
            if (_AnimationBitmap == null) {
                _Selector.RefactorTargetMove(moveDirection);
                return;
            }
            this.InitializeReplacementAnimation(pictureRect, textViewRect);

            _Animation.Draw(_AnimationEventArgs.TextView);
            tmrAnimation.Start();
        }

        /// <summary>
        /// Stopping early does not apply the move, because only the final tick calls
        /// RefactorTargetMove.
        /// </summary>
        public void Stop() {
            if (tmrAnimation.Enabled)
                tmrAnimation.Stop();
            this.InvalidateAnimationBounds();
        }

        /// <summary>
        /// Hides both adornments and invalidates the last animation bounds so the editor repaints
        /// over the final frame; only GDI views are invalidated.
        /// </summary>
        private void InvalidateAnimationBounds() {
            Log.SendStackTrace(ImageType.SourceShapes, "ParamReorderAnimation.InvalidateAnimationBounds()");
            if (_Animation != null)
                _Animation.HideImageAdornment();

            if (_Selector != null)
                _Selector.HideSelectorAdornment();

            if (_Animation.Bounds != Rectangle.Empty) {
                Log.SendRectangle(ImageType.SourceShapes, "InvalidateAnimationBounds()/TextView.Invalidate({0})", _Animation.Bounds);
                var view = _AnimationEventArgs.TextView as IGdiTextView;

                if (view != null)
                    view.Invalidate(_Animation.Bounds);
            }
}

        /// <summary>
        /// The timer is stopped before the move so no further tick arrives while the code changes;
        /// the animation is then cleared and the selector refreshed for the new position.
        /// </summary>
        private void tmrAnimation_Tick(object sender, EventArgs e) {
            _AnimationCnt++;
            if (_AnimationCnt > (_AnimationStepCount - 1)) {
                if (tmrAnimation.Enabled)
                    tmrAnimation.Stop();
                _AnimationCnt = 0;
                _Selector.RefactorTargetMove(_AnimationEventArgs.MoveDirection);
                this.InvalidateAnimationBounds();
                _Selector.Refresh();
            }
            else {
                // The selector adornment is hidden on every frame so it cannot overlap the moving
                // images.
                _Selector.HideSelectorAdornment();
                _Animation.StepIt();
                _Animation.Draw(_AnimationEventArgs.TextView);
            }
        }

        /// <summary>
        /// Empty when no animation object exists; otherwise the bounds set by the last run.
        /// </summary>
        internal Rectangle AnimationBounds { get { return _Animation == null ? Rectangle.Empty : _Animation.Bounds; } }

        /// <summary>
        /// True only between Animate starting the timer and the final tick or Stop.
        /// </summary>
        public bool IsActive { get { return tmrAnimation.Enabled; } }

        /// <summary>
        /// Zero, negative and unchanged values are ignored, so the height stays positive.
        /// </summary>
        public int AnimationHeight {
            get { return _AnimationHeight; }
            set {
                if ((_AnimationHeight == value) || (value <= 0))
                    return;
                _AnimationHeight = value;
            }
        }
        /// <summary>
        /// Not validated; any value of 1 or less ends the run on the first tick, since the count
        /// then already exceeds the limit.
        /// </summary>
        public int AnimationStepCount {
            get { return _AnimationStepCount; }
            set { _AnimationStepCount = value; }
        }

        public MoveDirection Direction { get { return _Direction; } }

        protected ReorderSelector Selector { get { return _Selector; } }

        #region events
        public event AnimationEventHandler AnimationStarted;
        /// <summary>
        /// Clears the previous arguments and returns false when nothing is subscribed. Handlers
        /// fill in the view and descriptions, and the run goes ahead only if a source or
        /// destination was set; comma descriptions alone are not enough. MakeOptimalVisibility and
        /// point collection read TextView without a null check, so a handler that sets a
        /// description must also set it.
        /// </summary>
        protected bool OnAnimationStarted(MoveDirection moveDirection) {
            _AnimationEventArgs = null;
            if (AnimationStarted == null)
                return false;
            _AnimationEventArgs = new AnimationEventArgs(moveDirection);

            AnimationStarted(this, _AnimationEventArgs);
            return (_AnimationEventArgs.SrcDescription != null) || (_AnimationEventArgs.DestDescription != null);
        }
        #endregion events
    }


    /// <summary>
    /// Passes the move direction to AnimationStarted handlers and returns the text view and up to
    /// four descriptions; any left null are skipped when points and regions are built.
    /// </summary>
    public class AnimationEventArgs : EventArgs {
        private TextView _TextView;
        private MoveDirection _MoveDirection;
        private AnimationDescription _SrcDescription;
        private AnimationDescription _DestDescription;
        private AnimationDescription _SrcCommaDescription;
        private AnimationDescription _DestCommaDescription;

        /// <summary>
        /// Everything but the direction starts null, so a handler that sets nothing makes
        /// OnAnimationStarted return false.
        /// </summary>
        public AnimationEventArgs(MoveDirection direction) {
            _MoveDirection = direction;
            _TextView = null;
            _SrcDescription = null;
            _DestDescription = null;
            _SrcCommaDescription = null;
            _DestCommaDescription = null;
        }

        public MoveDirection MoveDirection { get { return _MoveDirection; } }
        /// <summary>
        /// The setters skip assignments of the same reference and otherwise store the value as
        /// given.
        /// </summary>
        public TextView TextView {
            get { return _TextView; }
            set {
                if (_TextView == value)
                    return;
                _TextView = value;
            }
        }
        public AnimationDescription SrcDescription {
            get { return _SrcDescription; }
            set {
                if (_SrcDescription == value)
                    return;
                _SrcDescription = value;
            }
        }
        public AnimationDescription DestDescription {
            get { return _DestDescription; }
            set {
                if (_DestDescription == value)
                    return;
                _DestDescription = value;
            }
        }
        public AnimationDescription SrcCommaDescription {
            get { return _SrcCommaDescription; }
            set {
                if (_SrcCommaDescription == value)
                    return;
                _SrcCommaDescription = value;
            }
        }
        public AnimationDescription DestCommaDescription {
            get { return _DestCommaDescription; }

            set {
                if (_DestCommaDescription == value)
                    return;
                _DestCommaDescription = value;
            }
        }
    }
}
