/*
 * A range binding built from two document points that also keeps each point's position inside its
 * character cell. The row and column go to the base range. The two percentages are passed as x and
 * y fractions to the base geometry calculation.
 */
#region Using Directives

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;

#endregion

namespace DevExpress.ZenmeRix.Gdi.Adornments
{
    class GdiDocPointBinding : GdiRangeBinding
    {
        float startHorzFraction = 0,
            startVertFraction = 0,
            endHorzFraction = 0,
            endVertFraction = 0;

        public GdiDocPointBinding(TextView view, DocPoint start, DocPoint end)
            : base(view, new SourceRange(start.Row, start.Column, end.Row, end.Column))
        {
            // The fractions are multiplied by the cell size. With 0.5 and 0.5 on an 8×16 cell at
            // (100,40), the point lands at (104,48).
            startHorzFraction = start.PercentageOfColumnWidth;
            startVertFraction = start.PercentageOfRowHeight;

            endHorzFraction = end.PercentageOfColumnWidth;
            endVertFraction = end.PercentageOfRowHeight;
        }

        public override ElementFrameGeometry CalculateGeometry()
        {
            return CalculateGeometry(
                new Point(startHorzFraction, startVertFraction),
                new Point(endHorzFraction, endVertFraction)
                );
        }
    }
}
