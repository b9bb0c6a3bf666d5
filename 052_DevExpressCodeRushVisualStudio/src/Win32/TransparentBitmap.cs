using System.Drawing;

namespace DevExpress.CodeRush.Win32
{
	/// <summary>
	/// A toolbar bitmap without an alpha channel: its bottom-left pixel names the colour that
	/// stands for transparency, as the IDE's command bar images are drawn.
	/// </summary>
	public class TransparentBitmap
	{
		public TransparentBitmap(Bitmap bitmap)
		{
			Bitmap = bitmap;
			TransparentColor = bitmap.Width > 0 && bitmap.Height > 0 ? bitmap.GetPixel(0, bitmap.Height - 1) : Color.Transparent;
		}

		public Bitmap Bitmap { get; private set; }
		public Color TransparentColor { get; private set; }
	}
}
