using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Win32;
using Timer = System.Windows.Forms.Timer;

namespace DevExpress.CodeRush.PlugInCore {
	/// <summary>
	/// Base of the animations drawn straight on a window rather than in a text view (an options page's preview).
	/// Start takes the window and the frame (its area of the window, in client coordinates) and keeps a picture of
	/// what the window shows there. Each tick draws a cell into an off-screen copy of the frame (OnDrawCell, which
	/// may erase parts back to the kept picture) and copies its source rectangle to the window at its destination
	/// rectangle; after Duration milliseconds the animation stops and the window repaints itself.
	/// </summary>
	public class GdiAnimationFrame : Component, ISupportInitialize {
		const int INT_Interval = 41;
		const int INT_MinDuration = 1;
		Timer _Timer;
		HWND _Handle;
		Rectangle _FrameArea = Rectangle.Empty;
		Bitmap _Background;
		Bitmap _Buffer;
		DateTime _Started;
		int _Duration = 700;
		bool _IsActive;
		/// <summary>The frame's area erased back to the window's picture since the last frame was shown.</summary>
		protected Rectangle _LastErasedArea = Rectangle.Empty;

		public delegate void AnimationFrameEventHandler(GdiAnimationFrame animationFrame);
		[Description("Occurs before animation commences.")]
		public event AnimationFrameEventHandler Starting;
		[Description("Occurs when animation completes or is interrupted.")]
		public event AnimationFrameEventHandler Stopping;
		[Description("Occurs when a frame is drawn completely outside the animation's bounds.")]
		public event AnimationFrameEventHandler DrawOutOfBounds;

		public GdiAnimationFrame(IContainer container) {
			container.Add(this);
		}
		public GdiAnimationFrame() {
		}
		public virtual void BeginInit() {
		}
		public virtual void EndInit() {
		}

		/// <summary>
		/// Starts the animation over the rectangle of the window (client coordinates); a running one stops first.
		/// </summary>
		public virtual void Start(HWND handle, Rectangle rectangle) {
			Stop();
			if (rectangle.Width <= 0 || rectangle.Height <= 0)
				return;
			_Handle = handle;
			_FrameArea = rectangle;
			_Background = CaptureBackground(handle, rectangle);
			_Buffer = new Bitmap(_Background);
			_LastErasedArea = Rectangle.Empty;
			_Started = DateTime.Now;
			_IsActive = true;
			OnStarting();
			if (_Timer == null) {
				_Timer = new Timer();
				_Timer.Interval = INT_Interval;
				_Timer.Tick += new EventHandler(Tick);
			}
			_Timer.Start();
		}
		/// <summary>
		/// What the window shows over the rectangle, as its control paints it; its background colour where the
		/// handle is no control of this process.
		/// </summary>
		static Bitmap CaptureBackground(HWND handle, Rectangle rectangle) {
			Bitmap result = new Bitmap(rectangle.Width, rectangle.Height);
			Control control = Control.FromHandle(handle.Handle);
			using (Graphics graphics = Graphics.FromImage(result)) {
				graphics.Clear(control != null ? control.BackColor : SystemColors.Window);
				if (control == null || control.Width <= 0 || control.Height <= 0)
					return result;
				try {
					using (Bitmap whole = new Bitmap(control.Width, control.Height)) {
						control.DrawToBitmap(whole, new Rectangle(0, 0, control.Width, control.Height));
						Point clientOrigin = control.PointToScreen(Point.Empty);
						Point windowOrigin = control.Parent != null ? control.Parent.PointToScreen(control.Location) : clientOrigin;
						Rectangle source = rectangle;
						source.Offset(clientOrigin.X - windowOrigin.X, clientOrigin.Y - windowOrigin.Y);
						graphics.DrawImage(whole, new Rectangle(0, 0, rectangle.Width, rectangle.Height), source, GraphicsUnit.Pixel);
					}
				}
				catch (Exception) {
					// (a control that can't paint into a bitmap leaves its background colour)
				}
			}
			return result;
		}
		public virtual void Stop() {
			if (!_IsActive)
				return;
			if (_Timer != null)
				_Timer.Stop();
			_IsActive = false;
			DisposeBuffers();
			// The window paints over the last frame.
			Control control = Control.FromHandle(_Handle.Handle);
			if (control != null)
				control.Invalidate();
			OnStopping();
		}
		void DisposeBuffers() {
			if (_Buffer != null) {
				_Buffer.Dispose();
				_Buffer = null;
			}
			if (_Background != null) {
				_Background.Dispose();
				_Background = null;
			}
		}
		void Tick(object sender, EventArgs e) {
			if (!_IsActive)
				return;
			if ((DateTime.Now - _Started).TotalMilliseconds >= _Duration) {
				Stop();
				return;
			}
			DrawSingleFrame();
		}
		/// <summary>
		/// Draws the cell into the frame's copy, then shows the source rectangle of the copy at the destination
		/// rectangle of the window.
		/// </summary>
		protected void DrawSingleFrame() {
			bool inBounds;
			using (Graphics graphics = Graphics.FromImage(_Buffer))
				inBounds = OnDrawCell(graphics);
			PrepareToDrawSingleFrame();
			Rectangle source = GetSourceRectangle();
			if (source.Width > 0 && source.Height > 0) {
				using (Graphics target = Graphics.FromHwnd(_Handle.Handle))
					target.DrawImage(_Buffer, GetDestinationRectangle(), source, GraphicsUnit.Pixel);
			}
			if (!inBounds)
				OnDrawOutOfBounds();
		}
		/// <summary>
		/// Draws the current cell on the frame's copy (frame coordinates); false when it lies wholly outside the
		/// frame. The base draws nothing of its own.
		/// </summary>
		protected virtual bool OnDrawCell(Graphics graphics) {
			return true;
		}
		/// <summary>Runs after a cell is drawn and before it is shown.</summary>
		protected virtual void PrepareToDrawSingleFrame() {
		}
		/// <summary>Puts the window's picture back over the area of the frame's copy (frame coordinates).</summary>
		protected virtual void EraseArea(Rectangle area) {
			if (_Buffer == null || area.IsEmpty)
				return;
			using (Graphics graphics = Graphics.FromImage(_Buffer)) {
				graphics.SetClip(area);
				graphics.DrawImageUnscaled(_Background, 0, 0);
			}
			_LastErasedArea = _LastErasedArea.IsEmpty ? area : Rectangle.Union(_LastErasedArea, area);
		}
		/// <summary>Where on the window (client coordinates) the cell is shown: the whole frame.</summary>
		protected virtual Rectangle GetDestinationRectangle() {
			return _FrameArea;
		}
		/// <summary>What of the frame's copy (frame coordinates) is shown: all of it.</summary>
		protected virtual Rectangle GetSourceRectangle() {
			return FrameBounds;
		}
		protected virtual void OnDrawOutOfBounds() {
			if (DrawOutOfBounds != null)
				DrawOutOfBounds(this);
		}
		protected virtual void OnStarting() {
			if (Starting != null)
				Starting(this);
		}
		protected virtual void OnStopping() {
			if (Stopping != null)
				Stopping(this);
		}
		protected override void Dispose(bool disposing) {
			if (disposing) {
				Stop();
				if (_Timer != null) {
					_Timer.Dispose();
					_Timer = null;
				}
				DisposeBuffers();
			}
			base.Dispose(disposing);
		}

		/// <summary>The frame's left on the window: frame coordinates plus TargetFrameX are client coordinates.</summary>
		protected int TargetFrameX {
			get { return _FrameArea.X; }
		}
		protected int TargetFrameY {
			get { return _FrameArea.Y; }
		}
		/// <summary>The frame in its own coordinates (its top left at the origin).</summary>
		protected Rectangle FrameBounds {
			get { return new Rectangle(Point.Empty, _FrameArea.Size); }
		}
		[DefaultValue(700)]
		public virtual int Duration {
			get { return _Duration; }
			set { _Duration = Math.Max(INT_MinDuration, value); }
		}
		/// <summary>The part of Duration gone since the start, 0 to 1; 0 when no animation runs.</summary>
		[Browsable(false)]
		public float AccomplishedPercent {
			get {
				if (!_IsActive)
					return 0f;
				double elapsed = (DateTime.Now - _Started).TotalMilliseconds;
				return (float)Math.Min(1.0, elapsed / _Duration);
			}
		}
		[Browsable(false)]
		public bool IsActive {
			get { return _IsActive; }
		}
	}
}
