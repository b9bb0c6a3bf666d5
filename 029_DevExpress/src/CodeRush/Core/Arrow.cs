using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// The action hint window: a borderless, top-most box that shows a hint next to the point it
	/// points to, fades in and out (when so set) and closes itself after StayUpTime milliseconds.
	/// </summary>
	public class Arrow : Form {
		const int FadeSteps = 5;
		const int FadeInterval = 40;
		const int TextMargin = 6;
		public static int DefaultOpacity = 99;
		public static bool FadeIn = true;
		public static bool FadeOut = true;
		public static int StayUpTime = 2000;

		readonly string _Hint;
		readonly Color _Color;
		readonly Timer _Timer = new Timer();
		int _Step;
		bool _Closing;

		Arrow(Point target, int distance, string hint, Font font, Color color) {
			_Hint = hint ?? string.Empty;
			_Color = color;
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			TopMost = true;
			StartPosition = FormStartPosition.Manual;
			Font = font ?? SystemFonts.DefaultFont;
			BackColor = color;
			Size size = TextRenderer.MeasureText(_Hint, Font);
			ClientSize = new Size(size.Width + 2 * TextMargin, size.Height + 2 * TextMargin);
			// The box stands to the right of and below the target, distance pixels away on each axis.
			Location = new Point(target.X + distance, target.Y + distance);
			Opacity = FadeIn ? 0 : MaxOpacity;
			_Timer.Interval = FadeIn ? FadeInterval : Math.Max(1, StayUpTime);
			_Timer.Tick += ehTick;
		}
		static double MaxOpacity { get { return Math.Max(0, Math.Min(DefaultOpacity, 100)) / 100.0; } }
		protected override bool ShowWithoutActivation { get { return true; } }

		/// <summary>
		/// A hint pointing to a point on the screen; null when there is no text to show.
		/// </summary>
		public static Arrow PointTo(Point screenPos, int distance, string hint, Font font, Color color) {
			if (string.IsNullOrEmpty(hint))
				return null;
			return new Arrow(screenPos, distance, hint, font, color);
		}
		/// <summary>
		/// A hint pointing to the middle of a control's right edge; null for a missing or hidden control.
		/// </summary>
		public static Arrow PointTo(Control control, int distance, string hint, Font font, Color color) {
			if (control == null || !control.Visible)
				return null;
			Point target = control.PointToScreen(new Point(control.Width, control.Height / 2));
			return PointTo(target, distance, hint, font, color);
		}

		protected override void OnShown(EventArgs e) {
			base.OnShown(e);
			_Timer.Start();
		}
		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			using (Pen border = new Pen(ControlPaint.Dark(_Color)))
				e.Graphics.DrawRectangle(border, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
			TextRenderer.DrawText(e.Graphics, _Hint, Font, new Point(TextMargin, TextMargin), ForeColor);
		}
		/// <summary>
		/// Fading in raises the opacity a step a tick; then the box stays up; then it fades out (or
		/// closes at once).
		/// </summary>
		void ehTick(object sender, EventArgs e) {
			if (!_Closing && Opacity < MaxOpacity && FadeIn) {
				_Step++;
				Opacity = Math.Min(MaxOpacity, MaxOpacity * _Step / FadeSteps);
				if (Opacity >= MaxOpacity)
					_Timer.Interval = Math.Max(1, StayUpTime);
				return;
			}
			if (!_Closing) {
				_Closing = true;
				_Timer.Interval = FadeInterval;
				_Step = FadeSteps;
			}
			if (FadeOut && _Step > 0) {
				_Step--;
				Opacity = MaxOpacity * _Step / FadeSteps;
				return;
			}
			_Timer.Stop();
			Close();
		}
		protected override void Dispose(bool disposing) {
			if (disposing)
				_Timer.Dispose();
			base.Dispose(disposing);
		}
	}
}
