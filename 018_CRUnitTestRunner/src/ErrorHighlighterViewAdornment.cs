/*
 * Draws a solid block of one color in an editor adornment. The constructor stores the line
 * rectangle and color, and each render paints them.
 */
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace CR_UnitTestRunner
{
    public class ErrorHighlighterViewAdornment : VisualObjectAdornment
    {
        private Rect _Rect;
        private Color _Color;

        public ErrorHighlighterViewAdornment(string feature, IElementFrame frame, Rect lineRect, Color color ) : base(feature, frame)
        {

            _Rect = lineRect;
            _Color = color;

        }

        public override void Render(IDrawingSurface context)
        {
            ElementFrameGeometry frame = CalculateGeometry();
            Point location = frame.ToLocation().Location;

            // Only the width and height of the stored rectangle are used. The block is drawn from
            // the surface origin, with the color passed as both arguments.
            Rect rect = new Rect( 0, 0, _Rect.Width, _Rect.Height );
            context.DrawRectangle(_Color, _Color, rect);
        }
    }
}
