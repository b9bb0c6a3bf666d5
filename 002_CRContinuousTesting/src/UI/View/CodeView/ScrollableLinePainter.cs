/*
 * Shifts line drawing by the owner's scroll offsets: before each render the start point becomes
 * the negated offsets, so a vertical offset of 120 draws from Y -120.
 */
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;

namespace CR_ContinuousTesting.UI.View.CodeView
{
    public class ScrollableLinePainter : FormattedLinePainter
    {
        public ScrollableLinePainter(Control owner)
            : base(owner)
        {
        }

        public override void BeforeRender(DrawingContext context)
        {
            base.BeforeRender(context);

            IScrollInfo owner = (IScrollInfo)Owner;
            StartX = -owner.HorizontalOffset;
            StartY = -owner.VerticalOffset;
        }
    }
}
