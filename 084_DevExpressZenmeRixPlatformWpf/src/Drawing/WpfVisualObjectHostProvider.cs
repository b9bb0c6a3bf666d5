/*
 * Creates a WpfVisualObjectHost when the context is a WPF Panel; any other context, including
 * null, gets null.
 */
using DevExpress.ZenmeRix.Platform.Drawing;
using System.Windows.Media;
using System.Windows.Controls;

namespace DevExpress.ZenmeRix.Platform.Wpf.Drawing {
	class WpfVisualObjectHostProvider: IVisualObjectHostProvider {
		public IVisualObjectHost CreateVisualObjectHost<T>(T context) {
			Panel container = context as Panel;
			if(container == null) return null;
			return new WpfVisualObjectHost(container);
		}
	}
}
