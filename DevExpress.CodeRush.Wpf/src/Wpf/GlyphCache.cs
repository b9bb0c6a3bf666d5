using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DevExpress.CodeAnalysis;

namespace DevExpress.CodeRush.Wpf {
	/// <summary>
	/// Glyphs this assembly carries, by icon kind and the background colour they are themed for (null
	/// for the plain one): found once, then served from memory. Kinds with no resource image aren't found.
	/// </summary>
	public class GlyphCache {
		readonly Dictionary<KeyValuePair<IconKind, Color?>, ImageSource> images = new Dictionary<KeyValuePair<IconKind, Color?>, ImageSource>();

		public bool TryGet(IconKind kind, Color? background, out ImageSource image) {
			var key = new KeyValuePair<IconKind, Color?>(kind, background);
			lock (images) {
				if (!images.TryGetValue(key, out image)) {
					image = IconService.GetResourceImage(kind);
					BitmapSource bitmap = image as BitmapSource;
					if (bitmap != null && background != null && ImageTheming.ImageThemingUtilities != null)
						image = ImageTheming.ImageThemingUtilities.GetOrCreateThemedBitmapSource(bitmap, background.Value, true, Colors.Transparent);
					images[key] = image;
				}
			}
			return image != null;
		}
	}
}
