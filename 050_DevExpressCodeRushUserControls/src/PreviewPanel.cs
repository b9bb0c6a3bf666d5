using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.CodeRush.UserControls {
	/// <summary>
	/// The options pages' preview (for 019's member icons page and 015's XML
	/// comment painter page): a flicker-free panel that its page paints through its Paint event, framed by a
	/// one-pixel border in BorderColor drawn after the page's painting.
	/// </summary>
	public class PreviewPanel : FlickerFreePanel {
		Color _BorderColor = SystemColors.ControlDark;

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
