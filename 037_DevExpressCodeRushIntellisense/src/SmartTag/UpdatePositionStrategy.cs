/*
 * Keeps a window placed next to a target rectangle. The public constructor subscribes to the
 * window's Loaded, SizeChanged and LocationChanged events. The first Loaded and every size change
 * call UpdatePosition, while a move not made by UpdatePosition sets the placement to None, which
 * stops further repositioning. UpdatePosition scales the window, target and owner rects by the
 * screen scale. It then places the window either on the owner's screen through GetPositionOnScreen
 * or beside the target through GetPosition, with FirstTime and upperPointWasUsed carrying state
 * between calls. Stop detaches the window.
 */
using DevExpress.CodeRush.Platform.Diagnostics;
using System;
using System.Collections.Generic;
using System.Windows;

namespace DevExpress.CodeRush.Intellisense.SmartTag
{
    internal class UpdatePositionStrategy
    {
        #region Private members
        /// <summary>
        /// The null checks in GetScale and GetScreenRect fall back to a scale of 1 and an empty
        /// screen.
        /// </summary>
        IScreenInfoProvider screenInfoProvider = new DefaultScreenInfoProvider();

        Window window;
        PlacementMode placementMode;
        Rect targetRect;
        /// <summary>
        /// True while UpdatePosition runs, so a LocationChanged raised by its own Top and Left
        /// assignments is not taken as an outside move.
        /// </summary>
        bool innerChange;
        /// <summary>
        /// Set whenever GetPosition falls back to the screen top or the vertical centre, and
        /// nothing in this class clears it. After that, a window that fits below or above keeps its
        /// current Y instead of moving back next to the target.
        /// </summary>
        bool upperPointWasUsed;
        #endregion

        /// <summary>
        /// Leaves window null, so UpdatePosition returns at once. The rect-based helpers such as
        /// GetPosition and GetPositionOnScreen still work.
        /// </summary>
        internal UpdatePositionStrategy()
        {
            FirstTime = true;
        }

        #region Public members
        public UpdatePositionStrategy(Window window, PlacementMode placementMode, Rect targetRect)
        {
            this.window = window;
            this.placementMode = placementMode;
            this.targetRect = targetRect;
            
            window.Loaded += ehLoaded;
            window.SizeChanged += ehSizeChanged;
            window.LocationChanged += ehLocationChanged;

            FirstTime = true;
        }

        void ehLocationChanged(object sender, EventArgs e)
        {
            try
            {
                if (innerChange)
                    return;
                // Any outside move switches off automatic placement for the rest of this
                // instance's life, because nothing here sets placementMode back.
                this.placementMode = PlacementMode.None;
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }

        void ehLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                window.Loaded -= ehLoaded;
                UpdatePosition(UpdatePositionCause.Loaded);
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }

        void ehSizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                UpdatePosition(UpdatePositionCause.SizeChanged);
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }

        /// <summary>
        /// Multiplies all four values by ScaleX, so a scale of 1.5 turns (10, 20, 100, 40) into
        /// (15, 30, 150, 60). An empty rect is returned as it is, because its negative infinite
        /// size cannot be passed to the Rect constructor.
        /// </summary>
        internal Rect GetScaledRect(Rect rect)
        {
            if (rect.IsEmpty)
                return rect;
            double scale = GetScale();
            return new Rect(rect.Left * scale, rect.Top * scale, rect.Width * scale, rect.Height * scale);
        }

        public virtual void UpdatePosition(UpdatePositionCause cause)
        {
            try
            {
                innerChange = true;
                // Without an owner, before loading, or once the mode is None, nothing happens.
                // These exits also leave FirstTime untouched, because the inner finally is not
                // reached.
                if (window == null || window.Owner == null || !window.IsLoaded)
                    return;
                if (placementMode == PlacementMode.None)
                    return;
                try
                {
                    Rect windowRect = GetScaledRect(new Rect(window.Left, window.Top, window.ActualWidth, window.ActualHeight));
                    Rect rect = GetScaledRect(targetRect);

                    // Center mode, or a target that touches no screen, positions the window
                    // against the screen holding the owner window instead of against the target.
                    if (placementMode == PlacementMode.Center || !this.IsOnScreen(rect))
                    {
                        Rect ownerRect = GetScaledRect(new Rect(window.Owner.Left, window.Owner.Top, window.Owner.ActualWidth, window.Owner.ActualHeight));
                        Rect screenRectOfOwner = this.GetScreenRect(ownerRect);
                        Point ownerPositionOnScreen = GetPositionOnScreen(screenRectOfOwner, windowRect);
                        double scale = GetScale();
                        // Dividing by the scale converts screen units back to the window's own Top
                        // and Left units.
                        window.Top = ownerPositionOnScreen.Y / scale;
                        window.Left = ownerPositionOnScreen.X / scale;
                        return;
                    }
                    Rect screenRect = this.GetScreenRect(rect);
                    Point windowPosition = GetPosition(screenRect, rect, windowRect);
                    double scale1 = this.GetScale();
                    double top = windowPosition.Y / scale1;
                    // Top and Left are assigned only when they differ, so an unchanged position
                    // triggers no extra LocationChanged.
                    if (window.Top != top)
                        window.Top = top;
                    double left = windowPosition.X / scale1;
                    if (window.Left != left)
                        window.Left = left;
                    return;
                }
                finally
                {
                    // A Loaded update keeps FirstTime true, so the first SizeChanged update after
                    // loading still uses first-time placement. Any later update that gets this far
                    // clears it.
                    if (cause != UpdatePositionCause.Loaded)
                    {
                        FirstTime = false;
                    }
                }
            }
            finally
            {
                innerChange = false;
            }
        }

        /// <summary>
        /// The horizontal factor is used for both axes.
        /// </summary>
        double GetScale()
        {
            if (screenInfoProvider != null)
            {
                return screenInfoProvider.ScaleX;
            }
            return 1.0;
        }

        internal Point GetPositionOnScreen(Rect screenRect, Rect windowRect)
        {
            // The first placement centres the window horizontally on the screen, with its top at
            // 30% of the screen height. A screen of (0, 0, 1920, 1080) and a width of 400 give
            // left 760 and top 324.
            if (FirstTime)
            {
                double left = screenRect.TopLeft.X + (screenRect.BottomRight.X - screenRect.TopLeft.X) / 2 - windowRect.Width / 2;
                double top = screenRect.Bottom - screenRect.Height * 0.7;
                return new Point(left, top);
            }
            // Later placements keep the current position and pull the window back only when it
            // sticks out past the bottom or right edge, leaving a 1-pixel gap and clamping to the
            // top or left edge. Screen bottom 1080, top 900 and height 300 give top 779.
            double correctionTop = windowRect.Top;
            double correctionLeft = windowRect.Left;
            if (windowRect.Bottom > screenRect.Bottom)
            {
                correctionTop = screenRect.Bottom - windowRect.Height - 1;
                if (correctionTop < screenRect.Top)
                    correctionTop = screenRect.Top;
            }
            if (windowRect.Right > screenRect.Right)
            {
                correctionLeft = screenRect.Right - windowRect.Width - 1;
                if (correctionLeft < screenRect.Left)
                    correctionLeft = screenRect.Left;
            }
            return new Point(correctionLeft, correctionTop);
        }

        /// <summary>
        /// Starts true in both constructors, and GetPosition and GetPositionOnScreen read it to
        /// choose between initial placement and keeping the current position.
        /// </summary>
        internal bool FirstTime { get; set; }

        internal Point GetPosition(Rect screenRect, Rect targetRect, Rect windowRect)
        {
            Size windowSize = windowRect.Size;
            Point result = new Point();
            double spaceAbove = targetRect.Top - screenRect.Top;
            double spaceBelow = screenRect.Bottom - targetRect.Bottom;
            double spaceRight = screenRect.Right - targetRect.Right;
            double spaceVertical = screenRect.Height - windowSize.Height;

            // After the first placement, the current Y is kept in three cases: the window fits
            // both above and below, it sits directly below the target with room, or it lies
            // entirely above the target with room.
            if (!FirstTime && windowSize.Height <= spaceBelow && windowSize.Height <= spaceAbove)
            {
                result.Y = windowRect.Top;
            }
            else if (!FirstTime && windowSize.Height <= spaceBelow && windowRect.Top == targetRect.Bottom)
            {
                result.Y = windowRect.Top;
            }
            else if (!FirstTime && windowSize.Height <= spaceAbove && windowRect.Top + windowSize.Height <= targetRect.Top)
            {
                result.Y = windowRect.Top;
            }
            else if (windowSize.Height <= spaceBelow)
            {
                if (!upperPointWasUsed)
                    result.Y = targetRect.Bottom;
                else
                    result.Y = windowRect.Top;
            }
            else if (windowSize.Height <= spaceAbove)
            {
                if (!upperPointWasUsed)
                    result.Y = targetRect.Top - windowSize.Height;
                else
                    result.Y = windowRect.Top;
            }
            else
            {
                // When neither side fits, a window taller than the screen goes to the screen top
                // and any other window is centred vertically. After the first placement, a window
                // already fully on screen stays where it is.
                if (!FirstTime)
                {
                    if (spaceVertical <= 0)
                    {
                        result.Y = screenRect.Top;
                        upperPointWasUsed = true;
                    }
                    else if (windowRect.Top < screenRect.Top || windowRect.Top + windowSize.Height > screenRect.Bottom)
                    {
                        result.Y = screenRect.Top + spaceVertical / 2;
                        upperPointWasUsed = true;
                    }
                    else
                        result.Y = windowRect.Top;
                }
                else
                {
                    if (spaceVertical <= 0)
                    {
                        result.Y = screenRect.Top;
                        upperPointWasUsed = true;
                    }
                    else
                    {
                        result.Y = screenRect.Top + spaceVertical / 2;
                        upperPointWasUsed = true;
                    }
                }
            }

            // The window starts at the target's right edge when it fits there. Otherwise it is
            // aligned to the screen's right edge, or to its left edge when the target is wider
            // than the screen. Screen right 1920, target right 1700 and width 400 give X 1520.
            if (windowSize.Width <= spaceRight)
            {
                result.X = targetRect.Right;
            }
            else if (screenRect.Width - targetRect.Width < 0)
            {
                result.X = screenRect.Left;
            }
            else
            {
                result.X = screenRect.Right - windowSize.Width;
            }

            return result;
        }

        /// <summary>
        /// Returns the first screen containing the target's centre, else the first one the target
        /// touches or overlaps, else Rect.Empty. An empty target or a missing provider also gives
        /// Rect.Empty.
        /// </summary>
        protected virtual Rect GetScreenRect(Rect targetRect)
        {
            if (targetRect.IsEmpty || screenInfoProvider == null)
                return Rect.Empty;
            IEnumerable<Rect> screenRects = screenInfoProvider.GetScreenRects();
            Point centre = new Point(targetRect.Left + targetRect.Width / 2, targetRect.Top + targetRect.Height / 2);
            foreach (Rect screenRect in screenRects)
                if (screenRect.Contains(centre))
                    return screenRect;
            foreach (Rect screenRect in screenRects)
                if (screenRect.Contains(targetRect) || screenRect.IntersectsWith(targetRect))
                    return screenRect;
            return Rect.Empty;
        }

        /// <summary>
        /// An empty screen means the target lies outside every screen, which sends UpdatePosition
        /// to the owner-based branch.
        /// </summary>
        private bool IsOnScreen(Rect targetRect)
        {
            return !GetScreenRect(targetRect).IsEmpty;
        }

        /// <summary>
        /// Detaches all three handlers and drops the window, after which UpdatePosition does
        /// nothing; a second call does nothing either.
        /// </summary>
        public void Stop()
        {
            if (window != null)
            {
                window.SizeChanged -= ehSizeChanged;
                window.LocationChanged -= ehLocationChanged;
                window.Loaded -= ehLoaded;
                window = null;
            }
        }
        #endregion

        #region DefaultScreenInfoProvider
        class DefaultScreenInfoProvider : IScreenInfoProvider
        {
            #region IScreenInfoProvider Members

            public double ScaleX
            {
                get { return DevExpress.Xpf.Core.Native.ScreenHelper.ScaleX; }
            }
            #endregion

            static Rect GetScreenRect(System.Windows.Forms.Screen screen)
            {
                return new Rect(new Point(screen.Bounds.Left, screen.Bounds.Top), new Size(screen.Bounds.Width, screen.Bounds.Height));
            }

            #region IScreenInfoProvider Members

            /// <summary>
            /// Builds a new list on each call with one rect per monitor from Screen.AllScreens, in
            /// that order. UpdatePosition compares these with rects already multiplied by ScaleX.
            /// </summary>
            public IEnumerable<Rect> GetScreenRects()
            {
                List<Rect> screenRects = new List<Rect>();
                foreach (System.Windows.Forms.Screen screen in System.Windows.Forms.Screen.AllScreens)
                    screenRects.Add(GetScreenRect(screen));
                return screenRects;
            }
            #endregion
        }
        #endregion
    }

}
