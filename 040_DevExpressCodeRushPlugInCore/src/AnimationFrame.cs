/*
 * Base component for timed animations drawn as adornments in a text view. Start records a start
 * line and column and the view, asks the subclass for a document adornment through
 * CreateAnimatedAdornment, attaches it under "CR_Editor" with a frame count, raises Starting and
 * runs a timer. Each tick while active calls DoPaint, which counts a frame, raises Progress and
 * asks the adornment to redraw, calling Stop when RedrawFrame returns false. Stop removes the
 * adornment, clears the view and coordinates, and raises Stopping. Being active simply means an
 * adornment exists; the timer is created once, reused across starts and released in Dispose.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.Common.Timers;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore.Adornments;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Platform.Drawing;
using Color = DevExpress.ZenmeRix.Platform.Drawing.Color;
using Colors = DevExpress.ZenmeRix.Platform.Drawing.Colors;

namespace DevExpress.CodeRush.PlugInCore {
	public class AnimationFrame : Component, ISupportInitialize {
		/// <summary>
		/// Lowest value the Duration setter allows.
		/// </summary>
		protected const int INT_MinDuration = 1;
		ITimer _Timer;
		/// <summary>
		/// While set, ProgressAnimation skips frame counting but the timer keeps ticking.
		/// </summary>
		protected bool _Pause;
		/// <summary>
		/// Frames counted since the last start; AccomplishedPercent divides it by FramesCount.
		/// </summary>
		int _AnimatedFrames;
		protected TextView _TextView;
		protected AnimatedAdornment _Adornment;
		Color _Color = Colors.SteelBlue;
		int _Duration = 700;
		protected int _Line = -1;
		protected int _Column = -1;
		public delegate void AnimationFrameEventHandler(AnimationFrame animationFrame);
		[Description("Occurs before animation commences.")]
		public event AnimationFrameEventHandler Starting;
		[Description("Occurs when animation completes or is interrupted.")]
		public event AnimationFrameEventHandler Stopping;
		public delegate void ProgressEventHandler(AnimationFrame animationFrame, float accomplishedPercent);
		[Description("Occurs for each frame of animation when the PecentRemaining property is changed.")]
		public event ProgressEventHandler Progress;
		public AnimationFrame(IContainer container) {
			// Registering with the container lets disposing the container dispose this component
			// and its timer.
			container.Add(this);
			InitializeComponent();
		}
		public AnimationFrame() { InitializeComponent(); }
		void InitializeComponent() { }
		protected override void Dispose(bool aDisposing) {
			if (aDisposing && _Timer != null) {
				_Timer.Stop();
				// Unsubscribing first means the timer no longer calls Tick on this instance once
				// it is disposed.
				_Timer.Tick -= new EventHandler(Tick);
				(_Timer as IDisposable)?.Dispose();
				_Timer = null;
			}
			base.Dispose(aDisposing);
		}
		public virtual void BeginInit() {
		}
		public virtual void EndInit() {
		}
		public virtual void Start(TextView textView, int line, int column) {
			StartCore(textView, line, column);
		}
		void StartCore(TextView textView, int line, int column) {
			// While an animation is active, the call is ignored and the start point is left
			// unchanged.
			if (IsActive) return;
			SetStartPoint(line, column);
			StartCore(textView);
		}
		protected void SetStartPoint(int line, int column) {
			_Line = line;
			_Column = column;
		}
		protected void StartCore(TextView textView) {
			// If the subclass returns no adornment, the timer still starts, but Tick does nothing
			// because IsActive stays false.
			if (IsActive || textView == null) return;
			_TextView = textView;
			// Resets the frame counter so AccomplishedPercent begins at 0 for this run.
			_AnimatedFrames = 0;
			_Adornment = InitializeAdornment(textView);
			OnStarting();
			_Pause = false;
			RunTimer();
		}
		protected void RunTimer() {
			CreateTimerIfNeeded();
			_Timer.Start();
		}
		protected void CreateTimerIfNeeded() {
			if (_Timer != null) return;
			// Interval is read only here, when the timer is first created.
			_Timer = Core.CodeRush.VSSettings.CreateTimer(Interval);
			_Timer.Tick += new EventHandler(Tick);
		}
		public virtual void Start(int line, int column) {
			StartCore(TextView.Active, line, column);
		}
		protected virtual void ResetCoordinates() {
			_Line = -1;
			_Column = -1;
		}
		protected virtual int Line => _Line;
		protected virtual int Column => _Column;
		public void Pause() {
			if (IsActive && !_Pause)
				_Pause = true;
		}
		public void Resume() {
			if (_Pause)
				_Pause = false;
		}
		public virtual void Stop() {
			if (IsActive) {
				// The timer is only stopped, not released, so the next Start reuses it.
				if (_Timer != null) _Timer.Stop();
				_Pause = false;
				// The adornment is removed before OnStopping, so Stopping handlers already see
				// IsActive as false.
				DisposeAnimatedAdornmentAndTextView();
				ResetCoordinates();
				OnStopping();
			}
		}
		protected virtual ITextViewDocumentAdornment CreateAnimatedAdornment() { return null; }
		protected virtual void DisposeAnimatedAdornmentAndTextView() {
			if (_Adornment != null) {
				if (_TextView != null)
					_TextView.RemoveAdornment(_Adornment);
				_Adornment = null;
			}
			if (_TextView != null)
				_TextView = null;
		}
		protected AnimatedAdornment InitializeAdornment(TextView textView) {
			if (textView == null) return null;
			ITextViewDocumentAdornment adornment = CreateAnimatedAdornment();
			if (adornment == null) return null;
			AnimatedAdornment result = adornment.CreateTextViewAdornment(textView);
			textView.AddAdornment("CR_Editor", result);
			// The frame count is passed after the adornment is attached to the view.
			result.SetFramesCount(FramesCount);
			return result;
		}
		protected virtual void OnStarting() {
			if (Starting != null)
				Starting(this);
		}
		protected virtual void OnStopping() {
			if (Stopping != null)
				Stopping(this);
		}
		protected virtual void OnProgress() {
			if (Progress != null)
				Progress(this, AccomplishedPercent);
		}
		protected virtual bool ProgressAnimation() {
			try {
				// The finally block raises Progress on every call, including paused ticks where
				// the frame count does not advance.
				if (_Adornment == null || IsPaused) return false;
				_AnimatedFrames++;
				return true;
			}
			finally { OnProgress(); }
		}
		protected internal virtual void DoPaint() {
			if (!ProgressAnimation()) return;
			// A false result from RedrawFrame ends the animation through Stop.
			if (!_Adornment.RedrawFrame()) Stop();
		}
		void Tick(object sender, EventArgs e) {
			// Ticks arriving while no adornment or view is held are ignored.
			if (IsActive && _Adornment != null && _TextView != null)
				DoPaint();
		}
		/// <summary>
		/// Default 41 ms tick; AnimatedArrow uses 20 and BlockHighlighter uses 210.
		/// </summary>
		protected internal virtual int Interval => 41;
		[DefaultValue(700)]
		public virtual int Duration {
			get { return _Duration; }
			set {
				_Duration = value;
				// Zero or negative values become 1.
				if (_Duration < INT_MinDuration)
					_Duration = INT_MinDuration;
			}
		}
		public Color Color {
			get { return _Color; }
			set { _Color = value; }
		}
		public double StepFactor {
			get {
				// -1 signals that no adornment exists to hold a step factor.
				if (_Adornment == null) return -1;
				return _Adornment.StepFactor;
			}
			set {
				if (_Adornment == null) return;
				_Adornment.StepFactor = value;
			}
		}
		public float AccomplishedPercent {
			get {
				int frames = FramesCount;
				if (frames == 0)
					return 0.0f;
				// A fraction from 0 upward, not a percentage. With Duration 700 and Interval 41
				// there are 17 frames, and after 5 frames this returns 5/17 ≈ 0.29. A Duration
				// below Interval, such as 30 with 41, gives 0 frames and so returns 0.
				return (float)_AnimatedFrames / frames;
			}
		}
		public bool IsPaused => _Pause;
		public bool IsActive => _Adornment != null;
		/// <summary>
		/// Integer division truncates, so 700 / 41 gives 17.
		/// </summary>
		protected virtual int FramesCount => Duration / Interval;
	}
}
