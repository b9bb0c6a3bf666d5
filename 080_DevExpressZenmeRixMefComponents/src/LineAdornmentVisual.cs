/*
 * Renders a text view adornment as a single blue WPF line drawn between the start and end points
 * of the adornment's computed geometry.
 */
using DevExpress.ZenmeRix.Adornments;
using Microsoft.VisualStudio.Text.Editor;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace DevExpress.ZenmeRix.MefComponents {
	class LineAdornmentVisual : AdornmentVisual {	   
		public override UIElement CreateVisual(IWpfTextView view, TextViewAdornment adornment) {
			if(adornment == null)
				return null;
			Line result = new Line();
			result.Stroke = Brushes.Blue;
			ElementFrameGeometry geometry = adornment.CalculateGeometry();
			// The line's endpoints are taken from the geometry returned by ToLocation, not from
			// the geometry as first calculated.
			geometry = geometry.ToLocation();
			result.X1 = geometry.StartPoint.X;
			result.Y1 = geometry.StartPoint.Y;
			result.X2 = geometry.EndPoint.X;
			result.Y2 = geometry.EndPoint.Y;
			return result;
		}
	}
}
