using System;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Color = System.Windows.Media.Color;

namespace DevExpress.CodeRush.Wpf {
	/// <summary>Images the engine's parts show: resource images of this assembly, and conversions.</summary>
	public static class ImageHelper {
		/// <summary>
		/// The image this assembly carries under Images/&lt;path&gt;.png (themed for the current
		/// background when asked); null when it has none.
		/// </summary>
		public static ImageSource CreateImage(string path, bool themed) {
			if (string.IsNullOrEmpty(path))
				return null;
			Uri uri = new Uri("pack://application:,,,/DevExpress.CodeRush.Wpf;component/Images/" + path + ".png", UriKind.Absolute);
			BitmapSource bitmap;
			try {
				bitmap = BitmapFrame.Create(Application.GetResourceStream(uri)?.Stream ?? Stream.Null);
			} catch (Exception) {
				return null;
			}
			if (themed && ImageTheming.ImageThemingUtilities != null)
				return ImageTheming.ImageThemingUtilities.GetOrCreateThemedBitmapSource(bitmap, GetImageBackgroundColor(), true, Colors.Transparent);
			return bitmap;
		}
		/// <summary>The background images are themed for: the dark theme's or the light one's.</summary>
		public static Color GetImageBackgroundColor() {
			return UIThemeHolder.Instance.IsDarkTheme ? Color.FromRgb(0x25, 0x25, 0x26) : Color.FromRgb(0xF5, 0xF5, 0xF5);
		}
		public static Bitmap BitmapSourceToBitmap(BitmapSource source) {
			if (source == null)
				return null;
			using (MemoryStream stream = new MemoryStream()) {
				PngBitmapEncoder encoder = new PngBitmapEncoder();
				encoder.Frames.Add(BitmapFrame.Create(source));
				encoder.Save(stream);
				stream.Position = 0;
				using (Bitmap bitmap = new Bitmap(stream))
					return new Bitmap(bitmap);
			}
		}
	}
}
