/*
 * Draws formatted lines and text spans for an owning control, with a settable start position,
 * render transform and background. The drawing context reaches it through BeforeRender, and
 * AfterRender is the matching call.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
namespace CR_ContinuousTesting.UI.View.CodeView
{
    public interface IFormattedLinePainter
    {
        Control Owner { get; }
        double StartY { get; set; }
        double StartX { get; set; }
        DrawingContext Context { get; }
        Transform RenderTransform { get; set; }
        Brush Background { get; set; }

        void BeforeRender(DrawingContext context);
        void RenderFormattedText(FormattedTextSpan text, Point point, IFormattedLine line);
        void RenderLine(IFormattedLine line);
        void AfterRender();
    }
}
