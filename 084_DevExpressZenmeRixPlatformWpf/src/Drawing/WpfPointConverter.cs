/*
 * Converts between WPF Point and the platform Point through WpfUtils; the casts throw for
 * arguments of another type.
 */
using DevExpress.ZenmeRix.Platform.Drawing;
using System;

namespace DevExpress.ZenmeRix.Platform.Wpf.Drawing {
	public class WpfPointConverter : IPropertyConverter {
		public object Convert(object src) {
			return WpfUtils.FromWpfPoint((System.Windows.Point) src);
		}
		public object ConvertBack(object dst) {
			return WpfUtils.ToWpfPoint((Point) dst);
		}
	}
}
