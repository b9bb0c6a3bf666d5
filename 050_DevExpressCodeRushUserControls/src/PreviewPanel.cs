namespace DevExpress.CodeRush.UserControls {
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// The panel an option page draws its preview on (in its Paint handler): double-buffered, so the
	/// preview doesn't flicker while it is redrawn, with a one-pixel border of BorderColor.
	/// </summary>
	public class PreviewPanel : Panel {
		Color _BorderColor = SystemColors.ControlDark;

		public PreviewPanel() {
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
		}

		/// <summary>The colour of the border drawn around the preview.</summary>
		public Color BorderColor {
			get { return _BorderColor; }
			set {
				if (_BorderColor == value)
					return;
				_BorderColor = value;
				Invalidate();
			}
		}

		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			using (Pen pen = new Pen(_BorderColor))
				e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
		}
	}
}
