/*
 * Shows large titled message hints on screen, either from loose title and text strings or from a
 * configurable BigHintBase component. BigHintBase's Show methods forward to the global BigHint
 * service object, which checks that hints are enabled and gets a hint from the component's
 * HintFactory. The service then copies title, text, help page and fade settings onto it, turns the
 * requested location into screen coordinates and shows it. When a shown hint is dismissed, the
 * component can ask the service to disable it. For singleton components, the component remembers
 * the last hint produced so the service can close it before showing a new one.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Core;

namespace DevExpress.CodeRush.Core {
    /// <summary>
    /// Design-time component describing one big hint; it holds no window itself, and each Show call
    /// produces a fresh MessageHintBase through the service.
    /// </summary>
    [ToolboxItem(false)]
    public class BigHintBase : HintBase {
        /// <summary>
        /// Also returned as ID, so two components with the same title share one identity.
        /// </summary>
        private string _Title;
        private string _UserGuidePage;
        private bool _DisableOnDismiss;
        private bool _IsSingleton;
        private HintFactory _HintFactory;
        /// <summary>
        /// Written only through SetActiveHint, which the service calls for singleton components; it
        /// may point to a hint that has since been closed or disposed.
        /// </summary>
        private MessageHintBase _ActiveHint;

        #region Inits
        /// <summary>
        /// Matches the DefaultValue(true) on DisableOnDismiss, so the designer does not serialize
        /// the default.
        /// </summary>
        public BigHintBase() {
            _DisableOnDismiss = true;
        }
        #endregion

        #region MessageHintBase Members
        /// <summary>
        /// Every wrapper here follows the same pattern: the service does the work and may return
        /// null (for example when hints are disabled), and only a non-null result gets the
        /// Dismissed handler.
        /// </summary>
        public MessageHintBase RequestHint() {
            MessageHintBase result = CodeRush.BigHint.RequestHint(this);
            SubscribeOnDismissedEvent(result);
            return result;
        }
        public MessageHintBase ShowAt(Point point) {
            MessageHintBase result = CodeRush.BigHint.ShowAt(point, this);
            SubscribeOnDismissedEvent(result);
            return result;
        }
        public MessageHintBase ShowAt(Control control) {
            MessageHintBase result = CodeRush.BigHint.ShowAt(control, this);
            SubscribeOnDismissedEvent(result);
            return result;
        }
        public MessageHintBase ShowAtCaret() {
            MessageHintBase result = CodeRush.BigHint.ShowAtCaret(this);
            SubscribeOnDismissedEvent(result);
            return result;
        }
        public MessageHintBase ShowUnderCaret() {
            MessageHintBase result = CodeRush.BigHint.ShowUnderCaret(this);
            SubscribeOnDismissedEvent(result);
            return result;
        }
        public MessageHintBase ShowAt(int line, int column) {
            MessageHintBase result = CodeRush.BigHint.ShowAt(line, column, this);
            SubscribeOnDismissedEvent(result);
            return result;
        }
        public MessageHintBase ShowAt(SourcePoint sourcePoint) {
            MessageHintBase result = CodeRush.BigHint.ShowAt(sourcePoint, this);
            SubscribeOnDismissedEvent(result);
            return result;
        }
        public MessageHintBase ShowAtLowerRight(Rectangle rectangle, int margin) {
            MessageHintBase result = CodeRush.BigHint.ShowAtLowerRight(rectangle, margin, this);
            SubscribeOnDismissedEvent(result);
            return result;
        }
        #endregion
        /// <summary>
        /// Each produced hint is a new object, so each gets its own single handler; null is ignored
        /// so callers can pass results through unchecked.
        /// </summary>
        protected void SubscribeOnDismissedEvent(MessageHintBase hint) {
            if (hint == null) return;
            hint.Dismissed += new EventHandler(hint_Dismissed);
        }
        /// <summary>
        /// DisableOnDismiss is read when the dismissal happens, not when the hint was shown, so
        /// changing it afterwards still takes effect.
        /// </summary>
        void hint_Dismissed(object sender, EventArgs e) {
            if (DisableOnDismiss)
                CodeRush.BigHint.DisableHint(this);
        }
        protected internal void SetActiveHint(MessageHintBase hint) {
            _ActiveHint = hint;
        }
        [Browsable(false)]
        public override string ID {
            get { return Title; }
        }
        [Category("Appearance"), Description("The text displayed in the title of the hint. Keep this text very short.")]
        public string Title {
            get { return _Title; }
            set {
                if (_Title == value) return;
                _Title = value;
            }
        }
        [Category("Appearance"), Description("The name of the user guide page to show when user requests assistance.")]
        public string UserGuidePage {
            get { return _UserGuidePage; }
            set {
                if (_UserGuidePage == value) return;
                _UserGuidePage = value;
            }
        }
        [Browsable(false)]
        public HintFactory HintFactory {
            // Created lazily, so the default producer is in place until SetCustomProducer is
            // called on it.
            get {
                if (_HintFactory == null)
                    _HintFactory = new HintFactory();
                return _HintFactory;
            }
        }
        /// <summary>
        /// When true, the service closes the previous ActiveHint, if it is not yet disposed, before
        /// recording and showing the new one.
        /// </summary>
        [Category("Appearance"), Description("Set this property to true if you want only one hint to be displayed at a time.")]
        public bool IsSingleton {
            get { return _IsSingleton; }
            set {
                if (_IsSingleton == value)
                    return;
                _IsSingleton = value;
            }
        }
        [Browsable(false)]
        public MessageHintBase ActiveHint {
            get { return _ActiveHint; }
        }
        [Category("Appearance"), Description("Set this property to true if you want to disable hint when it is dismissed."), DefaultValue(true)]
        public bool DisableOnDismiss {
            get { return _DisableOnDismiss; }
            set {
                if (_DisableOnDismiss == value)
                    return;
                _DisableOnDismiss = value;
            }
        }
    }
    /// <summary>
    /// Service that shows big hints; Enabled and the fade flags come from the options storage at
    /// initialization.
    /// </summary>
    public class BigHintServices : HintServicesBase {
        bool _FadeIn;
        bool _FadeOut;

        internal BigHintServices() : base() { }
        /// <summary>
        /// Each setting defaults to true when missing from storage. If reading throws, the
        /// exception is logged and InitializeHintManager is skipped, but the initialized message is
        /// still logged.
        /// </summary>
        protected internal override void InitializeService(InitializeCause cause) {
            try {
                using (DecoupledStorage storage = CodeRush.Options.GetStorage("Hinting", "Big Hints")) {
                    this.Enabled = storage.ReadBoolean("Preferences", "Enabled", true);
                    _FadeIn = storage.ReadBoolean("Preferences", "FadeIn", true);
                    _FadeOut = storage.ReadBoolean("Preferences", "FadeOut", true);
                }
                InitializeHintManager();
            } catch (Exception ex) {
                Log.SendException("Exception raised reading persistent big hint settings.", ex);
            }
            Log.SendMsg("BigHintsServices is initialized.");
        }
        protected internal override void FinalizeService(FinalizeCause cause) {
            base.FinalizeService(cause);
            Log.SendMsg("BigHintsServices is finalized.");
        }
        protected internal override string Name {
            get { return "BigHints"; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override string GetStatsSectionName() {
            return "Big Hint Stats";
        }

        /// <summary>
        /// Applies only service-wide display settings, then recomputes the layout; callers that
        /// also set content must lay out again afterwards.
        /// </summary>
        void SetHintProperties(MessageHintBase hint) {
            if (hint != null) {
                hint.FadeIn = FadeIn;
                hint.FadeOut = FadeOut;
                hint.DisplayTime = 0;
                hint.BestLayout();
            }
        }
        void SetHintProperties(MessageHintBase hint, BigHintBase bigHint) {
            SetHintProperties(hint, bigHint.Title, bigHint.Text, bigHint.UserGuidePage);
        }
        /// <summary>
        /// Title, text and page change the hint's size, which is why BestLayout runs again after
        /// the shared settings are applied.
        /// </summary>
        void SetHintProperties(MessageHintBase hint, string title, string text, string page) {
            if (hint != null) {
                SetHintProperties(hint);
                hint.Title = title;
                hint.Text = text;
                hint.UserGuidePage = page;
                hint.BestLayout();
            }
        }
        public MessageHintBase ShowAt(Point point, string title, string text) {
            return ShowAt(point, title, text, "");
        }
        /// <summary>
        /// Returns null instead of a hint whenever the service is disabled, so callers must check
        /// the result.
        /// </summary>
        public MessageHintBase ShowAt(Point point, string title, string text, string page) {
            if (!Enabled) return null;
            MessageHint hint = MessageHint.Create(point, title, text, page) as MessageHint;
            SetHintProperties(hint);
            hint.Show();
            return hint;
        }
        public MessageHintBase ShowAt(Control control, string title, string text) {
            return ShowAt(control, title, text, "");
        }
        public MessageHintBase ShowAt(Control control, string title, string text, string page) {
            // The control's lower-left corner in screen coordinates, placing the hint just below
            // it; a control at screen (100,200) with height 20 gives (100,220).
            Point point = control.PointToScreen(new Point(0, control.Height));
            return ShowAt(point, title, text, page);
        }
        public MessageHintBase ShowAtCaret(string title, string text) {
            return ShowAtCaret(title, text, "");
        }
        public MessageHintBase ShowAtCaret(string title, string text, string page) {
            return ShowAt(CodeRush.Caret.ScreenPosition, title, text, page);
        }
        /// <summary>
        /// With no active text view there is nowhere to map the position, so null is returned.
        /// </summary>
        public MessageHintBase ShowAt(int line, int column, string title, string text) {
            TextView view = CodeRush.TextViews.Active;
            if (view == null) return null;
            return ShowAt(view.GetScreenPoint(line, column), title, text);
        }
        public MessageHintBase ShowAt(int line, int column, string title, string text, string page) {
            TextView view = CodeRush.TextViews.Active;
            if (view == null) return null;
            // The requested position is moved to the nearest visible source point before it is
            // converted to screen coordinates.
            SourcePoint sourcePoint = view.GetNearestVisibleSourcePoint(line, column);
            return ShowAt(view.GetScreenPoint(sourcePoint), title, text, page);
        }
        public MessageHintBase ShowAt(SourcePoint sourcePoint, string title, string text) {
            TextView view = CodeRush.TextViews.Active;
            if (view == null) return null;
            return ShowAt(view.GetScreenPoint(sourcePoint), title, text);
        }
        public MessageHintBase ShowAt(SourcePoint sourcePoint, string title, string text, string page) {
            TextView view = CodeRush.TextViews.Active;
            if (view == null) return null;
            return ShowAt(view.GetScreenPoint(sourcePoint), title, text, page);
        }
        /// <summary>
        /// Produces and prepares a hint without showing it; the callers position it afterwards. The
        /// enabled check runs before the factory, so a disabled hint never gets a window.
        /// </summary>
        public MessageHintBase RequestHint(BigHintBase bigHint) {
            if (!HintIsEnabled(bigHint)) return null;
            MessageHintBase result = bigHint.HintFactory.ProduceHint();
            if (result != null) {
                SetHintProperties(result, bigHint.Title, bigHint.Text, bigHint.UserGuidePage);
                if (bigHint.IsSingleton) {
                    if (bigHint.ActiveHint != null && !bigHint.ActiveHint.IsDisposed)
                        bigHint.ActiveHint.Close();
                    bigHint.SetActiveHint(result);
                }
                return result;
            }
            return null;
        }
        public MessageHintBase ShowAt(Point point, BigHintBase bigHint) {
            MessageHintBase result = RequestHint(bigHint);
            // A hint that was disposed while being prepared is not shown, and null is returned as
            // for a disabled one.
            if (result != null && !result.IsDisposed) {
                result.ShowAt(point);
                return result;
            }
            return null;
        }
        public MessageHintBase ShowAt(Control control, BigHintBase bigHint) {
            Point point = control.PointToScreen(new Point(0, control.Height));
            return ShowAt(point, bigHint);
        }
        public MessageHintBase ShowAtCaret(BigHintBase bigHint) {
            return ShowAt(CodeRush.Caret.ScreenPosition, bigHint);
        }
        /// <summary>
        /// Moves down by one text line so the hint sits under the caret's line instead of covering
        /// it; caret (300,400) with line height 16 gives (300,416).
        /// </summary>
        public MessageHintBase ShowUnderCaret(BigHintBase bigHint) {
            Point point = CodeRush.Caret.ScreenPosition;
            int lineHeight = CodeRush.TextViews.LineHeight;
            point.Offset(0, lineHeight);
            return ShowAt(point, bigHint);
        }
        public MessageHintBase ShowAt(int line, int column, BigHintBase bigHint) {
            TextView view = CodeRush.TextViews.Active;
            if (view == null) return null;
            Point point;
            // The out overload returns false when the line and column cannot be mapped to the
            // screen, and that case yields null.
            if (!view.GetScreenPoint(line, column, out point)) return null;
            return ShowAt(point, bigHint);
        }
        public MessageHintBase ShowAt(SourcePoint sourcePoint, BigHintBase bigHint) {
            TextView view = CodeRush.TextViews.Active;
            if (view == null) return null;
            return ShowAt(view.GetScreenPoint(sourcePoint), bigHint);
        }
        /// <summary>
        /// Repeats the RequestHint steps inline because the hint's final size, known only after
        /// SetHintProperties lays it out, is needed to place it. With rectangle right 800 and
        /// bottom 600, a 200 by 100 hint and margin 10, the hint lands at (590,490).
        /// </summary>
        public MessageHintBase ShowAtLowerRight(Rectangle rectangle, int margin, BigHintBase bigHint) {
            Point point = new Point(rectangle.Right, rectangle.Bottom);
            if (!HintIsEnabled(bigHint)) return null;
            MessageHintBase result = bigHint.HintFactory.ProduceHint();
            if (result != null) {
                SetHintProperties(result, bigHint.Title, bigHint.Text, bigHint.UserGuidePage);
                point.Offset(-(result.Width + margin), -(result.Height + margin));
                if (bigHint.IsSingleton) {
                    if (bigHint.ActiveHint != null && !bigHint.ActiveHint.IsDisposed)
                        bigHint.ActiveHint.Close();
                    bigHint.SetActiveHint(result);
                }
                result.ShowAt(point);
                return result;
            }
            return null;
        }
        // properties
        public bool FadeIn {
            get { return _FadeIn; }
            set {
                if (_FadeIn == value)
                    return;
                _FadeIn = value;
            }
        }
        public bool FadeOut {
            get { return _FadeOut; }
            set {
                if (_FadeOut == value)
                    return;
                _FadeOut = value;
            }
        }
    }

}
