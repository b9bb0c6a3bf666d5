/*
 * Relays invalidation from visual objects: a bounded request goes to the owning layer's
 * Invalidate, while the parameterless one invalidates only this control.
 */
using System.Windows.Forms;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.ZenmeRix.Gdi.TextViews {
	class InvalidationListener : Control, IInvalidationListener {
		GdiLayerBase _Layer;
		public InvalidationListener(GdiLayerBase layer) {
			_Layer = layer;
		}
		#region IInvalidationListener
		public void Invalidate(Rect bounds) {
			if (_Layer != null)
				_Layer.Invalidate(bounds);
		}
		void IInvalidationListener.Invalidate() {
			base.Invalidate();
		}
		#endregion
	}
}
