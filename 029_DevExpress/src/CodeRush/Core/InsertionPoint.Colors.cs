using System.Drawing;

namespace DevExpress.CodeRush.Core {
	public partial class InsertionPoint {
		/// <summary>An insertion point painted in the given colours and opacities (create method stub's designer code).</summary>
		public InsertionPoint(Color lineColor, int lineOpacity, int arrowFillOpacity, Color arrowLineColor, Color arrowFillColor) {
			LineColor = lineColor;
			LineOpacity = lineOpacity;
			ArrowFillOpacity = arrowFillOpacity;
			ArrowLineColor = arrowLineColor;
			ArrowFillColor = arrowFillColor;
		}
	}
}
