/*
 * Binds an adornment to a span given by two document points, keeping each point's position within
 * its character cell. The constructor passes the rows and columns to the base span binding as a
 * source range and stores the four cell fractions. CalculateGeometry hands those fractions to the
 * base geometry overload as start and end points.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Adornments.Bindings;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.ZenmeRix.TextClassification;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Tagging;

namespace DevExpress.ZenmeRix.MefComponents
{
	public class SpanDocPointBinding : SpanCodeBinding
	{
		private float startHorzFraction;
		private float startVertFraction;
		private float endHorzFraction;
		private float endVertFraction;

		public SpanDocPointBinding(TextView view, DocPoint start, DocPoint end)
			: base(view, new SourceRange(start.Row, start.Column, end.Row, end.Column))
		{
			startHorzFraction = start.PercentageOfColumnWidth;
			startVertFraction = start.PercentageOfRowHeight;
			endHorzFraction = end.PercentageOfColumnWidth;
			endVertFraction = end.PercentageOfRowHeight;
		}

		public override ElementFrameGeometry CalculateGeometry()
		{
			// These points are not pixel coordinates: X carries the column-width share and Y the
			// row-height share of each end.
			return CalculateGeometry(new Point(startHorzFraction, startVertFraction), new Point(endHorzFraction, endVertFraction));
		}
	}
}
