/*
 * Subclasses the block-points binding without adding behavior; its constructor passes the view,
 * start point and end point unchanged to the base.
 */
using DevExpress.CodeRush.Core.Adornments.Bindings;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;

namespace DevExpress.ZenmeRix.Gdi.Adornments {
	class GdiBlockPointsBinding : BlockPointsBinding {
		public GdiBlockPointsBinding(TextView view, SourcePoint startPoint, SourcePoint endPoint)
			: base(view, startPoint, endPoint) {
		}
	}
}
