/*
 * Manages the hint windows shown over the active editor view: one shortcuts hint, one
 * solution-process hint, a big-feedback window, a tooltip window, and a list of other hint forms
 * stacked along the view's right edge. A shortcut-hint request is stored under a lock and shown on
 * a 100 ms WinForms timer tick, so a burst of requests ends in one display of the latest.
 * SetHintsLocation recomputes the stack whenever a hint is added, removed, moved, resized or
 * shown, and on IDE window, output pane and quick-find events. A flag stops the Move and Resize
 * events raised by that layout from starting it again. Tooltips use a show-delay timer followed by
 * an auto-pop timer, and editor hints are handed to EditorHintManager and closed on scroll,
 * mouse-down, menu and resize events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using EnvDTE;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Core;
using DevExpress.CodeRush.Win32;
using DevExpress.CodeRush.Win32.Structs;
using DevExpress.ZenmeRix.Localization;

namespace DevExpress.CodeRush.Core
{
    public sealed class HintServices : Service, IHintingEngine
    {
        #region Static Fields
        /// <summary>
        /// Process-wide engine instance; the setter refuses to replace a non-null instance with
        /// another non-null one.
        /// </summary>
        private static IHintingEngine _Engine;
        #endregion
        #region Constants
        private const string STR_HintingName = "Hinting";
        /// <summary>
        /// Options storage path for the per-hint "Suppress" flags read by IsHintSuppressed and
        /// written by SuppressFutureShortcutsHintAppearances.
        /// </summary>
        private const string STR_HintingShortcuts = "Hinting\\Shortcut Hints";
        #endregion
        #region Fields
        /// <summary>
        /// The single solution-process hint; ShowSolutionProcessHint replaces it,
        /// HideSolutionProcessHint clears it, and it is never part of the _Hints stack.
        /// </summary>
        internal HintWindowBase _FrmSolutionProcessHint;
        /// <summary>
        /// A shortcuts hint that ShowShortcutsHint refuses to display; it is cleared by
        /// ResetHiddenShortcutsHint and each time a new shortcuts hint form is built.
        /// </summary>
        internal ShortcutsHint _HiddenShortcutsHint;
        private FrmShortcutsHint _FrmShortcutsHint;
        private System.Windows.Forms.Timer _ShortcutsHintShowTimer;
        /// <summary>
        /// Latest pending display request; each call overwrites it, and it is read and written only
        /// while holding _ShortcutHintDisplayRequestSync.
        /// </summary>
        private ShortcutHintDisplayInfo _ShortcutHintDisplayRequest;
        private object _ShortcutHintDisplayRequestSync;
        /// <summary>
        /// A form placed first at the top-right corner, ahead of every other top-arranged hint;
        /// RemoveHint clears it when that form is removed.
        /// </summary>
        private HintWindowBase _AlwaysOnTop = null;
        /// <summary>
        /// Every stacked hint form. AddHint inserts at the front and the FrmShortcutsHint setter
        /// appends at the end, so the order is newest first with the shortcuts hint last.
        /// </summary>
        private List<Form> _Hints = null;
        private FrmBigFeedback _FrmBigFeedback;
        private FrmTooltipWindow _FrmTooltipWindow;
        private System.Windows.Forms.Timer _TooltipShowTimer;
        private System.Windows.Forms.Timer _TooltipHideTimer;
        private Control _LastTooltipControlUnderMouse;
        private ITooltipProvider _LastITooltipProvider;
        /// <summary>
        /// Context captured at initialization; ShowBigFeedback posts its window creation to it, so
        /// it must be set before that call.
        /// </summary>
        private SynchronizationContext _Context = null;
        /// <summary>
        /// True only while SetHintsLocation runs, so the hint Move/Resize/VisibleChanged handlers
        /// ignore the events that layout itself raises.
        /// </summary>
        private bool _FormUpdateHintsPosition;
        /// <summary>
        /// Created lazily by the Appearance getter.
        /// </summary>
        private HintAppearance _Appearance;
        #endregion

        /// <summary>
        /// Snapshot of one ShowShortcutsHint call's arguments, kept until the timer tick applies
        /// them to a new form.
        /// </summary>
        private class ShortcutHintDisplayInfo
        {
            /// <summary>
            /// A null string means the form keeps its own default for that text;
            /// ShowShortcutHintInternal only copies non-null values.
            /// </summary>
            internal ShortcutHintDisplayInfo(ShortcutsHint shortcutsHint, bool forceDisplay, bool designTime, string key, string behavior, string undefinedText, string orText)
            {
                this.ShortcutsHint = shortcutsHint;
                this.ForceDisplay = forceDisplay;
                this.DesignTime = designTime;
                this.Key = key;
                this.Behavior = behavior;
                this.UndefinedText = undefinedText;
                this.OrText = orText;
            }
            internal ShortcutsHint ShortcutsHint { get; private set; }
            internal bool ForceDisplay { get; private set; }
            internal bool DesignTime { get; private set; }
            internal string Key { get; private set; }
            internal string Behavior { get; private set; }
            internal string UndefinedText { get; private set; }
            internal string OrText { get; private set; }
        }

        #region constructor
        /// <summary>
        /// Only the shortcuts timer gets a fixed interval here; the tooltip timers take their
        /// intervals from the hint settings each time they are started.
        /// </summary>
        internal HintServices()
        {
            this._TooltipShowTimer = new System.Windows.Forms.Timer();
            this._TooltipShowTimer.Tick += new EventHandler(ShowTooltipTimer_Tick);
            this._TooltipHideTimer = new System.Windows.Forms.Timer();
            this._TooltipHideTimer.Tick += new EventHandler(HideTooltipTimer_Tick);
            
            this._ShortcutHintDisplayRequestSync = new object();
            this._ShortcutsHintShowTimer = new System.Windows.Forms.Timer();
            this._ShortcutsHintShowTimer.Enabled = false;
            this._ShortcutsHintShowTimer.Interval = 100;
            this._ShortcutsHintShowTimer.Tick += new EventHandler(this.ShortcutsHintShowTimer_Tick);

            this._Hints = new List<Form>();
        }
        /// <summary>
        /// Replaces any pending request but starts the timer only if it is idle, so the 100 ms
        /// delay counts from the first call of a burst and the tick shows the last request stored.
        /// </summary>
        private void RequestShortcutsHintShow(ShortcutHintDisplayInfo info)
        {
            if(info == null)
                return;
            lock (this._ShortcutHintDisplayRequestSync)
            {
                this._ShortcutHintDisplayRequest = info;
                if (!this._ShortcutsHintShowTimer.Enabled)
                    this._ShortcutsHintShowTimer.Start();
            }
        }
        /// <summary>
        /// Runs on each timer tick; disabling the timer first makes it one-shot until the next
        /// request starts it again.
        /// </summary>
        private void ShowShortcutHintInternal()
        {
            lock (this._ShortcutHintDisplayRequestSync)
            {
                this._ShortcutsHintShowTimer.Enabled = false;
                if (this._ShortcutHintDisplayRequest == null)
                    return;
                // The animation speed is taken from current settings at display time, not at
                // request time.
                this._ShortcutHintDisplayRequest.ShortcutsHint.AnimationSpeed = CodeRush.Hints.Settings.ShortcustHintAnimationSpeed;
                try
                {
                    // Clearing the hidden hint here means a hint hidden earlier can be shown again
                    // once any shortcuts hint is displayed.
                    this._HiddenShortcutsHint = null;
                    if (this.FrmShortcutsHint != null)
                        this.FrmShortcutsHint.Close();
                    // A fresh form is built for every display; the property setter drops the old
                    // form from _Hints and appends the new one.
                    this.FrmShortcutsHint = new FrmShortcutsHint();
                    this.FrmShortcutsHint.ShortcutsHint = this._ShortcutHintDisplayRequest.ShortcutsHint;
                    this.FrmShortcutsHint.DesignTime = this._ShortcutHintDisplayRequest.DesignTime;
                    if (this._ShortcutHintDisplayRequest.UndefinedText != null)
                        this.FrmShortcutsHint.UndefinedText = this._ShortcutHintDisplayRequest.UndefinedText;
                    if (this._ShortcutHintDisplayRequest.OrText != null)
                        this.FrmShortcutsHint.OrText = this._ShortcutHintDisplayRequest.OrText;
                    if (this._ShortcutHintDisplayRequest.Key != null)
                        this.FrmShortcutsHint.Key = this._ShortcutHintDisplayRequest.Key;
                    if (this._ShortcutHintDisplayRequest.Behavior != null)
                        this.FrmShortcutsHint.Behavior = this._ShortcutHintDisplayRequest.Behavior;
                    // These handlers let the service supply the slide start point and keep
                    // bottom-arranged hints attached to the form while it slides.
                    this.FrmShortcutsHint.LocationInternalChanged += new LocationInternalChangedEventHandler(FrmShortcutsHint_LocationInternalChanged);
                    this.FrmShortcutsHint.SlideStepDone += new SlideStepDoneEventHandler(FrmShortcutsHint_SlideStepDone);
                    this.FrmShortcutsHint.Show();
                    EventNexus.OnShortcutsHintShow();
                }catch(Exception ex)
                {
                    // Failures are logged and swallowed so an exception never escapes the timer
                    // tick.
                    Log.SendException(ex);
                }
            }
        }
        private void ShortcutsHintShowTimer_Tick(object sender, EventArgs e)
        {
            ShowShortcutHintInternal();
        }

        #endregion
        #region IService methods
        /// <summary>
        /// Events are subscribed before base initialization; when the current thread has no
        /// synchronization context, a plain SynchronizationContext is used, whose Post runs
        /// callbacks on a thread-pool thread.
        /// </summary>
        protected internal override void InitializeService(InitializeCause cause)
        {
            HandleEvents();

            base.InitializeService (cause);
            this._Context = SynchronizationContext.Current;
            if(this._Context == null)
                this._Context = new SynchronizationContext();
        }

        /// <summary>
        /// Stops any pending shortcut-hint display, drops the queued request and detaches the IDE
        /// event handlers.
        /// </summary>
        protected internal override void FinalizeService(FinalizeCause cause)
        {
            this._ShortcutsHintShowTimer.Stop();
            this._ShortcutsHintShowTimer = null;
            this._ShortcutHintDisplayRequestSync = null;
            this._ShortcutHintDisplayRequest = null;
            UnHandleEvents();
        }
        private void HandleEvents()
        {
            EventNexus.WindowMoved += new WindowMovedHandler(EventNexus_WindowMoved);
            EventNexus.OutputWindowPaneUpdated += new OutputWindowPaneHandler(EventNexus_OutputWindowPaneUpdated);
            EventNexus.EditorMouseDown += new EditorMouseEventHandler(EventNexus_EditorMouseDown);
            EventNexus.EditorScrolled += new EditorScrolledEventHandler(EventNexus_EditorScrolled);
            EventNexus.MenuActivated += new DefaultHandler(EventNexus_MenuActivated);
            EventNexus.EditorSizeChanged += new EditorEventHandler(EventNexus_EditorSizeChanged);
            EventNexus.MSPPTQuickFindUpdated += new MSPPTQuickFindUpdatedEventHandler(HandleQuickFindUpdated);
        }
        /// <summary>
        /// Removal works with new delegate instances because delegates compare equal by target and
        /// method.
        /// </summary>
        private void UnHandleEvents()
        {
            EventNexus.WindowMoved -= new WindowMovedHandler(EventNexus_WindowMoved);
            EventNexus.OutputWindowPaneUpdated -= new OutputWindowPaneHandler(EventNexus_OutputWindowPaneUpdated);
            EventNexus.EditorMouseDown -= new EditorMouseEventHandler(EventNexus_EditorMouseDown);
            EventNexus.EditorScrolled -= new EditorScrolledEventHandler(EventNexus_EditorScrolled);
            EventNexus.MenuActivated -= new DefaultHandler(EventNexus_MenuActivated);
            EventNexus.EditorSizeChanged -= new EditorEventHandler(EventNexus_EditorSizeChanged);
            EventNexus.MSPPTQuickFindUpdated -= new MSPPTQuickFindUpdatedEventHandler(HandleQuickFindUpdated);
        }

        /// <summary>
        /// One-shot: disables itself, does nothing if the mouse has left every control or no
        /// provider is set, and otherwise shows the tooltip and arms the hide timer with the
        /// auto-pop delay.
        /// </summary>
        private void ShowTooltipTimer_Tick(object sender, EventArgs e)
        {
            _TooltipShowTimer.Enabled = false;
            if (_LastTooltipControlUnderMouse == null)
                return;
            if (_LastITooltipProvider == null)
                return;
            _LastITooltipProvider.ShowToolTip(_LastTooltipControlUnderMouse);
            _TooltipHideTimer.Interval = CodeRush.Hints.Settings.ToolTipAutoPopDelay;
            _TooltipHideTimer.Enabled = true;
        }

        /// <summary>
        /// One-shot auto-pop: the tooltip closes once the delay set in ShowTooltipTimer_Tick
        /// elapses.
        /// </summary>
        private void HideTooltipTimer_Tick(object sender, EventArgs e)
        {
            _TooltipHideTimer.Enabled = false;
            HideTooltip();
        }

        /// <summary>
        /// Insertion sort into descending width order; a hint goes before the first strictly
        /// narrower entry, so equal widths keep their list order. Widths 100, 200, 100 give [100],
        /// then [200, 100], then [200, 100, 100].
        /// </summary>
        private List<Form> GetHintsSortedByWidth()
        {
            List<Form> result = new List<Form>();
            foreach (Form Hint in this._Hints)
            {
                int Index = -1;
                for (int i = 0; i < result.Count; i++)
                {
                    if (Hint.Width > result[i].Width)
                    {
                        Index = i;
                        break;
                    }
                }
                if (Index < 0)
                    result.Add(Hint);
                else
                    result.Insert(Index, Hint);
            }
            return result;
        }

        /// <summary>
        /// Hints go in the top stack unless they are the shortcuts hint, an action window hint, or
        /// declare a Bottom vertical arrangement.
        /// </summary>
        private bool ArrangeToTop(Form hint)
        {
            return !(hint is FrmShortcutsHint) &&
                   !(hint is ActionWindowHint) &&
                   !(hint is IHasArrangeInstructions && ((IHasArrangeInstructions)hint).VerticalArrangement == VerticalArrangement.Bottom);
        }

        private void HandleQuickFindUpdated()
        {
            UpdateHintsPosition();
        }

        /// <summary>
        /// Lays out two stacks at the view's right edge: top hints grow downward from the top text
        /// line, and bottom hints grow upward from the view bottom, or from the shortcuts hint when
        /// one is shown.
        /// </summary>
        private void SetHintsLocation()
        {
            TextView TextView = CodeRush.TextViews.Active;
            if (TextView == null)
                return;
            Point TopLineTopLeft = TextView.GetScreenPoint(TextView.TopLine, 1);
            Rectangle TextViewBounds = TextView.ToScreenRect(TextView.Bounds);
            // Rectangle.Top equals Rectangle.Y, so this Y reduces to the screen Y of the view's
            // top line.
            Point TopPoint = new Point(TextViewBounds.Right, TextViewBounds.Top + TopLineTopLeft.Y - TextViewBounds.Y);
            Point BottomPoint = new Point(TextViewBounds.Right, TextViewBounds.Bottom);
            // The shortcuts hint is placed first, and its top-right corner becomes the base of the
            // bottom stack so other bottom hints sit above it.
            if (FrmShortcutsHint != null)
            {
                bool InvertSlide;
                FrmShortcutsHint.Location = FrmShortcutsHint.CalculateLocation(GetTotalBounds(), out InvertSlide);
                BottomPoint.X = FrmShortcutsHint.Left + FrmShortcutsHint.Width;
                BottomPoint.Y = FrmShortcutsHint.Top;
            }
            // The always-on-top form takes the first slot even when it is not in _Hints. At Y 100
            // with height 30, the next top hint starts at 130.
            if (_AlwaysOnTop != null && _AlwaysOnTop.Visible)
            {
                _AlwaysOnTop.Left = TopPoint.X - _AlwaysOnTop.Width;
                _AlwaysOnTop.Top = TopPoint.Y;
                TopPoint.Y += _AlwaysOnTop.Height;
            }
            // An active quick-find box moves the remaining top hints below its rectangle.
            if (CodeRush.ThirdPartyExtensions.IsQuickFindActive)
                TopPoint.Y = CodeRush.ThirdPartyExtensions.Analyzer.QuickFindRect.Bottom;

            // Invisible hints are skipped and take no space; each placed hint is right-aligned to
            // the stack's X.
            foreach (Form CurrentHint in this._Hints)
            {
                if (CurrentHint.Visible &&
                    CurrentHint != _AlwaysOnTop)
                {
                    if (ArrangeToTop(CurrentHint))
                    {
                        CurrentHint.Left = TopPoint.X - CurrentHint.Width;
                        CurrentHint.Top = TopPoint.Y;
                        TopPoint.Y += CurrentHint.Height;
                    }
                    else
                        if (CurrentHint != FrmShortcutsHint)
                        {
                            // Moving up before placing stacks bottom hints upward: with
                            // BottomPoint.Y 500, a 40-high hint gets top 460 and a following
                            // 30-high hint 430.
                            BottomPoint.Y -= CurrentHint.Height;
                            CurrentHint.Left = BottomPoint.X - CurrentHint.Width;
                            CurrentHint.Top = BottomPoint.Y;
                        }
                }
            }
        }
        /// <summary>
        /// The flag is reset in finally so a failing layout cannot leave move and resize events
        /// ignored.
        /// </summary>
        private void UpdateHintsPosition()
        {
            try
            {
                this._FormUpdateHintsPosition = true;
                this.SetHintsLocation();
            }
            finally
            {
                this._FormUpdateHintsPosition = false;
            }
        }
        /// <summary>
        /// Keeps bottom-arranged hints attached to the shortcuts hint while it slides, walking
        /// _Hints from the end and placing each one right-aligned to the shortcuts hint relative to
        /// the next entry: above it when sliding up, below its bottom when sliding down.
        /// </summary>
        private void FrmShortcutsHint_SlideStepDone(object sender, SlideStepDoneEventArgs ea)
        {
            if (sender != this.FrmShortcutsHint)
                return;
            for (int i = _Hints.Count - 1; i >= 0; i--)
            {
                Form CurrentHint = _Hints[i];
                if (!ArrangeToTop(CurrentHint) && CurrentHint != null && CurrentHint != FrmShortcutsHint)
                {
                    Point HintRightTop = new Point(this.FrmShortcutsHint.Right - CurrentHint.Width, _Hints[i + 1].Top - CurrentHint.Height);
                    if (ea.SlideType == SlideType.SlideDown)
                        HintRightTop.Y = _Hints[i + 1].Bottom;
                    // Assigning only on change avoids relocating a hint that is already in place.
                    if (CurrentHint.Location != HintRightTop)
                        CurrentHint.Location = HintRightTop;
                }
            }
        }
        /// <summary>
        /// Point.Empty means no position. Otherwise the result is the top-left from the shortcuts
        /// hint's CalculateLocation, shifted right by the total width. The shortcuts hint form must
        /// exist.
        /// </summary>
        private Point GetTopRight(out bool invertSlide)
        {
            invertSlide = false;
            if (_Hints.Count < 1)
                return Point.Empty;
            Rectangle TotalBounds = GetTotalBounds();
            if (TotalBounds == Rectangle.Empty)
                return Point.Empty;
            Point StartLocation = FrmShortcutsHint.CalculateLocation(TotalBounds, out invertSlide);
            if (StartLocation == Point.Empty)
                return Point.Empty;
            return new Point(StartLocation.X + TotalBounds.Width, StartLocation.Y);
        }
        /// <summary>
        /// Overrides the shortcuts hint's location only when a top-right point was found; otherwise
        /// Handled stays false and the form keeps its own placement.
        /// </summary>
        private void FrmShortcutsHint_LocationInternalChanged(object sender, GetLocationEventArgs ea)
        {
            Form SenderForm = sender as Form;
            bool InvertSlide;
            Point TopRightPoint = GetTopRight(out InvertSlide);
            if (SenderForm == null || TopRightPoint == Point.Empty)
                return;
            ea.Location = GetStartSlideLocation(SenderForm, TopRightPoint, InvertSlide);
            ea.InvertSlide = InvertSlide;
            ea.Handled = true;
        }
        /// <summary>
        /// Inverted slides end with the form's bottom at topRight.Y. Otherwise the start is lowered
        /// by the height of every form in _Hints, the shortcuts hint included: topRight (800, 100)
        /// with heights 40 and 60 gives Y 200.
        /// </summary>
        private Point GetStartSlideLocation(Form senderForm, Point topRight, bool invertSlide)
        {
            if (invertSlide)
                return new Point(topRight.X - FrmShortcutsHint.Width, topRight.Y - FrmShortcutsHint.Height);
            Point Result = new Point(topRight.X - FrmShortcutsHint.Width, topRight.Y);
            foreach (Form Hint in _Hints)
                Result.Y += Hint.Height;
            return Result;
        }

        /// <summary>
        /// Only size is accumulated and location stays (0, 0): heights of shortcuts and action
        /// window hints are summed and the widest width is kept. Widths 300/200 and heights 50/40
        /// give 300 by 90, and no such hints gives Rectangle.Empty.
        /// </summary>
        private Rectangle GetTotalBounds()
        {
            Rectangle Result = Rectangle.Empty;
            foreach (Form CurrentHint in this._Hints)
            {
                if (CurrentHint is FrmShortcutsHint || CurrentHint is ActionWindowHint)
                {
                    Result.Height += CurrentHint.Height;
                    if (Result.Width < CurrentHint.Width)
                        Result.Width = CurrentHint.Width;
                }
            }
            return Result;
        }

        /// <summary>
        /// Marks a hint so ShowShortcutsHint skips it until it is reset.
        /// </summary>
        internal void SetHiddenShortcutsHint(ShortcutsHint hint)
        {
            _HiddenShortcutsHint = hint;
        }
        #endregion
        #region IHintingEngine members
        protected internal override string Name { get { return STR_HintingName; } }
        #endregion
        #region static
        /// <summary>
        /// The getter never assigns _Engine itself; when unset it asks the loader to demand the
        /// service, logs when bit 0 of the result is set, and returns whatever the setter has
        /// stored, which may be null.
        /// </summary>
        internal static IHintingEngine Engine
        {
            get
            {
                if (_Engine == null)
                {
                    DemandResult Result = CodeRush.LoaderEngine.DemandService(STR_HintingName);
                    if (((int)Result & 1) == 1)
                        Log.SendErrorWithStackTrace("Attempt to demand HintingServices has failed.");
                }

                return _Engine;
            }
            set
            {
                // Assigning null is always allowed, and a value can be set only while none is
                // stored.
                if (_Engine != null && value != null)
                    throw new InvalidOperationException("HintingServices.Engine is already set.");
                _Engine = value;
            }
        }
        #endregion
        #region public interface IHintingEngine
        /// <summary>
        /// Returns the shortcuts that can be displayed in the shortcuts hint.
        /// </summary>
        public ShortcutsHintRows GetAvailableShortcuts()
        {
            // Handlers of the GetAvailableShortcuts event fill the rows through the event
            // arguments.
            ShortcutsHintRows ShortcutsHints = new ShortcutsHintRows();
            GetAvailableShortcutsEventArgs ea = new GetAvailableShortcutsEventArgs(ShortcutsHints);
            EventNexus.OnGetAvailableShortcuts(ea);
            return ea.AvailableShortcuts;
        }
        /// <summary>
        /// Closes the shortcuts hint.
        /// </summary>
        public void HideShortcutsHint(bool slideDown)
        {
            this.HideShortcutsHint(null, slideDown);
        }
        /// <summary>
        /// Closes the shortcuts hint.
        /// </summary>
        public void HideShortcutsHint(ShortcutsHint shortcutsHint)
        {
            this.HideShortcutsHint(shortcutsHint, false);
        }
        /// <summary>
        /// Closes the shortcuts hint.
        /// </summary>
        public void HideShortcutsHint(ShortcutsHint shortcutsHint, bool slideDown)
        {
            // A null argument matches whatever hint is shown, and a non-null one must be the
            // displayed hint. slideDown uses the animated hide instead of Close. Clearing the
            // property removes the form from _Hints before the relayout.
            if (this.FrmShortcutsHint == null)
                return;
            if (shortcutsHint != null && this.FrmShortcutsHint.ShortcutsHint != shortcutsHint)
                return;
            if (slideDown == false)
                this.FrmShortcutsHint.Close();
            else
                this.FrmShortcutsHint.SlideDownHide();
            this.FrmShortcutsHint = null;
            UpdateHintsPosition();
            EventNexus.OnShortcutsHintHide();
        }
        /// <summary>
        /// Closes the shortcuts hint.
        /// </summary>
        public void HideShortcutsHint()
        {
            this.HideShortcutsHint(false);
        }
        /// <summary>
        /// A null argument hides any current hint; the field is cleared in finally even if Hide
        /// throws.
        /// </summary>
        public void HideSolutionProcessHint(HintWindowBase hint)
        {
            if (_FrmSolutionProcessHint == null)
                return;
            if (hint != null && _FrmSolutionProcessHint != hint)
                return;
            try
            {
                _FrmSolutionProcessHint.Hide();
            }
            finally
            {
                _FrmSolutionProcessHint = null;
            }
        }
        /// <summary>
        /// Closes the ToolTip if one is open.
        /// </summary>
        public void HideTooltip()
        {
            // The window is disposed rather than hidden, so each ShowTooltip builds a new one.
            if (_FrmTooltipWindow != null)
            {
                _FrmTooltipWindow.Dispose();
                _FrmTooltipWindow = null;
            }
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool IsHintSuppressed(string storageKey)
        {
            // Storage is opened and disposed per call; keys never written read as false, meaning
            // not suppressed.
            using (DecoupledStorage Storage = CodeRush.Options.GetStorage(HintServices.STR_HintingShortcuts))
            {
                return Storage.ReadBoolean("Suppress", storageKey, false);
            }
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool IsHintSuppressed(ShortcutsHint shortcutsHint)
        {
            // The hint must be non-null because its storage key is read directly.
            return this.IsHintSuppressed(shortcutsHint.StorageKey);
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool IsHintHidden(ShortcutsHint shortcutsHint)
        {
            return this._HiddenShortcutsHint == shortcutsHint;
        }
        /// <summary>
        /// Indicates whether or not the shortcuts hint is currently visible.
        /// </summary>
        public bool IsShortcutsHintVisible(ShortcutsHint shortcutsHint)
        {
            // Compares by reference with the hint object held by the current form.
            return shortcutsHint != null && this.FrmShortcutsHint != null && (shortcutsHint == this.FrmShortcutsHint.ShortcutsHint);
        }
        public bool IsSolutionProcessHintVisible(HintWindowBase hint)
        {
            // Null is never reported as visible.
            return hint != null && hint == _FrmSolutionProcessHint;
        }
        /// <summary>
        /// Refresh the shortcuts hint.
        /// </summary>
        public void RefreshForm()
        {
            if (this.FrmShortcutsHint != null)
                this.FrmShortcutsHint.RefreshForm();
        }
        public void RefreshSolutionForm()
        {
            if (_FrmSolutionProcessHint != null)
                _FrmSolutionProcessHint.Invalidate();
        }
        /// <summary>
        /// Indicates if the shortcuts hint has the VStudio focus.
        /// </summary>
        public bool ShortcutsHintIsFocused
        {
            get
            {
                if (_FrmShortcutsHint == null)
                    return false;
                return _FrmShortcutsHint.ContainsFocus;
            }
        }
        #endregion

        /// <summary>
        /// Move, resize and visibility handlers share one rule: ignore events raised during layout,
        /// and relayout on any other change.
        /// </summary>
        private void ehHintMove(object sender, EventArgs e)
        {
            if (this._FormUpdateHintsPosition)
                return;
            UpdateHintsPosition();
        }

        private void ehHintResize(object sender, EventArgs e)
        {
            if (this._FormUpdateHintsPosition)
                return;
            UpdateHintsPosition();
        }

        private void ehHintVisibleChanged(object sender, EventArgs e)
        {
            if (this._FormUpdateHintsPosition)
                return;
            UpdateHintsPosition();
        }

        /// <summary>
        /// Shortcuts and action window hints are moved through slide and location events instead,
        /// so their moves do not trigger a relayout.
        /// </summary>
        private bool CanSubscribeLocationEvents(Form hint)
        {
            return hint != null && !(hint is FrmShortcutsHint || hint is ActionWindowHint);
        }

        /// <summary>
        /// Duplicates are ignored. Inserting at the front lays out newer hints first: adding A then
        /// B gives [B, A], so B sits nearest the top point.
        /// </summary>
        private void AddHint(Form hint)
        {
            if (_Hints.Contains(hint))
                return;
            _Hints.Insert(0, hint);
            if (CanSubscribeLocationEvents(hint))
            {
                hint.Move += new EventHandler(ehHintMove);
                hint.Resize += new EventHandler(ehHintResize);
                hint.VisibleChanged += new EventHandler(ehHintVisibleChanged);
            }
            UpdateHintsPosition();
        }
        /// <summary>
        /// The hint is added before it is shown, so the VisibleChanged raised by Show triggers a
        /// relayout that includes it.
        /// </summary>
        public void ShowHint(HintWindowBase hint)
        {
            if (hint == null)
                return;
            AddHint(hint);
            hint.Show();
        }
        /// <summary>
        /// Handlers are removed even for forms that never subscribed, which leaves their handler
        /// lists unchanged.
        /// </summary>
        private void RemoveHint(Form hint)
        {
            if (!_Hints.Contains(hint))
                return;
            _Hints.Remove(hint);
            hint.Move -= new EventHandler(ehHintMove);
            hint.Resize -= new EventHandler(ehHintResize);
            hint.VisibleChanged -= new EventHandler(ehHintVisibleChanged);
            if (hint == _AlwaysOnTop)
                _AlwaysOnTop = null;
            UpdateHintsPosition();
        }

        /// <summary>
        /// The hint must be non-null; it leaves the stack and loses its handlers before Hide, so
        /// hiding causes no further relayout.
        /// </summary>
        public void HideHint(HintWindowBase hint)
        {
            RemoveHint(hint);
            hint.Hide();
        }

        /// <summary>
        /// Returns early when big feedback is disabled or no text view is active.
        /// </summary>
        public void ShowBigFeedback(string message)
        {
            if (!DevExpress.CodeRush.Core.CodeRush.Hints.Settings.BigFeedbackEnabled)
                return;
            TextView TextView = CodeRush.TextViews.Active;
            if (TextView == null)
                return;
            ShowBigFeedback(TextView.ScreenBounds, message);
        }

        /// <summary>
        /// Converts the window's client-area top-left to screen coordinates and pairs it with the
        /// client size.
        /// </summary>
        public void ShowBigFeedback(HWND hWND, string message)
        {
            if (hWND.IsEmpty)
                return;
            Point Point = (Point)hWND.ClientRect.TopLeft;
            Point = (Point)NativeMethods.ClientToScreen(hWND, (POINT)Point);
            Rectangle Bounds = new Rectangle(Point, (Size)hWND.ClientRect.Size);
            ShowBigFeedback(Bounds, message);
        }
        /// <summary>
        /// Window creation is posted to the captured context; the previous window is disposed
        /// first, so at most one exists.
        /// </summary>
        public void ShowBigFeedback(Rectangle bounds, string message)
        {
            if (!DevExpress.CodeRush.Core.CodeRush.Hints.Settings.BigFeedbackEnabled)
                return;
            _Context.Post(delegate(object state)
                {
                    if (_FrmBigFeedback != null)
                        _FrmBigFeedback.Dispose();
                    _FrmBigFeedback = new FrmBigFeedback();
                    _FrmBigFeedback.Text = message;
                    _FrmBigFeedback.TargetWindowRectangle = bounds;
                    _FrmBigFeedback.Show();
                }, null);
        }

        /// <summary>
        /// Shows the shortcuts hint above the active editor view.
        /// </summary>
        public void ShowShortcutsHint(ShortcutsHint shortcutsHint)
        {
            // Passing false means suppressed hints stay hidden through this overload.
            if (!Settings.ShortcutsHintsEnabled)
                return;
            this.ShowShortcutsHint(shortcutsHint, false);
        }
        /// <summary>
        /// Shows the shortcuts hint above the active editor view.
        /// </summary>
        public void ShowShortcutsHint(ShortcutsHint shortcutsHint, bool forceDisplay)
        {
            this.ShowShortcutsHint(shortcutsHint, forceDisplay, false);
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void ShowShortcutsHint(ShortcutsHint shortcutsHint, bool forceDisplay, bool designTime)
        {
            ShowShortcutsHint(shortcutsHint, forceDisplay, designTime, null, null, null, null);
        }
        /// <summary>
        /// Guards in order: hints enabled, non-null hint, not suppressed unless forceDisplay, IDE
        /// active, not the hidden hint. forceDisplay bypasses only the suppression check.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void ShowShortcutsHint(ShortcutsHint shortcutsHint, bool forceDisplay, bool designTime, string key, string behavior, string undefinedText, string orText)
        {
            if (!DevExpress.CodeRush.Core.CodeRush.Hints.Settings.ShortcutsHintsEnabled)
                return;
            if (shortcutsHint == null)
                return;
            if (!forceDisplay && this.IsHintSuppressed(shortcutsHint))
                return;
            if (!CodeRush.IDE.IsActive)
                return;
            if (this._HiddenShortcutsHint != null && this._HiddenShortcutsHint == shortcutsHint)
                return;
            RequestShortcutsHintShow(new ShortcutHintDisplayInfo(shortcutsHint, forceDisplay, designTime, key, behavior, undefinedText, orText));
        }
        /// <summary>
        /// Right-aligns the hint with a 2-pixel margin at the view's top or bottom. Right edge 1000
        /// and width 200 give left 798.
        /// </summary>
        private void CalcSolutionProcessHintLocation(TextView view, HintWindowBase hint, bool locateAtViewTop)
        {
            Point OffsetLocation = new Point(view.ScreenBounds.Right - hint.Width - 2, view.ScreenBounds.Top);
            if (!locateAtViewTop)
                OffsetLocation = new Point(view.ScreenBounds.Right - hint.Width - 2, view.ScreenBounds.Bottom - hint.Height - 2);
            hint.Left = OffsetLocation.X;
            hint.Top = OffsetLocation.Y;
        }
        public void ShowSolutionProcessHint(TextView view, HintWindowBase hint)
        {
            this.ShowSolutionProcessHint(view, hint, false);
        }
        /// <summary>
        /// Showing the current hint again does nothing; a different hint closes the previous one.
        /// It is made topmost and placed directly, outside the stacked layout.
        /// </summary>
        public void ShowSolutionProcessHint(TextView view, HintWindowBase hint, bool locateAtViewTop)
        {
            if (hint == null || !CodeRush.IDE.IsActive || view == null)
                return;
            if (_FrmSolutionProcessHint == hint)
                return;
            if (_FrmSolutionProcessHint != null)
                _FrmSolutionProcessHint.Close();
            _FrmSolutionProcessHint = hint;
            CalcSolutionProcessHintLocation(view, _FrmSolutionProcessHint, locateAtViewTop);
            _FrmSolutionProcessHint.TopMost = true;
            _FrmSolutionProcessHint.Show();
        }
        /// <summary>
        /// Only clears when the argument is the hint currently marked hidden.
        /// </summary>
        public void ResetHiddenShortcutsHint(ShortcutsHint shortcutsHint)
        {
            if ((shortcutsHint != this._HiddenShortcutsHint))
                return;
            this._HiddenShortcutsHint = null;
        }
        /// <summary>
        /// Prevents the shortcuts hint from being seen again.  If you want to display some hinting information from a plug-in, please get the user's permission first.
        /// </summary>
        public void SuppressFutureShortcutsHintAppearances(ShortcutsHint shortcutsHint)
        {
            if (shortcutsHint == null)
                return;
            this.SuppressFutureShortcutsHintAppearances(shortcutsHint.StorageKey);
        }
        /// <summary>
        /// Prevents the shortcuts hint from being seen again.  If you want to display some hinting information from a plug-in, please get the user's permission first.
        /// </summary>
        public void SuppressFutureShortcutsHintAppearances(string shortcutsHintStorageKey)
        {
            // Only true is written here, so suppression is permanent as far as this class goes.
            using (DecoupledStorage Storage = CodeRush.Options.GetStorage(HintServices.STR_HintingShortcuts))
            {
                Storage.WriteBoolean("Suppress", shortcutsHintStorageKey, true);
            }
        }
        /// <summary>
        /// Displays a ToolTip.  Use SetLastTooltipControlUnderMouse to show a tooltip at the appropriate time.
        /// </summary>
        public void ShowTooltip(int xPos, int yPos, string hintText)
        {
            // Replaces any open tooltip and clamps X so the window's right edge stays on the
            // screen under the point, without clamping Y. Screen right 1920, width 300 and X 1800
            // give X 1620.
            HideTooltip();
            _FrmTooltipWindow = new FrmTooltipWindow();
            _FrmTooltipWindow.Information = hintText;
            Screen Screen = CodeRush.Graphics.GetScreenAt(xPos, yPos);
            if (Screen != null)
            {
                if (xPos + _FrmTooltipWindow.Width > Screen.Bounds.Right)
                    xPos = Screen.Bounds.Right - _FrmTooltipWindow.Width;
            }
            _FrmTooltipWindow.Location = new Point(xPos, yPos);
            _FrmTooltipWindow.Show();
        }
        /// <summary>
        /// Set the control the mouse is currently over.  If that control should display a tooltip, CodeRush will determine that and automatically open a tooltip window.  This architecture allows the user to change tooltip preferences without the need to re-enter any controls.
        /// </summary>
        public void SetLastTooltipControlUnderMouse(ITooltipProvider iTooltipProvider, Control control)
        {
            // The provider is updated on every call, but the timers restart only when the control
            // changes. A null control cancels both timers and closes the tooltip, and a new
            // control starts the initial delay.
            _LastITooltipProvider = iTooltipProvider;
            if (_LastTooltipControlUnderMouse == control)
                return;
            _TooltipHideTimer.Enabled = false;
            _TooltipShowTimer.Enabled = false;
            _LastTooltipControlUnderMouse = control;
            if (_LastTooltipControlUnderMouse == null)
            {
                HideTooltip();
                return;
            }
            _TooltipShowTimer.Interval = CodeRush.Hints.Settings.ToolTipInitialDelay;
            _TooltipShowTimer.Enabled = true;
        }

        public void ShowEditorHint(IEditorHintContainer hintContainer)
        {
            this.ShowEditorHint(hintContainer, EditorHintShowOptions.HintTargetChanged);
        }
        /// <summary>
        /// Editor hint calls are forwarded to the EditorHintManager singleton.
        /// </summary>
        public void ShowEditorHint(IEditorHintContainer hintContainer, EditorHintShowOptions options)
        {
            EditorHintManager.Instance.ShowHint(hintContainer, options);
        }
        public void CloseEditorHint()
        {
            EditorHintManager.Instance.CloseHint();
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ExtendEditorHintAvailabilityBounds(Rectangle bounds)
        {
            EditorHintManager.Instance.ExtendAvailabilityRect(bounds);
        }
        public bool EditorHintIsActive { get { return EditorHintManager.Instance.HintIsActive; } }
        /// <summary>
        /// Scrolling, clicks, menus and resizing each close the editor hint.
        /// </summary>
        private void EventNexus_EditorScrolled(EditorScrolledEventArgs ea) { this.CloseEditorHint(); }
        private void EventNexus_EditorMouseDown(EditorMouseEventArgs ea) { this.CloseEditorHint(); }
        private void EventNexus_MenuActivated() { this.CloseEditorHint(); }
        private void EventNexus_EditorSizeChanged(EditorEventArgs ea) { this.CloseEditorHint(); }

        #region public interface IHintingEngine
        /// <summary>
        /// Read through the static Engine rather than from this instance's fields.
        /// </summary>
        public HintSettings Settings { get { return Engine.Settings; } }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShortcutsHintIsUp { get { return FrmShortcutsHint != null; } }
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use IsShortcutsHintVisible instead.")]
        public bool ShortcutsHintIsVisible { get { return ShortcutsHintIsUp; } }
        /// <summary>
        /// Setting this does not relayout or add the form to _Hints; SetHintsLocation places it
        /// first whenever it is visible.
        /// </summary>
        public HintWindowBase AlwaysOnTop
        {
            get { return _AlwaysOnTop; }
            set { _AlwaysOnTop = value; }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool SolutionProcessHintVisible { get { return _FrmSolutionProcessHint != null; } }
        /// <summary>
        /// Empty when no shortcuts hint form exists.
        /// </summary>
        public Rectangle ShortcutsHintBounds
        {
            get
            {
                if (!this.ShortcutsHintIsUp)
                    return Rectangle.Empty;
                return this.FrmShortcutsHint.Bounds;
            }
        }
        #endregion

        internal FrmShortcutsHint FrmShortcutsHint
        {
            get { return _FrmShortcutsHint; }
            // Keeps _Hints in step with the current form: assigning the same form does nothing,
            // and otherwise the old one is removed and the new one appended at the end.
            set
            {
                if (FrmShortcutsHint == value)
                    return;
                if (FrmShortcutsHint != null)
                    _Hints.Remove(_FrmShortcutsHint);
                if (value != null)
                    _Hints.Add(value);
                _FrmShortcutsHint = value;
            }
        }
        private void EventNexus_OutputWindowPaneUpdated(OutputWindowPane pane)
        {
            UpdateHintsPosition();
        }

        /// <summary>
        /// The editor hint closes at once. The relayout is posted to the current context, if there
        /// is one, so it runs after the move has been handled; otherwise it runs inline, with
        /// failures logged.
        /// </summary>
        private void EventNexus_WindowMoved(Window window, int left, int top, int width, int height)
        {
            CloseEditorHint();
            SendOrPostCallback Callback = delegate(object state)
             {
                 try
                 {
                     this.UpdateHintsPosition();
                 }
                 catch (Exception ex)
                 {
                     Log.SendException(ex);
                 }
             };
            SynchronizationContext Context = SynchronizationContext.Current;
            if (Context != null)
                Context.Post(Callback, null);
            else
                Callback(null);
        }

        /// <summary>
        /// Lets callers check for a custom appearance without triggering the lazy creation in
        /// Appearance.
        /// </summary>
        public bool IsHintAppearanceSet
        {
            get
            {
                return _Appearance != null;
            }
        }


        public HintAppearance Appearance
        {
            get
            {
                // The first read creates a default appearance, after which IsHintAppearanceSet
                // reports true.
                if (_Appearance == null)
                    _Appearance = new HintAppearance();
                return _Appearance;
            }
        }
    }
}
