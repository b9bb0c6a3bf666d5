/*
 * Supplies a location for a visual object from an element frame; it recomputes the frame's
 * geometry on each request and falls back to Point.Zero when the frame or geometry is null.
 */
#pragma warning disable 1591

using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.ZenmeRix.Gdi.TextViews {
	internal class ElementFrameLocationProvider : ILocationProvider {
		IElementFrame _Frame;
		public ElementFrameLocationProvider(IElementFrame frame) {
			_Frame = frame;
		}
		#region ILocationProvider
		public Point GetLocation() {
			if (_Frame == null) {
				return Point.Zero;
			}
			ElementFrameGeometry geometry = _Frame.CalculateGeometry();
			if (geometry == null) {
				return Point.Zero;
			}
			return geometry.Location;
		}
		#endregion
	}
}
