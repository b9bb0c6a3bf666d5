using System.Drawing;

namespace DevExpress.CodeRush.VSCore10 {
	/// <summary>
	/// The images of this build: the frame that
	/// marks a pressed menu button, drawn over the button's 16x16 face, for the light and the dark
	/// IDE theme.
	/// </summary>
	internal static class Resource {
		static Bitmap CreatePressedFrame(Color border, Color fill) {
			Bitmap bitmap = new Bitmap(16, 16);
			using (Graphics graphics = Graphics.FromImage(bitmap)) {
				graphics.Clear(Color.Transparent);
				using (SolidBrush brush = new SolidBrush(fill))
					graphics.FillRectangle(brush, 1, 1, 14, 14);
				using (Pen pen = new Pen(border))
					graphics.DrawRectangle(pen, 0, 0, 15, 15);
			}
			return bitmap;
		}
		public static Bitmap EnabledButton {
			get { return CreatePressedFrame(Color.FromArgb(51, 153, 255), Color.FromArgb(48, 51, 153, 255)); }
		}
		public static Bitmap EnableButtonDark {
			get { return CreatePressedFrame(Color.FromArgb(0, 122, 204), Color.FromArgb(64, 0, 122, 204)); }
		}
	}
}
