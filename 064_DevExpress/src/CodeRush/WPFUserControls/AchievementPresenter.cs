/*
 * Presents one achievement whose control template supplies a root element, a popup and a
 * sharing-icons container, found by name in OnApplyTemplate. Hovering the root shows the sharing
 * icons when ShowSharing is set. When ShowFileLocation is set, hovering also starts a short timer,
 * and when it elapses the hint is shown through EditorHintManager unless the popup is already
 * open. Leaving the root stops the timer and hides the icons. The IEditorHintContainer members let
 * the hint manager open and close the popup and read its screen bounds and opacity, and setting
 * FileLocation splits the path into FileDirectory and FileName.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.IO;
using System.Timers;
using DevExpress.CodeRush.Core;
using System.Drawing;

namespace DevExpress.CodeRush.WPFUserControls {
    public class AchievementPresenter : ImageTextItem, IEditorHintContainer {
        #region fields
        /// <summary>
        /// Names of the template parts looked up in OnApplyTemplate; a template that lacks a part
        /// leaves the matching field null and the behavior that depends on it silently off.
        /// </summary>
        private const string STR_RootName = "root";
        private const string STR_PopupName = "popup";
        private const string STR_PopupRootName = "popupRoot";
        private const string STR_SharingIconsName = "uxSharingIcons";

        public static readonly DependencyProperty IsAchievedProperty = DependencyProperty.Register("IsAchieved", typeof(bool), typeof(AchievementPresenter), null);
        public static readonly DependencyProperty CategoryNameProperty = DependencyProperty.Register("CategoryName", typeof(string), typeof(AchievementPresenter), null);
        public static readonly DependencyProperty HintProperty = DependencyProperty.Register("Hint", typeof(string), typeof(AchievementPresenter), null);
        /// <summary>
        /// Only FileLocation has a change callback, which feeds FileDirectory and FileName.
        /// ShowSharing defaults to true and the other flags to false.
        /// </summary>
        public static readonly DependencyProperty FileLocationProperty = DependencyProperty.Register("FileLocation", typeof(string), typeof(AchievementPresenter), new PropertyMetadata(new PropertyChangedCallback(OnFileLocationChanged)));
        public static readonly DependencyProperty ShowFileLocationProperty = DependencyProperty.Register("ShowFileLocation", typeof(bool), typeof(AchievementPresenter), null);
        public static readonly DependencyProperty FileDirectoryProperty = DependencyProperty.Register("FileDirectory", typeof(string), typeof(AchievementPresenter), null);
        public static readonly DependencyProperty FileNameProperty = DependencyProperty.Register("FileName", typeof(string), typeof(AchievementPresenter), null);
        public static readonly DependencyProperty ShowSharingProperty = DependencyProperty.Register("ShowSharing", typeof(bool), typeof(AchievementPresenter), new PropertyMetadata(true));

        private const double ShowHintIntervalSeconds = 0.2;

        private FrameworkElement _Root;
        private FrameworkElement _PopupRoot;
        private ShareIconsContainer _SharingIcons;
        private System.Windows.Controls.Primitives.Popup _Popup;
        /// <summary>
        /// This is a System.Timers timer, so Elapsed runs on a thread-pool thread rather than the
        /// UI thread and its handler must go through the Dispatcher.
        /// </summary>
        private Timer _HintTimer;
        #endregion
        public AchievementPresenter() {
            DefaultStyleKey = typeof(AchievementPresenter);
            // Milliseconds is only the sub-second component of the TimeSpan: 0.2 s gives 200 ms
            // here, but 1.2 s would also give 200.
            _HintTimer = new Timer(TimeSpan.FromSeconds(ShowHintIntervalSeconds).Milliseconds);
            _HintTimer.Elapsed += new ElapsedEventHandler(_HintTimer_Elapsed);
        }
        /// <summary>
        /// Static bridge required by PropertyMetadata; it forwards to the virtual instance overload
        /// so subclasses can react to path changes.
        /// </summary>
        private static void OnFileLocationChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
            ((AchievementPresenter)obj).OnFileLocationChanged((string)args.OldValue, (string)args.NewValue);
        }
        /// <summary>
        /// The placement callback puts the popup's top-left at the target's left edge, 10 units
        /// above its bottom, so the popup slightly overlaps the target; WPF consults it only when
        /// the popup's Placement is Custom.
        /// </summary>
        private void BindPopup(System.Windows.Controls.Primitives.Popup popup) {
            if(popup == null)
                return;
            popup.CustomPopupPlacementCallback += delegate(System.Windows.Size popupSize, System.Windows.Size targetSize, System.Windows.Point offset) {
                return new System.Windows.Controls.Primitives.CustomPopupPlacement[] {
                    new System.Windows.Controls.Primitives.CustomPopupPlacement() {
                    Point = new System.Windows.Point(0, targetSize.Height - 10)
                }
                };
            };
        }
        private void HookEvents(FrameworkElement element) {
            if(element == null)
                return;
            element.MouseEnter += new MouseEventHandler(_Root_MouseEnter);
            element.MouseLeave += new MouseEventHandler(_Root_MouseLeave);
        }
        private void UnhookEvents(FrameworkElement element) {
            if(element == null)
                return;
            element.MouseEnter -= _Root_MouseEnter;
            element.MouseLeave -= _Root_MouseLeave;
        }
        private void StartHintTimer() {
            _HintTimer.Start();
        }
        private void StopHintTimer() {
            _HintTimer.Stop();
        }
        /// <summary>
        /// Guards against reopening when the popup is already up, for example when the pointer left
        /// and came back while the hint was still shown.
        /// </summary>
        private void ShowHintIfInactive() {
            if(!HintIsActive)
                ShowHint();
        }
        /// <summary>
        /// Stopping the timer cancels a pending hint if the pointer leaves within the delay; a
        /// popup that is already open is not closed here.
        /// </summary>
        private void _Root_MouseLeave(object sender, MouseEventArgs e) {
            StopHintTimer();
            if(_SharingIcons != null) {
                _SharingIcons.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// The timer starts only when ShowFileLocation is true, so with it false no hint appears on
        /// hover; the sharing icons need both the template part and ShowSharing.
        /// </summary>
        private void _Root_MouseEnter(object sender, MouseEventArgs e) {
            if(ShowFileLocation) {
                StartHintTimer();
            }

            if(_SharingIcons != null && ShowSharing) {
                _SharingIcons.Visibility = Visibility.Visible;
            }
        }
        #region IEditorHintContainer Members

        /// <summary>
        /// Called on the container directly, this opens the popup itself and returns false when the
        /// template has no popup, whereas the public ShowHint goes through EditorHintManager.
        /// </summary>
        bool IEditorHintContainer.ShowHint() {
            if(_Popup == null)
                return false;
            _Popup.IsOpen = true;
            return true;
        }
        void IEditorHintContainer.CloseHint() {
            if(_Popup == null)
                return;
            _Popup.IsOpen = false;
        }
        /// <summary>
        /// Screen rectangle of the popup content: its top-left converted with PointToScreen plus
        /// its actual size, each truncated to int, so (10.7, 20.2) with size 100.9 x 40.5 gives
        /// (10, 20, 100, 40). It is Empty when the popup child is not a FrameworkElement.
        /// </summary>
        Rectangle IEditorHintContainer.HintBounds {
            get {
                if(_PopupRoot == null)
                    return Rectangle.Empty;
                System.Windows.Point screenPoint = _PopupRoot.PointToScreen(new System.Windows.Point(0, 0));
                return new Rectangle(new System.Drawing.Point((int)screenPoint.X, (int)screenPoint.Y),
                    new System.Drawing.Size((int)_PopupRoot.ActualWidth, (int)_PopupRoot.ActualHeight));
            }
        }
        bool IEditorHintContainer.CursorTrackingEnabled {
            get {
                return true;
            }
        }
        public bool HintIsActive {
            get { 
                return _Popup != null && _Popup.IsOpen;
            }
        }
        double IEditorHintContainer.HintOpacity {
            get {
                if(_PopupRoot == null)
                    return 0;
                return _PopupRoot.Opacity;
            }
            set {
                if(_PopupRoot == null)
                    return;
                _PopupRoot.Opacity = value;
            }
        }
        object IEditorHintContainer.HintTarget {
            get {
                return _Root;
            }
        }
        Rectangle IEditorHintContainer.HintTargetBounds {
            get {
                if(_Root == null)
                    return Rectangle.Empty;
                System.Windows.Point screenPoint = _Root.PointToScreen(new System.Windows.Point(0, 0));
                return new Rectangle(new System.Drawing.Point((int)screenPoint.X, (int)screenPoint.Y),
                    new System.Drawing.Size((int)_Root.ActualWidth, (int)_Root.ActualHeight));
            }
        }
        bool IEditorHintContainer.ExtendAvailabilityBoundsToTarget {
            get {
                return true;
            }
        }
        public int DelayIntervalBeforeClose {
            get { return 1000; }
        }
        public bool ExtendAvailabilityBoundsToCursor {
            get { return true; }
        }
        public bool HasDelayIntervalBeforeClose {
            get { return true; }
        }
        event EventHandler IEditorHintContainer.HintLocationChanged {
            add { }
            remove { }
        }

        #endregion
        /// <summary>
        /// Stops first because the timer auto-resets and would otherwise fire every 200 ms;
        /// BeginInvoke moves the show onto the UI thread, where the open check also runs.
        /// </summary>
        private void _HintTimer_Elapsed(object sender, ElapsedEventArgs e) {
            StopHintTimer();
            Dispatcher.BeginInvoke(new System.Action(ShowHintIfInactive));
        }
        /// <summary>
        /// A null or empty path leaves FileDirectory and FileName at their previous values; for
        /// C:\Docs\a.txt the directory becomes C:\Docs and the name a.txt.
        /// </summary>
        protected virtual void OnFileLocationChanged(string oldValue, string newValue) {
            var value = newValue;
            if (string.IsNullOrEmpty(value)) 
                return;
            FileDirectory = Path.GetDirectoryName(value);
            FileName = Path.GetFileName(value);
        }

        #region overrides
        /// <summary>
        /// Order matters: unhook the old root before the field is replaced, fetch every part, then
        /// attach the placement and mouse handlers to the new parts. Otherwise a reapplied template
        /// would leave hover handlers on the discarded root or attach them twice.
        /// </summary>
        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            UnhookEvents(_Root);
            _Root = GetTemplateChild(STR_RootName) as FrameworkElement;
            _Popup = GetTemplateChild(STR_PopupName) as System.Windows.Controls.Primitives.Popup;
            if(_Popup != null)
                _PopupRoot = _Popup.Child as FrameworkElement;
            _SharingIcons = GetTemplateChild(STR_SharingIconsName) as ShareIconsContainer;
            BindPopup(_Popup);
            HookEvents(_Root);
        }
        #endregion
        public void ShowHint() {
            EditorHintManager.Instance.ShowHint(this, 0);
        }
        
        public void CloseHint() {
            EditorHintManager.Instance.CloseHint();
        }

        #region props

        internal string FileDirectory {
            get { return (string)GetValue(FileDirectoryProperty); }
            set { SetValue(FileDirectoryProperty, value); }
        }
        internal string FileName {
            get { return (string)GetValue(FileNameProperty); }
            set { SetValue(FileNameProperty, value); }
        }
        /// <summary>
        /// Back-reference kept by AchievementPresenterGroup: set on registration and cleared on
        /// unregistration.
        /// </summary>
        public AchievementPresenterGroup Group { get; internal set; }
        public bool IsAchieved {
            get { return (bool)GetValue(IsAchievedProperty); }
            set { SetValue(IsAchievedProperty, value); }
        }
        public string CategoryName {
            get { return (string)GetValue(CategoryNameProperty); }
            set { SetValue(CategoryNameProperty, value); }
        }
        public string Hint {
            get { return (string)GetValue(HintProperty); }
            set { SetValue(HintProperty, value); }
        }
        public string FileLocation {
            get { return (string)GetValue(FileLocationProperty); }
            set { SetValue(FileLocationProperty, value); }
        }
        public bool ShowFileLocation {
            get { return (bool)GetValue(ShowFileLocationProperty); }
            set { SetValue(ShowFileLocationProperty, value); }
        }
        public bool ShowSharing {
            get { return (bool)GetValue(ShowSharingProperty); }
            set { SetValue(ShowSharingProperty, value); }
        }
        #endregion
    }
}
