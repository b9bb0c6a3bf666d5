/*
 * A WPF control shows an icon and, when the pointer rests on it, pops up a NoteHint with
 * HintContent above the host element. Entering host starts a 200 ms System.Timers timer and
 * leaving host stops it. When the timer fires it stops itself and moves to the dispatcher, which
 * asks the CodeRush hint service to show the hint unless it is already visible; the service then
 * works the hint through the IEditorHintContainer members. Mouse handlers and the appearance
 * subscription are attached on Loaded and removed on Unloaded, and Unloaded rearms Loaded for the
 * next load.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.UserInterface;
using DevExpress.CodeRush.WPFUserControls;
using TimeSpan = System.TimeSpan;
using Timer = System.Timers.Timer;

namespace CynoLin {
	public partial class SectorIconUserControl : IEditorHintContainer {
		public static readonly DependencyProperty HintContentProperty = DependencyProperty.Register("HintContent", typeof(FrameworkElement), typeof(SectorIconUserControl));
		public static readonly DependencyProperty IconContentProperty = DependencyProperty.Register("IconContent", typeof(object), typeof(SectorIconUserControl));

		const double ShowHintIntervalSeconds = 0.2;

		NoteHint _Hint;
		Timer _HintTimer;
		/// <summary>
		/// Set only by the one-argument constructor. While false, later theme changes are ignored
		/// and the hint keeps the colours read at construction.
		/// </summary>
		bool _UseHintSettings;

		public SectorIconUserControl(bool useHintSettings)
			: this() {
			_UseHintSettings = useHintSettings;
		}

		public SectorIconUserControl() {
			InitializeComponent();

			// Makes this control the data context of host, so bindings inside host resolve against
			// its properties.
			host.DataContext = this;

			_Hint = new NoteHint();

			// FromSeconds(0.2).Milliseconds gives 200, so the timer fires 200 ms after MouseEnter
			// starts it.
			_HintTimer = new Timer(TimeSpan.FromSeconds(ShowHintIntervalSeconds).Milliseconds);
			// Elapsed is raised on a thread-pool thread, which is why the handler goes through the
			// Dispatcher before it touches the hint.
			_HintTimer.Elapsed += new System.Timers.ElapsedEventHandler(_HintTimer_Elapsed);

			Loaded += new RoutedEventHandler(Control_Loaded);
			Unloaded += new RoutedEventHandler(Control_Unloaded);

			// Colours the hint once at construction; later changes arrive only through
			// ehHintsAppearanceChanged.
			UpdateAppearance();
		}

		System.Windows.Media.Color ConvertColor(System.Drawing.Color color) {
			return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
		}
		void StartHintTimer() {
			_HintTimer.Start();
		}
		void StopHintTimer() {
			_HintTimer.Stop();
		}
		void ShowHintIfInactive() {
			try {
				// Keeps a hint that is already open from being shown again when the pointer
				// re-enters and the timer fires a second time.
				if(!HintIsActive)
					ShowHint();
			}
			catch(Exception ex) {
				Log.SendException(ex);
			}
		}
		void Control_Loaded(object sender, RoutedEventArgs e) {
			try {
				// Unhooks itself so the handlers are attached once per load; Control_Unloaded
				// subscribes it again.
				Loaded -= Control_Loaded;
				host.MouseEnter += new System.Windows.Input.MouseEventHandler(host_MouseEnter);
				host.MouseLeave += new System.Windows.Input.MouseEventHandler(host_MouseLeave);
				if(CodeRush.Hints != null) {
					CodeRush.Hints.Appearance.SubscribeToChanges(this, ehHintsAppearanceChanged);
				}
			}
			catch(Exception ex) {
				Log.SendException(ex);
			}
		}
		void UpdateAppearance() {
			System.Windows.Media.Brush foreBrush = new SolidColorBrush(ConvertColor(CodeRush.Hints.Appearance.Messages.Foreground));
			System.Windows.Media.Brush backBrush = null;
			// The dark theme uses the background colour flat; otherwise a gradient darkens it
			// toward offset 1, with the blue channel scaled down most.
			if(CodeRush.Hints.Appearance.IsDarkThemeEnabled()) {
				backBrush = new SolidColorBrush(ConvertColor(CodeRush.Hints.Appearance.Messages.Background));
			} else {
				var backColor = CodeRush.Hints.Appearance.Messages.Background;
				var r = backColor.R;
				var g = backColor.G;
				var b = backColor.B;
				// Each stop scales the channels and truncates to byte. A background of 240,240,240
				// gives 240,240,230 at 0.05 and 0.5, 232,232,220 at 0.95 and 216,216,201 at 1.
				backBrush = new System.Windows.Media.LinearGradientBrush(
						new GradientStopCollection {
							new GradientStop(System.Windows.Media.Color.FromRgb(r, g, b), 0),
							new GradientStop(System.Windows.Media.Color.FromRgb(r, g, (byte)(b * 0.96)), 0.05),
							new GradientStop(System.Windows.Media.Color.FromRgb(r, g, (byte)(b * 0.96)), 0.5),
							new GradientStop(System.Windows.Media.Color.FromRgb((byte)(r * 0.97), (byte)(g * 0.97), (byte)(b * 0.92)), 0.95),
							new GradientStop(System.Windows.Media.Color.FromRgb((byte)(r * 0.9), (byte)(g * 0.9), (byte)(b * 0.84)), 1),
						}
					);
			}
			_Hint.Fill = backBrush;
			_Hint.Foreground = foreBrush;
		}
		void ehHintsAppearanceChanged(HintsAppearanceChangedEventArgs ea) {
			// The default constructor leaves this flag false, so such controls never follow
			// appearance changes.
			if(!_UseHintSettings) return;
			UpdateAppearance();
		}
		void Control_Unloaded(object sender, RoutedEventArgs e) {
			try {
				// Detaches the mouse handlers and rearms Loaded so that the next load attaches
				// them and the appearance subscription again.
				host.MouseEnter -= host_MouseEnter;
				host.MouseLeave -= host_MouseLeave;
				Loaded -= Control_Loaded;
				Loaded += Control_Loaded;
				// Unsubscribes only when an appearance object exists, matching Control_Loaded,
				// which subscribed only when Hints was non-null.
				if(CodeRush.Hints != null && CodeRush.Hints.IsHintAppearanceSet)
					CodeRush.Hints.Appearance.UnsubscribeFromChanges(ehHintsAppearanceChanged);
			}
			catch(Exception ex) {
				Log.SendException(ex);
			}
		}

		void host_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e) {
			StartHintTimer();
		}
		void host_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e) {
			StopHintTimer();
		}
		void _HintTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e) {
			try {
				// Stopping first turns the repeating timer into one firing per hover, and
				// BeginInvoke moves the show to the UI thread without blocking the timer thread.
				StopHintTimer();
				Dispatcher.BeginInvoke(new System.Action(ShowHintIfInactive));
			}
			catch(Exception ex) {
				Log.SendException(ex);
			}
		}

		/// <summary>
		/// Goes through the hint service, with this control as the container, rather than calling
		/// _Hint directly.
		/// </summary>
		public void ShowHint() {
			CodeRush.Hints.ShowEditorHint(this, default(EditorHintShowOptions));
		}
		public void CloseHint() {
			CodeRush.Hints.CloseEditorHint();
		}

		#region IEditorHintContainer Members

		/// <summary>
		/// Returns false without showing anything when there is no HintContent; otherwise it
		/// anchors the hint above host with an arrow offset ratio of 0.9.
		/// </summary>
		bool IEditorHintContainer.ShowHint() {
			if(HintContent == null) return false;
			_Hint.Target = host;
			_Hint.HintPosition = NoteHintPosition.Top;
			_Hint.ArrowOffsetRatio = 0.9;
			_Hint.ShowAtTarget(HintContent);
			return true;
		}
		void IEditorHintContainer.CloseHint() {
			if(HintIsActive) _Hint.Hide();
		}
		Rectangle IEditorHintContainer.HintBounds {
			get {
				// Converts the hint's top-left corner to screen coordinates and truncates position
				// and size to whole pixels, so 10.7 becomes 10.
				System.Windows.Point screenPos = _Hint.PointToScreen(new System.Windows.Point(0, 0));
				return new Rectangle(new System.Drawing.Point((int)screenPos.X, (int)screenPos.Y), new System.Drawing.Size((int)_Hint.ActualWidth, (int)_Hint.ActualHeight));
			}
		}
		bool IEditorHintContainer.CursorTrackingEnabled {
			get { return true; }
		}
		/// <summary>
		/// Mirrors WPF IsVisible of the hint, which both ShowHintIfInactive and the interface
		/// CloseHint check.
		/// </summary>
		public bool HintIsActive {
			get { return _Hint.IsVisible; }
		}
		double IEditorHintContainer.HintOpacity {
			get { return _Hint.Opacity; }
			set { _Hint.Opacity = value; }
		}
		object IEditorHintContainer.HintTarget {
			get { return host; }
		}
		int IEditorHintContainer.DelayIntervalBeforeClose {
			get { return 1000; }
		}
		bool IEditorHintContainer.ExtendAvailabilityBoundsToCursor {
			get { return true; }
		}
		bool IEditorHintContainer.ExtendAvailabilityBoundsToTarget {
			get { return false; }
		}
		Rectangle IEditorHintContainer.HintTargetBounds {
			get { return Rectangle.Empty; }
		}
		public bool HasDelayIntervalBeforeClose {
			get { return true; }
		}

		/// <summary>
		/// Both accessors drop the handler, so subscribers are never called.
		/// </summary>
		event EventHandler IEditorHintContainer.HintLocationChanged {
			add { }
			remove { }
		}

		#endregion
		public object IconContent {
			get { return GetValue(IconContentProperty); }
			set { SetValue(IconContentProperty, value); }
		}

		public FrameworkElement HintContent {
			get { return (FrameworkElement)GetValue(HintContentProperty); }
			set { SetValue(HintContentProperty, value); }
		}
	}
}
