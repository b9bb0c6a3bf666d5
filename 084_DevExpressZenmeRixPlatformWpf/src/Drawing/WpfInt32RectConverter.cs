/*
 * Converts between WPF Int32Rect and the platform Rect through WpfUtils; the casts throw
 * InvalidCastException for arguments of another type.
 */
using DevExpress.ZenmeRix.Platform.Drawing;
using System;

namespace DevExpress.ZenmeRix.Platform.Wpf.Drawing {
	public class WpfInt32RectConverter : IPropertyConverter {
		public object Convert(object src) {
			return WpfUtils.FromWpfInt32Rect((System.Windows.Int32Rect) src);
		}
		public object ConvertBack(object dst) {
			return WpfUtils.ToWpfInt32Rect((Rect) dst);
		}
	}
}
