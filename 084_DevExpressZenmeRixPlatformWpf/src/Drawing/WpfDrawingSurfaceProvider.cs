/*
 * Implements IDrawingSurfaceProvider with a CreateDrawingSurface that returns null for every
 * context it is given.
 */
using DevExpress.ZenmeRix.Platform.Drawing;
using System.Windows.Media;

namespace DevExpress.ZenmeRix.Platform.Wpf.Drawing {
	class WpfDrawingSurfaceProvider: IDrawingSurfaceProvider {
		#region IDrawingSurfaceProvider Members

		public IDrawingSurface CreateDrawingSurface<T>(T context) {
			return null;
		}

		#endregion
	}
}
