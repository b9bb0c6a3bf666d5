/*
 * Manages editor margins for GDI-painted text views by treating each margin as a named layer in
 * the view painter's layer manager. Presence checks and removal resolve the view to that manager
 * and act on the layer registered under a fixed name such as "CR_TopMargin". A view that is not a
 * GdiTextView, or that has no painter or manager yet, yields null, false or no action.
 */
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Margins;
using DevExpress.ZenmeRix.Gdi.TextViews;

namespace DevExpress.ZenmeRix.Gdi.Margins {
	internal class GdiMarginsEngine : IMarginsEngine {
		#region IMarginsEngine Members

		private bool HasMargin(TextView view, string name) {
			return (GetMargin(view, name) != null);
		}
		/// <summary>
		/// Returns null instead of throwing when the painter or its layer manager has not been
		/// created yet, so HasMargin reports false for such views.
		/// </summary>
		private GdiLayerBase GetMargin(TextView view, string name) {
			GdiTextView gdiView = view as GdiTextView;
			if ((gdiView == null) || (gdiView.Painter == null) || (gdiView.Painter.LayerManager == null))
				return null;
			return gdiView.Painter.LayerManager.GetLayer(name);
		}
		/// <summary>
		/// The layer is unregistered before it is closed, so the manager stops rendering it before
		/// its resources go away; a name with no layer is a no-op, so repeated removal does
		/// nothing.
		/// </summary>
		private void RemoveMargin(TextView view, string name) {
			GdiTextView gdiView = view as GdiTextView;
			if ((gdiView == null) || (gdiView.Painter == null) || (gdiView.Painter.LayerManager == null))
				return;
			GdiLayerBase layer = gdiView.Painter.LayerManager.GetLayer(name);
			if (layer != null) {
				gdiView.Painter.LayerManager.UnRegisterLayer(layer);
				layer.Close();
			}
		}


		public IComplexMarginPart AddLeftMargin(TextView view) {
			return null;
		}

		public IComplexMarginPart AddRightMargin(TextView view) {
			return null;
		}

		public IComplexMarginPart AddBottomMargin(TextView view) {
			return null;
		}

		public IComplexMarginPart AddTopMargin(TextView view, int size) {
			GdiTextView gdiView = view as GdiTextView;
			if ((gdiView == null) || (gdiView.Painter == null) || (gdiView.Painter.LayerManager == null))
				return null;
			// An existing top margin layer is returned as is, so a second call gives back the same
			// layer and its size argument has no effect.
			GdiTopMarginLayer layer = gdiView.Painter.LayerManager.GetLayer("CR_TopMargin") as GdiTopMarginLayer;
			if (layer != null)
				return layer;
			layer = new GdiTopMarginLayer(view, size);
			// The new layer is registered with the painter's manager, which renders "CR_TopMargin"
			// during PaintMargins, and also with the CodeRush margin service for this view.
			gdiView.Painter.LayerManager.RegisterLayer(layer);
			global::DevExpress.CodeRush.Core.CodeRush.Margins.RegisterMargin(view, layer);
			return layer;
		}

		public void RemoveLeftMargin(TextView view) {
			RemoveMargin(view, "CR_LeftMargin");
		}

		public void RemoveRightMargin(TextView view) {
			RemoveMargin(view, "CR_RightMargin");
		}

		public void RemoveBottomMargin(TextView view) {
			RemoveMargin(view, "CR_BottomMargin");
		}

		public void RemoveTopMargin(TextView view) {
			RemoveMargin(view, "CR_TopMargin");
		}

		public bool HasLeftMargin(TextView view) {
			return HasMargin(view, "CR_LeftMargin");
		}

		public bool HasRightMargin(TextView view) {
			return HasMargin(view, "CR_RightMargin");
		}

		public bool HasBottomMargin(TextView view) {
			return HasMargin(view, "CR_BottomMargin");
		}

		public bool HasTopMargin(TextView view) {
			return HasMargin(view, "CR_TopMargin");
		}
		#endregion
	}
}
