using System.Windows.Media;
using DevExpress.CodeAnalysis;

namespace DevExpress.CodeRush.Wpf {
	/// <summary>The IDE's images: the glyph of an icon kind, and the image moniker of a file by its name.</summary>
	public interface IGlyphService {
		ImageSource GetGlyph(IconKind kind);
		object GetImageMonikerForFile(string fileName);
	}
}
