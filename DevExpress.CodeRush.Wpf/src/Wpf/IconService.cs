using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DevExpress.CodeAnalysis;

namespace DevExpress.CodeRush.Wpf {
	/// <summary>
	/// The icons of icon kinds: the glyph service's (the IDE's, set while it runs), or the image this
	/// assembly carries as a resource (Images/Icons/&lt;kind&gt;.png), loaded once.
	/// </summary>
	public static class IconService {
		static readonly Dictionary<IconKind, ImageSource> resourceImages = new Dictionary<IconKind, ImageSource>();

		public static IGlyphService GlyphService { get; set; }

		public static ImageSource GetGlyph(IconKind kind) {
			return GlyphService?.GetGlyph(kind);
		}
		/// <summary>The resource image of the kind; null when the assembly has none for it.</summary>
		public static ImageSource GetResourceImage(IconKind kind) {
			lock (resourceImages) {
				ImageSource image;
				if (!resourceImages.TryGetValue(kind, out image))
					resourceImages[kind] = image = ImageHelper.CreateImage("Icons/" + kind, false);
				return image;
			}
		}
	}
}
