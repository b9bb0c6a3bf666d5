/*
 * An adornment tied to a source range in a text view that draws one line in the given color under
 * the range. The range binding passed to the base class supplies the geometry Render uses, and
 * TextView exposes the view it was created for.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace CR_ClickIdentifer
{
    
    /// <summary>
    /// Draws underline.
    /// </summary>
    public class LineAdornment : VisualObjectAdornment
    {
        private readonly ColorProperty _Color;
        private readonly TextView _View;
        public LineAdornment(TextView textView, SourceRange range, Color color)
            : base(CodeRush.Adornments.BindingManager.CreateRangeBinding(textView, range))
        {
            _Color = new ColorProperty(color);
            _View = textView;
        }
        public override void Render(IDrawingSurface context)
        {
            ElementFrameGeometry frameGeometry = CalculateGeometry();
            frameGeometry = frameGeometry.ToLocation();
            // The line runs from the bottom-left of the start rectangle to the bottom-left of the
            // end rectangle.
            context.DrawLine(_Color, frameGeometry.StartRect.BottomLeft, frameGeometry.EndRect.BottomLeft);
        }
        public TextView TextView
        {
            get { return _View; }
        }
    }





}
