/*
 * Forwards zoom requests to a delegate and keeps the zoom level captured when the wrapper was
 * made. RefreshView zooms 50 above that level and back, so a level of 100 gives ZoomTo(150) and
 * then ZoomTo(100).
 */
using System;
using DevExpress.CodeRush.Core;

namespace DevExpress.ZenmeRix.MefComponents
{
	class EditorOperations : IEditorOperations
	{
        Action<double> _ZoomToAction;
		double _ZoomLevel;
        void RefreshViewHack() {
            ZoomTo(_ZoomLevel + 50);
            ZoomTo(_ZoomLevel);
        }
		internal void SetZoomToAction(Action<double> action) {
			// A null action is ignored, so any earlier delegate stays in place.
			if (action == null) return;
			_ZoomToAction = action;
		}
		internal void SetZoomLevel(double zoomLevel) {
			_ZoomLevel = zoomLevel;
		}
		#region IEditorOperations
		public void ZoomTo(double zoomLevel) {
			if (_ZoomToAction == null) return;
			_ZoomToAction.Invoke(zoomLevel);
		}
        public void RefreshView() {
            RefreshViewHack();
        }
		#endregion
	}
}
