/*
 * Manages one editor hint at a time through the shared Instance. ShowHint records a container and
 * its target, then a startup timer shows the hint only if the cursor has stayed near where it was.
 * Once the hint is shown, a delay timer hands over to a close timer. The close timer polls the
 * cursor each tick, fading the hint while the cursor is outside an availability rectangle and
 * closing it once opacity reaches 0.1 or less. CloseHint stops all three timers, clears the
 * rectangles and closes the container.
 */
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Core;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.CodeRush.Core {
    /// <summary>
    /// Singleton, since the constructor is private and Instance creates the only object on first
    /// access.
    /// </summary>
    public class EditorHintManager {
        private static EditorHintManager _Instance;
        private IEditorHintContainer _ActiveHintContainer;
        /// <summary>
        /// Kept apart from the container so a HintTargetChanged request can compare the container's
        /// current target with the one the hint was opened for.
        /// </summary>
        private object _ActiveHintTarget;
        /// <summary>
        /// Screen area the cursor may leave only at the cost of fading; captured when the close
        /// phase begins, and empty means the next close tick closes the hint.
        /// </summary>
        private Rectangle _AvailabilityRect;

        /// <summary>
        /// 4x4 square around the cursor taken when the startup timer restarts; the hint opens only
        /// if the cursor is still inside at the next tick.
        /// </summary>
        private Rectangle _StartupRect;
        /// <summary>
        /// Consecutive startup ticks with the cursor outside _StartupRect; ticks 1 to 3 retry, and
        /// the fourth closes the hint.
        /// </summary>
        private int _StartupHoverTries;

        private Timer _HintStartupTimer;
        private Timer _HintCloseTimer;
        private Timer _HintDelayCloseTimer;
        /// <summary>
        /// Cursor position when the hint was requested or last moved, used to stretch the
        /// availability bounds back to the cursor.
        /// </summary>
        Point _ActiveCursorPosition;
        private EditorHintManager() {
        }
        private void HookContainerEvents() {
            if (_ActiveHintContainer != null) {
                _ActiveHintContainer.HintLocationChanged += new EventHandler(ehHintLocationChanged);
            }
        }

        private void UnhookContainerEvents() {
            if (_ActiveHintContainer != null) {
                _ActiveHintContainer.HintLocationChanged -= new EventHandler(ehHintLocationChanged);
            }
        }

        private bool ShowHintInternal() {
            if (_ActiveHintContainer == null)
                return false;

            // Events are hooked and opacity reset to full only on success, so a hint that fails to
            // show leaves no handler attached.
            bool result = _ActiveHintContainer.ShowHint();
            if (result) {
                HookContainerEvents();
                SetHintOpacity(1.0);
            }
            return result;
        }

        private void ShowHintWithDisplayTimeInteral() {
            if (ShowHintInternal())
                ResetHintDelayCloseTimer();
        }

        /// <summary>
        /// Cursor at (100,100) gives the rectangle (98,98,4,4), covering pixels 98 to 101 on each
        /// axis.
        /// </summary>
        private Rectangle GetScreenCursorBounds() {
            Point point = Cursor.Position;
            point.Offset(-2, -2);
            return new Rectangle(point, new Size(4, 4));
        }

        /// <summary>
        /// Hint at (200,100,50,20) with the cursor extension and the cursor at (190,95) unions to
        /// (190,95,60,25), then Inflate(10,10) gives (180,85,80,45); with no hint bounds, the
        /// cursor square is used without inflation.
        /// </summary>
        private Rectangle GetAvailabilityBounds() {
            Rectangle res = GetHintBounds();
            if (res.IsEmpty)
                return GetScreenCursorBounds();

            Rectangle result = res;

            if (_ActiveHintContainer != null) {
                if (_ActiveHintContainer.ExtendAvailabilityBoundsToCursor) {
                    result = Rectangle.Union(new Rectangle(_ActiveCursorPosition, new Size(1, 1)), result);
                }
                if (_ActiveHintContainer.ExtendAvailabilityBoundsToTarget) {
                    if (!_ActiveHintContainer.HintTargetBounds.IsEmpty) {
                        result = Rectangle.Union(_ActiveHintContainer.HintTargetBounds, result);
                    }
                }
            }

            result.Inflate(10, 10);
            return result;
        }

        private void ResetHintStartupTimer() {
            // Stopping before the restart makes the check wait a full interval from the newly
            // captured rectangle.
            HintStartupTimer.Stop();
            _StartupRect = GetScreenCursorBounds();
            HintStartupTimer.Start();
        }

        private void ResetHintDelayCloseTimer() {
            Timer timer = HintDelayCloseTimer;
            timer.Stop();
            // Interval comes from the container when it supplies one, otherwise 100 ms.
            if (_ActiveHintContainer != null && _ActiveHintContainer.HasDelayIntervalBeforeClose)
                timer.Interval = _ActiveHintContainer.DelayIntervalBeforeClose;
            else
                timer.Interval = 100; // default delay
            timer.Start();
        }

        private void ResetHintCloseTimer() {
            HintCloseTimer.Stop();
            // The rectangle is snapshotted here, so later hint moves have no effect until this is
            // called again; ExtendAvailabilityRect can only widen this snapshot.
            _AvailabilityRect = GetAvailabilityBounds();
            HintCloseTimer.Start();
        }

        private Rectangle GetHintBounds() {
            if (_ActiveHintContainer == null) {
                return Rectangle.Empty;
            }
            return _ActiveHintContainer.HintBounds;
        }

        private double GetHintOpacity() {
            if (_ActiveHintContainer == null) {
                return 0.0;
            }
            return _ActiveHintContainer.HintOpacity;
        }

        private void SetHintOpacity(double value) {
            if (_ActiveHintContainer == null) {
                return;
            }
            _ActiveHintContainer.HintOpacity = value;
        }

        /// <summary>
        /// The three timers are created lazily, disabled, at 100 ms, and each wired to its own tick
        /// handler.
        /// </summary>
        private Timer HintStartupTimer {
            get {
                if (_HintStartupTimer == null) {
                    _HintStartupTimer = new Timer();
                    _HintStartupTimer.Enabled = false;
                    _HintStartupTimer.Interval = 100;
                    _HintStartupTimer.Tick += new EventHandler(HintStartupTimer_Tick);
                }
                return _HintStartupTimer;
            }
        }

        private Timer HintCloseTimer {
            get {
                if (_HintCloseTimer == null) {
                    _HintCloseTimer = new Timer();
                    _HintCloseTimer.Enabled = false;
                    _HintCloseTimer.Interval = 100;
                    _HintCloseTimer.Tick += new EventHandler(HintCloseTimer_Tick);
                }
                return _HintCloseTimer;
            }
        }

        private Timer HintDelayCloseTimer {
            get {
                if (_HintDelayCloseTimer == null) {
                    _HintDelayCloseTimer = new Timer();
                    _HintDelayCloseTimer.Enabled = false;
                    _HintDelayCloseTimer.Interval = 100;
                    _HintDelayCloseTimer.Tick += new EventHandler(HintDelayCloseTimer_Tick);
                }
                return _HintDelayCloseTimer;
            }
        }

        /// <summary>
        /// NewHint always refreshes, and NoEditorHintActive never refreshes while a hint is active.
        /// Otherwise an inactive hint always refreshes, ContainerChanged refreshes on a different
        /// container, and HintTargetChanged refreshes on a different container or target.
        /// </summary>
        private bool NeedRefreshHint(IEditorHintContainer hintContainer, EditorHintShowOptions options) {
            if (options == EditorHintShowOptions.NewHint) {
                return true;
            }
            if (options == EditorHintShowOptions.NoEditorHintActive && HintIsActive) {
                return false;
            }
            if (!HintIsActive) {
                return true;
            }
            if (options == EditorHintShowOptions.ContainerChanged && hintContainer != _ActiveHintContainer) {
                return true;
            }
            if (options == EditorHintShowOptions.HintTargetChanged) {
                if (hintContainer != _ActiveHintContainer || hintContainer.HintTarget != _ActiveHintTarget) {
                    return true;
                }
            }
            return false;
        }

        private void CloseActiveHint() {
            // Unhooking runs first because it needs _ActiveHintContainer, which is cleared below.
            UnhookContainerEvents();
            if (_ActiveHintContainer != null) {
                _ActiveHintContainer.CloseHint();
                _ActiveHintContainer = null;
            }
            if (_ActiveHintTarget != null) {
                _ActiveHintTarget = null;
            }
        }

        /// <summary>
        /// With no container, cursor tracking counts as enabled, so fading applies.
        /// </summary>
        private bool CursorTrackingEnabled => _ActiveHintContainer == null ? true : _ActiveHintContainer.CursorTrackingEnabled;

        private void StopTimers() {
            HintStartupTimer.Stop();
            HintDelayCloseTimer.Stop();
            HintCloseTimer.Stop();
        }

        private void ClearTempData() {
            _StartupHoverTries = 0;
            _AvailabilityRect = Rectangle.Empty;
            _StartupRect = Rectangle.Empty;
        }

        public bool HintIsActive => _ActiveHintContainer == null ? false : _ActiveHintContainer.HintIsActive;

        private void HintStartupTimer_Tick(object sender, EventArgs e) {
            try {
                // The timer works one-shot here; a retry restarts it through
                // ResetHintStartupTimer, which also recaptures the square at the cursor's new
                // position.
                _HintStartupTimer.Enabled = false;
                // An empty rectangle means ClearTempData ran after this tick was queued, so the
                // tick is ignored.
                if (_StartupRect.IsEmpty) { return; }
                if (this._StartupRect.Contains(Cursor.Position)) {
                    _StartupHoverTries = 0;
                    ShowHintWithDisplayTimeInteral();
                }
                else {
                    _StartupHoverTries++;
                    if (_StartupHoverTries <= 3) {
                        ResetHintStartupTimer();
                    }
                    else {
                        CloseHint();
                    }
                }
            }
            catch (Exception exception) {
                Log.SendException(exception);
            }
        }

        private void HintDelayCloseTimer_Tick(object sender, EventArgs e) {
            try {
                // The delay phase ends here and the close phase starts polling with a fresh
                // availability rectangle.
                HintDelayCloseTimer.Stop();
                ResetHintCloseTimer();
            }
            catch (Exception exception) {
                Log.SendException(exception);
            }
        }

        private void HintCloseTimer_Tick(object sender, EventArgs e) {
            try {
                double Opacity = 0;
                Point Cursor = System.Windows.Forms.Cursor.Position;
                // Empty rectangle leaves opacity at 0 and closes at once. Inside the rectangle, or
                // with tracking off, opacity goes back to 1. Outside with tracking on, it drops
                // 0.05 per tick from the current value.
                if (!_AvailabilityRect.IsEmpty) {
                    Opacity = 1;
                    // XAF: 0.05 fixes the issue when hints become invisible before closing 
                    if (!_AvailabilityRect.Contains(Cursor) && CursorTrackingEnabled) 
                        Opacity = GetHintOpacity() - 0.05;
                }
                // The close timer keeps running while opacity stays above 0.1, so a hint the
                // cursor returns to recovers full opacity on the next tick.
                if (Opacity > 0.1)
                    SetHintOpacity(Opacity);
                else {
                    _HintCloseTimer.Enabled = false;
                    CloseHint();
                }
            }
            catch (Exception exception) {
                Log.SendException(exception);
            }
        }

        private void ehHintLocationChanged(object sender, EventArgs e) {
            // A moved hint restarts the delay so that the availability rectangle is recomputed
            // around its new bounds and this cursor position.
            _ActiveCursorPosition = Cursor.Position;
            ResetHintDelayCloseTimer();
        }

        public void ShowHint(IEditorHintContainer hintContainer, EditorHintShowOptions options) {
            // A missing container or target closes any open hint instead of showing one.
            if ((hintContainer == null) || (hintContainer.HintTarget == null)) {
                CloseHint();
                return;
            }
            if (!NeedRefreshHint(hintContainer, options)) {
                return;
            }

            // The previous hint is closed and its timers stopped before the new container is
            // adopted; the new hint appears only after the startup timer confirms the cursor held
            // still.
            CloseHint();

            _ActiveHintContainer = hintContainer;
            _ActiveHintTarget = _ActiveHintContainer.HintTarget;
            _ActiveCursorPosition = Cursor.Position;
            ResetHintStartupTimer();
        }

        /// <summary>
        /// Stops timers and clears the rectangles but leaves the hint open, so it stays until
        /// CloseHint or a new ShowHint.
        /// </summary>
        public void StopHintTracking() {
            StopTimers();
            ClearTempData();
        }

        public void CloseHint() {
            StopHintTracking();
            CloseActiveHint();
        }

        public static EditorHintManager Instance {
            get {
                if (_Instance == null)
                    _Instance = new EditorHintManager();
                return _Instance;
            }
        }

        /// <summary>
        /// Ignored before the close phase has captured a rectangle, while no hint is active, or for
        /// empty bounds; otherwise the union lets the cursor also move over the given area without
        /// fading.
        /// </summary>
        public void ExtendAvailabilityRect(Rectangle bounds) {
            if (_AvailabilityRect.IsEmpty || !this.HintIsActive || bounds.IsEmpty) {
                return;
            }
            _AvailabilityRect = Rectangle.Union(_AvailabilityRect,bounds);
        }
    }
}
