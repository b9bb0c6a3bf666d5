/*
 * Coordinates a delayed, timed message hint and code preview for the selected item of a smart-tag
 * style popup menu. SetSelectedItem hides whatever is showing and restarts a delay timer. When
 * that timer ticks, DisplayHintAndPreview shows the item's preview, takes back its rectangles and
 * legend, then places the hint so it avoids the menu, submenu and preview areas and stays inside
 * the screen's working area. A second timer hides the preview after a fixed time, and the hint
 * closes on its own timer. The _PreparingPreview and _AbortPreview flags let a hide request made
 * while the preview is being built cancel the rest of the display; derived classes supply menu
 * geometry, the preferred hint location and transparency switching.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.UserControls;
using DevExpress.Refactor.Core;

namespace DevExpress.CodeRush.PlugInCore {
    public abstract class BaseHintManager {
        /// <summary>
        /// Intervals are in milliseconds: the first display waits 1000, a changed selection waits
        /// 250, the hint closes after 12 seconds and the preview is hidden after 35 seconds.
        /// </summary>
        const int INT_FirstInterval = 1000;
        const int INT_ReshowInterval = 250;
        const int INT_RefactorHintDisplayTime = 12 * 1000;
        const int INT_RefactorPreviewDisplayTime = 35 * 1000;

        /// <summary>
        /// Only exposed through the read-only Margin property; nothing here changes it.
        /// </summary>
        int _Margin = 10;

        /// <summary>
        /// These are Windows Forms timers, so their Tick handlers run on the UI thread alongside
        /// the menu code.
        /// </summary>
        Timer tmrShowPreviewAndHintDelay = new Timer();
        Timer tmrHidePreview = new Timer();

        ISmartTagItem _SelectedItem;
        MessageHint _Hint;
        SubMenuItem _SelectedSubMenuItem;
        BigHint _BigHint;

        /// <summary>
        /// _PreparingPreview is true only while DisplayPreview runs, _AbortPreview records a hide
        /// request made during that window, and _ShowingPreview becomes true only after a display
        /// that was not aborted.
        /// </summary>
        bool _ShowingPreview;
        bool _PreparingPreview;
        bool _AbortPreview;
        bool _ShowBigHint = true;

        /// <summary>
        /// _BigHint is used only as the key passed to HintIsEnabled, so the user's setting for this
        /// feature and title decides whether any hint appears.
        /// </summary>
        public BaseHintManager() {
            _BigHint = new BigHint();
            _BigHint.Feature = "Refactoring";
            _BigHint.Title = "Context menu hint";
            tmrShowPreviewAndHintDelay.Tick += new EventHandler(tmrShowPreviewAndHintDelayTick);
            tmrHidePreview.Tick += new EventHandler(tmrHidePreviewTick);
        }

        /// <summary>
        /// Only when the preview window overlaps the menu rectangle does this switch the menu to
        /// transparent and straight back to opaque through the derived class.
        /// </summary>
        private void ReshowPopupMenu() {
            if(CodePreviewWindowManager.IntersectsWith(MenuRect)) {
                MakeTransparent();
                MakeOpaque();
            }
        }

        /// <summary>
        /// Dropping the reference makes the Hint property create a fresh hint on next use and makes
        /// HintIsAlive report false.
        /// </summary>
        void ehHintClosed(object sender, EventArgs e) {
            _Hint = null;
        }

        /// <summary>
        /// The timer is stopped first so each StartHintTimer leads to a single display; exceptions
        /// are logged rather than left to escape the timer event.
        /// </summary>
        void tmrShowPreviewAndHintDelayTick(object sender, EventArgs e) {
            try {
                StopHintTimer();
                DisplayHintAndPreview();
            } catch(Exception exc) {
                Log.SendException(exc);
            }
        }

        void tmrHidePreviewTick(object sender, EventArgs e) {
            try {
                StopPreviewTimer();
                HidePreview();
            } catch(Exception exc) {
                Log.SendException(exc);
            }
        }

        protected internal virtual void StartPreviewTimer() {
            StartPreviewTimer(INT_RefactorPreviewDisplayTime);
        }
        /// <summary>
        /// Stopping before setting the interval restarts the countdown, so every call pushes the
        /// hide back by the full interval.
        /// </summary>
        protected internal virtual void StartPreviewTimer(int interval) {
            tmrHidePreview.Stop();
            tmrHidePreview.Interval = interval;
            tmrHidePreview.Start();
        }
        protected internal virtual void StopPreviewTimer() {
            tmrHidePreview.Stop();
        }
        /// <summary>
        /// Each call restarts the delay, so during rapid selection changes only the last selection
        /// gets a hint and preview.
        /// </summary>
        protected internal virtual void StartHintTimer(int interval) {
            tmrShowPreviewAndHintDelay.Stop();
            tmrShowPreviewAndHintDelay.Interval = interval;
            tmrShowPreviewAndHintDelay.Start();
        }
        protected internal virtual void StopHintTimer() {
            tmrShowPreviewAndHintDelay.Stop();
        }
        protected internal abstract int SelectedIndex { get; }
        protected internal abstract int MenuItemHeight { get; }
        protected internal abstract int MenuItemWidth { get; }
        protected internal abstract Rectangle MenuRect { get; }
        protected internal abstract Rectangle SubMenuRect { get; }

        protected virtual MessageHint RequestNewHint() {
            return new MessageHint();
        }
        protected virtual void InitiateHintAndPreviewReshow() {
            InitiateHintAndPreview(INT_ReshowInterval);
        }
        protected virtual void InitiateFirstHintAndPreview() {
            InitiateHintAndPreview(INT_FirstInterval);
        }
        protected virtual void InitiateHintAndPreview(int interval) {
            HideHintAndPreview();
            StartHintTimer(interval);
        }
        /// <summary>
        /// Hint creates the hint on first use; a null legend leaves the previous surface in place,
        /// and BestLayout runs after title, text and surface are set.
        /// </summary>
        protected virtual void PrepareHint(ISmartTagItem item, HintSurface legend) {
            Hint.Title = item.HintCaption;
            Hint.Text = item.HintText;
            Hint.UserGuidePage = string.Empty;
            if(legend != null)
                Hint.HintSurface = legend;
            Hint.BestLayout();
        }
        /// <summary>
        /// Location arrives in screen coordinates and is converted to view client coordinates to
        /// test against the rectangles; for every rectangle containing the point it keeps the
        /// largest distance to a bottom edge and to a right edge. Example: point (100,50) inside a
        /// rectangle with Bottom 80 and Right 300 gives offsets 30 and 200, so the hint moves down
        /// 30 if it still fits on screen.
        /// </summary>
        protected virtual void CorrectHintLocation(Rectangle[] previewRectangles, ref Point location) {
            if(previewRectangles == null || previewRectangles.Length == 0)
                return;
            int verticOffset = 0;
            int horzOffset = 0;
            TextView ActiveView = DevExpress.CodeRush.Core.CodeRush.TextViews.Active;
            if(ActiveView == null)
                return;
            Point viewPoint = ActiveView.ToClientPoint(location);
            bool found = false;
            foreach(Rectangle rect in previewRectangles) {
                if(rect.Contains(viewPoint)) {
                    found = true;
                    int bottomDelta = rect.Bottom - viewPoint.Y;
                    int rightDelta = rect.Right - viewPoint.X;
                    if(bottomDelta > verticOffset)
                        verticOffset = bottomDelta;
                    if(rightDelta > horzOffset)
                        horzOffset = rightDelta;
                }
            }
            if(!found)
                return;
            Screen hintScreen = System.Windows.Forms.Screen.FromPoint(location);
            if(hintScreen == null)
                return;
            int hintHeight = Hint.Height;
            int hintWidth = Hint.Width;
            // Moving down is chosen only when it is the shorter, nonzero shift and fits; otherwise
            // the hint moves right and is pulled back so its right edge meets the working area's
            // right edge.
            if(verticOffset < horzOffset && verticOffset != 0) {
                if(location.Y + hintHeight + verticOffset <= hintScreen.WorkingArea.Bottom) {
                    location = new Point(location.X, location.Y + verticOffset);
                    return;
                }
            }
            int hX = location.X + horzOffset;
            int rightPos = hX + hintWidth;
            if(rightPos > hintScreen.WorkingArea.Right)
                hX = hintScreen.WorkingArea.Right - hintWidth;
            location = new Point(hX, location.Y);
        }

        /// <summary>
        /// Only the right and bottom edges are clamped, against the working area of the screen that
        /// holds the hint's top-left corner.
        /// </summary>
        void CheckIfHintOnScreen(ref Point location) {
            int x = location.X;
            int y = location.Y;
            int hintHeight = Hint.Height;
            int hintWidth = Hint.Width;
            Screen hintScreen = System.Windows.Forms.Screen.FromPoint(location);
            if(hintScreen == null)
                return;
            if(x + hintWidth > hintScreen.WorkingArea.Right)
                x = hintScreen.WorkingArea.Right - hintWidth;
            if(y + hintHeight > hintScreen.WorkingArea.Bottom)
                y = hintScreen.WorkingArea.Bottom - hintHeight;
            location = new Point(x, y);
        }

        protected abstract Point GetBestHintLocation();
        protected abstract void MakeOpaque();
        protected abstract void MakeTransparent();

        /// <summary>
        /// The finally block clears _PreparingPreview even if the preview throws; any
        /// HideHintAndPreview call made while DisplayPreview ran will have set _AbortPreview.
        /// </summary>
        public void DisplayHintAndPreview() {
            _AbortPreview = false;
            _PreparingPreview = true;
            Rectangle[] previewRectangles;
            HintSurface hintLegend;
            try {
                DisplayPreview(out previewRectangles, out hintLegend);
            } finally {
                _PreparingPreview = false;
            }
            // The selection is cleared after hiding so HidePreview can still reach the item, and
            // so a later SetSelectedItem with the same item is not treated as unchanged.
            if(_AbortPreview) {
                HideHintAndPreview();
                _SelectedItem = null;
                _SelectedSubMenuItem = null;
                return;
            }
            DisplayHint(previewRectangles, hintLegend);
            ReshowPopupMenu();
            _ShowingPreview = true;
        }
        public virtual void HideHintAndPreview() {
            // Outside preview preparation this resets the abort flag to false.
            _AbortPreview = _PreparingPreview;
            try {
                HideHint();
                HidePreview();
            } finally {
                _ShowingPreview = false;
            }
        }
        public virtual void DisplayHint() {
            DisplayHint(null, null);
        }
        /// <summary>
        /// A SubMenuItem is replaced by its Provider for caption and text. Nothing happens without
        /// an item, when the hint feature is disabled, or when caption or text is empty; when
        /// ShowBigHint is false the hint is still prepared and its close timer started, but it is
        /// not shown.
        /// </summary>
        public virtual void DisplayHint(Rectangle[] previewRectangles, HintSurface legend) {
            ISmartTagItem item = SelectedItem;
            if(item is SubMenuItem)
                item = ((SubMenuItem)item).Provider;
            if(item == null)
                return;
            if(!DevExpress.CodeRush.Core.CodeRush.BigHint.HintIsEnabled(_BigHint))
                return;
            string title = item.HintCaption;
            if(title == null || title.Length == 0)
                return;
            string text = item.HintText;
            if(text == null || text.Length == 0)
                return;
            PrepareHint(item, legend);
            Point hintLocation = GetHintLocation(previewRectangles);
            if(ShowBigHint)
                Hint.ShowAt(hintLocation);
            Hint.Closed += new EventHandler(ehHintClosed);
            Hint.CloseByTimer(INT_RefactorHintDisplayTime);
        }
        /// <summary>
        /// Placement runs in passes: the derived class's best location is clamped to the screen; if
        /// it overlaps the menu and submenu union it moves 5 pixels to the right of it when there
        /// is room, else to its left; it is clamped again, then CorrectHintLocation moves it off
        /// the preview, menu and submenu rectangles. Example: union Right 400, hint width 200,
        /// working area Right 1000 gives 605 &lt; 1000, so X becomes 405.
        /// </summary>
        public Point GetHintLocation(Rectangle[] previewRectangles) {
            Point location = GetBestHintLocation();
            CheckIfHintOnScreen(ref location);
            Rectangle hintRect = new Rectangle(location, Hint.Size);
            // With no submenu the union is MenuRect with itself, which is just MenuRect.
            Rectangle menuRect = Rectangle.Union(MenuRect, SubMenuRect.IsEmpty ? MenuRect : SubMenuRect);
            if(menuRect.IntersectsWith(hintRect)) {
                if(ScreenHasEnoughSpaceToTheRight(menuRect, hintRect))
                    location.X = menuRect.Right + 5;
                else
                    location.X = menuRect.Location.X - Hint.Size.Width - 5;
            }
            CheckIfHintOnScreen(ref location);
            // Menu and submenu rectangles are converted to view client coordinates so they match
            // the preview rectangles CorrectHintLocation tests against.
            System.Collections.Generic.List<Rectangle> rects = new System.Collections.Generic.List<Rectangle>(previewRectangles ?? new Rectangle[0]);
            TextView activeView = DevExpress.CodeRush.Core.CodeRush.TextViews.Active;
            if(activeView != null) {
                rects.Add(new Rectangle(activeView.ToClientPoint(MenuRect.Location), MenuRect.Size));
                rects.Add(new Rectangle(activeView.ToClientPoint(SubMenuRect.Location), SubMenuRect.Size));
            }
            Rectangle[] correctionRects = rects.ToArray();
            CorrectHintLocation(correctionRects, ref location);
            return location;
        }
        public virtual void HideHint() {
            StopHintTimer();
            if(_Hint != null) {
                // With a window handle the close is queued through BeginInvoke; CloseHint then
                // rechecks _Hint, since ehHintClosed may have cleared it before the queued call
                // runs.
                if(_Hint.IsHandleCreated)
                    _Hint.BeginInvoke(new CloseHintHandler(CloseHint));
                else
                    _Hint.Close();
            }
        }

        /// <summary>
        /// Uses the screen under the menu's top-left corner and requires the hint plus a 5-pixel
        /// gap to end strictly before the working area's right edge.
        /// </summary>
        bool ScreenHasEnoughSpaceToTheRight(Rectangle menuRect, Rectangle hintRect) {
            int pos = hintRect.Width;
            Screen screen = System.Windows.Forms.Screen.FromPoint(menuRect.Location);
            if(screen == null)
                return false;
            return menuRect.Right + pos + 5 < screen.WorkingArea.Right;
        }

        delegate void CloseHintHandler();
        private void CloseHint() {
            if(_Hint != null)
                _Hint.Close();
        }

        /// <summary>
        /// With no selected item nothing is shown and the hide timer is not started.
        /// </summary>
        public virtual void DisplayPreview() {
            if(_SelectedItem == null)
                return;
            _SelectedItem.ShowPreview(MenuRect);
            StartPreviewTimer(INT_RefactorPreviewDisplayTime);
        }
        public virtual void DisplayPreview(out Rectangle[] previewRectangles, out HintSurface hintLegend) {
            previewRectangles = null;
            hintLegend = null;
            if(_SelectedItem == null)
                return;
            _SelectedItem.ShowPreview(MenuRect, out previewRectangles, out hintLegend);
            StartPreviewTimer(INT_RefactorPreviewDisplayTime);
        }
        public virtual void HidePreview() {
            StopPreviewTimer();
            if(_SelectedItem != null)
                _SelectedItem.HidePreview(MenuRect);
        }
        public void ClearSelectedItem() {
            SetSelectedItem((ISmartTagItem)null);
        }
        public void SetSelectedItem(ISmartTagItem item) {
            SetSelectedItem(item, null);
        }
        public void SetSelectedItem(ISmartTagItem item, SubMenuItem subMenuItem) {
            // An unchanged item and submenu pair returns early so the timers are not restarted.
            if(_SelectedItem == item && _SelectedSubMenuItem == subMenuItem)
                return;
            try {
                if(item == null && subMenuItem == null) {
                    HideHintAndPreview();
                    return;
                }
                InitiateHintAndPreviewReshow();
            }
            finally {
                // A clear arriving while a preview is being prepared leaves the fields untouched;
                // DisplayHintAndPreview then sees the abort, hides the preview through the
                // still-stored item and clears the fields itself.
                if(!_PreparingPreview || item != null || subMenuItem != null) {
                    _SelectedItem = item;
                    _SelectedSubMenuItem = subMenuItem;
                }
            }
        }

        public int Margin {
            get { return _Margin; }
        }
        public ISmartTagItem SelectedItem {
            get { return _SelectedItem; }
        }
        public SubMenuItem SelectedSubMenuItem {
            get { return _SelectedSubMenuItem; }
        }
        /// <summary>
        /// Reading Hint creates one through the overridable RequestNewHint; the setter replaces the
        /// reference without closing the previous hint.
        /// </summary>
        public MessageHint Hint {
            get {
                if(_Hint == null)
                    _Hint = RequestNewHint();
                return _Hint;
            }
            set { _Hint = value; }
        }
        /// <summary>
        /// Use this to test for a hint without creating one, since reading Hint always produces an
        /// instance.
        /// </summary>
        public bool HintIsAlive {
            get { return _Hint != null; }
        }
        public bool ShowingPreview {
            get { return _ShowingPreview; }
        }
        public bool ShowBigHint {
            get { return _ShowBigHint; }
            set { _ShowBigHint = value; }
        }
    }
}
