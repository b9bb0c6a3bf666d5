using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DevExpress.CodeRush.Wpf {
	/// <summary>Recolours an image for a background (the IDE's theming of its images).</summary>
	public interface IImageThemingUtilities {
		BitmapSource GetOrCreateThemedBitmapSource(BitmapSource inputImage, Color backgroundColor, bool isEnabled, Color grayscaleBiasColor);
	}
}
