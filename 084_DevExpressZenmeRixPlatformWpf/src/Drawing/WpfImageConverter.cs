/*
 * Converts between WPF ImageSource and the platform Image via WpfUtils; both directions use
 * as-casts, so a null or wrong-typed argument reaches WpfUtils as null.
 */
using DevExpress.ZenmeRix.Platform.Drawing;
using System;
using System.Windows.Media;

namespace DevExpress.ZenmeRix.Platform.Wpf.Drawing {
	public class WpfImageConverter : IPropertyConverter {
		public object Convert(object src) {
			ImageSource imageSource = src as ImageSource;
			return WpfUtils.FromWpfImageSource(imageSource);
		}
		public object ConvertBack(object dst) {
			Image image = dst as Image;
			return WpfUtils.ToWpfImageSource(image);
		}
	}
}
