/*
 * Turns WPF brushes into color text: GetColorReference picks a hook by brush type, and a subclass
 * overrides the hooks, because the base versions throw NotImplementedException.
 */
using System;
using System.Windows.Media;
namespace CR_XamlPaste
{
    public abstract class ConverterBase
    {
        protected virtual string GetLinearGradientBrushColor(LinearGradientBrush brush)
        {
            throw new NotImplementedException();
        }
        protected virtual string GetSolidBrushColor(SolidColorBrush brush)
        {
            throw new NotImplementedException();
        }
        protected string GetColorReference(Brush brush)
        {
            // Null and any other brush type, such as a RadialGradientBrush, give "none".
            string color = "none";
            if (brush == null)
                return color;
            if (brush is LinearGradientBrush)
                color = GetLinearGradientBrushColor((LinearGradientBrush)brush);
            else if (brush is SolidColorBrush)
                color = GetSolidBrushColor((SolidColorBrush)brush);
            return color;
        }
    }
}
