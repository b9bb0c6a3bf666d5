using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace CR_CodeIssueUI {
	/// <summary>
	/// The small triangle beside an issue's caption in the code fix hint and the document bar's issue rows:
	/// a click on it opens the issue's suppressions; drawn darker while the mouse is
	/// over it or the hint's keyboard focus is on it.
	/// </summary>
	internal class SuppressTriangle : Control {
		static readonly Size _DefaultSize = new Size(9, 9);
		bool _IsFocused;
		bool _IsHot;

		public SuppressTriangle() {
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
			BackColor = Color.Transparent;
			Size = _DefaultSize;
			Cursor = Cursors.Hand;
		}

		public static new Size DefaultSize {
			get { return _DefaultSize; }
		}

		public bool IsFocused {
			get { return _IsFocused; }
			set {
				if (_IsFocused == value)
					return;
				_IsFocused = value;
				Invalidate();
			}
		}

		protected override void OnMouseEnter(EventArgs e) {
			_IsHot = true;
			Invalidate();
			base.OnMouseEnter(e);
		}
		protected override void OnMouseLeave(EventArgs e) {
			_IsHot = false;
			Invalidate();
			base.OnMouseLeave(e);
		}

		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			// pointing down, its base along the top
			Point[] points = new Point[] {
				new Point(1, 2),
				new Point(Width - 1, 2),
				new Point(Width / 2, Height - 2)
			};
			Color color = _IsFocused || _IsHot ? Color.FromArgb(64, 64, 64) : Color.FromArgb(150, 150, 150);
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			using (SolidBrush brush = new SolidBrush(color))
				e.Graphics.FillPolygon(brush, points);
		}
	}
}
