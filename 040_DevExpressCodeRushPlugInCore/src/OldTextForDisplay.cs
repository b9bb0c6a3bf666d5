/*
 * Highlights a source range with a translucent blue box. OldTextForDisplay sets the outline and
 * fill colours and, for each text view, wraps Range in an OldTextForDisplayDocAdornment. That
 * adornment's NewAdornment supplies the OldTextForDisplayAdornment that paints the box.
 */
namespace DevExpress.CodeRush.PlugInCore
{
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.StructuralParser;
    using DevExpress.ZenmeRix.Adornments;
    using DevExpress.ZenmeRix.Platform.Drawing;

    #region OldTextForDisplayDocAdornment

    public class OldTextForDisplayDocAdornment : CodeDocumentAdornment
    {
        public OldTextForDisplayDocAdornment(SourceRange range)
            : base(range)
        {
        }

        protected override TextViewAdornment NewAdornment(string feature, IElementFrame binding)
            => new OldTextForDisplayAdornment(binding);
    }
    #endregion

    #region OldTextForDisplayAdornment

    public class OldTextForDisplayAdornment : CodeViewAdornment
    {
        public OldTextForDisplayAdornment(IElementFrame binding)
            : base(binding)
        {
        }
        public override void Render(IDrawingSurface context)
        {
            ElementFrameGeometry geometry = CalculateGeometry();
            geometry = geometry.ToLocation();
            // The box starts at the top-left of the start rectangle and spans horizontally to the
            // left edge of the end rectangle, with the geometry's full height.
            Rect displayRect = new Rect(geometry.StartRect.TopLeft, new Size(geometry.EndRect.Left - geometry.StartRect.Left, geometry.Size.Height));
            context.DrawRectangle(FillColor, OutlineColor, displayRect);
        }
    }
    #endregion

    public class OldTextForDisplay : SimpleViewAdornment
    {
        public OldTextForDisplay()
        {
            OutlineColor = Colors.DodgerBlue;
            // Alpha 88 keeps the fill translucent so the highlighted text stays readable beneath
            // it.
            FillColor = Color.FromArgb(88, Colors.AliceBlue);
        }

        protected override CodeViewAdornment CreateCodeViewAdornment(TextView textView)
            => new OldTextForDisplayDocAdornment(Range).CreateTextViewAdornment(textView) as CodeViewAdornment;
    }
}
