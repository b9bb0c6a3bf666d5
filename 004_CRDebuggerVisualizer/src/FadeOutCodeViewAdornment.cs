/*
 * Covers an element frame's bounds with a nearly opaque rectangle in the editor's background
 * color, so the code beneath appears faded out.
 */
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace CR_DebuggerVisualizer
{
    internal class FadeOutCodeViewAdornment : VisualObjectAdornment
    {
        public FadeOutCodeViewAdornment(string feature, IElementFrame frame) : base(feature, frame) { }
        public override void Render(IDrawingSurface context, ElementFrameGeometry geometry)
        {
            // The same level is passed twice to the draw call; lower values let more code show
            // through.
            double opacityLevel = 0.9;
            Color color = Color.ConvertFrom(CodeRush.VSSettings.BackgroundColor);
            context.DrawRectangle(color, opacityLevel, (ColorProperty)null, opacityLevel, 1d, geometry.Bounds);
        }
    }
}
