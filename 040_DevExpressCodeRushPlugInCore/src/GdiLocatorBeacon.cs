using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Win32;
using Timer = System.Windows.Forms.Timer;

namespace DevExpress.CodeRush.PlugInCore {
	/// <summary>
	/// A locator beacon drawn straight on a window rather than in a text view (an options page's
	/// preview): rings in Color close in on the centre of the given rectangle over Duration
	/// milliseconds, after which the window repaints itself.
	/// </summary>
	public class GdiLocatorBeacon : Component, ISupportInitialize {
		const int INT_Interval = 41;
		const int INT_Rings = 3;
		Color _Color = Color.SteelBlue;
		int _Duration = 700;
		Timer _Timer;
		HWND _Handle;
		Rectangle _Area;
		DateTime _Started;
		float _PercentRemaining;

		public GdiLocatorBeacon(IContainer container) {
			container.Add(this);
		}
		public GdiLocatorBeacon() {
		}
		public void BeginInit() {
		}
		public void EndInit() {
		}
		public void Start(HWND handle, Rectangle area) {
			Stop();
			_Handle = handle;
			_Area = area;
			_Started = DateTime.Now;
			_PercentRemaining = 1f;
			if (_Timer == null) {
				_Timer = new Timer();
				_Timer.Interval = INT_Interval;
				_Timer.Tick += new EventHandler(Tick);
			}
			_Timer.Start();
		}
		public void Stop() {
			if (_Timer != null)
				_Timer.Stop();
			if (_PercentRemaining <= 0)
				return;
			_PercentRemaining = 0;
			Control control = Control.FromHandle(_Handle.Handle);
			if (control != null)
				control.Invalidate();
		}
		void Tick(object sender, EventArgs e) {
			double elapsed = (DateTime.Now - _Started).TotalMilliseconds;
			if (elapsed >= _Duration) {
				Stop();
				return;
			}
			_PercentRemaining = (float)(1 - elapsed / _Duration);
			Control control = Control.FromHandle(_Handle.Handle);
			if (control != null)
				control.Refresh();
			using (Graphics graphics = Graphics.FromHwnd(_Handle.Handle))
				DrawFrame(graphics);
		}
		/// <summary>
		/// Rings shrink with the time remaining, each a third smaller than the one outside it.
		/// </summary>
		void DrawFrame(Graphics graphics) {
			float centerX = _Area.Left + _Area.Width / 2f;
			float centerY = _Area.Top + _Area.Height / 2f;
			using (Pen pen = new Pen(_Color, 2f)) {
				for (int i = 0; i < INT_Rings; i++) {
					float radiusX = _Area.Width / 2f * _PercentRemaining * (INT_Rings - i) / INT_Rings;
					float radiusY = _Area.Height / 2f * _PercentRemaining * (INT_Rings - i) / INT_Rings;
					graphics.DrawEllipse(pen, centerX - radiusX, centerY - radiusY, radiusX * 2, radiusY * 2);
				}
			}
		}
		protected override void Dispose(bool disposing) {
			if (disposing && _Timer != null) {
				_Timer.Dispose();
				_Timer = null;
			}
			base.Dispose(disposing);
		}
		[DefaultValue(700)]
		public int Duration {
			get { return _Duration; }
			set { _Duration = Math.Max(1, value); }
		}
		public Color Color {
			get { return _Color; }
			set { _Color = value; }
		}
		/// <summary>
		/// 1 when started, falling to 0 as the beacon ends; 0 when no beacon runs.
		/// </summary>
		[Browsable(false)]
		public float PercentRemaining {
			get { return _PercentRemaining; }
		}
	}
}
