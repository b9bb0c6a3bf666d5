/*
 * Makes lower-contrast versions of colors by blending them toward mid gray and then applying an
 * alpha value. The shorter overloads use opacity 255 and take their blend percentages from
 * CodeEmphasisSettings.
 */
using System.Drawing;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace DevExpress.CodeRush.UserControls
{
    // Set the contrast of a color.
    public class Contrast
    {
        public static Color Lower(Color color)
        {
            int defaultOpacity = 255;
            return Lower(color, defaultOpacity);
        }

        public static Color Lower(Color color, int opacity)
        {
            return Lower(color, opacity, CodeEmphasisSettings.Instance.LowContrastBlendPercent);
        }

        /// <summary>
        /// percentOfOriginalColor goes to CodeRush's Blend with gray (128,128,128); the blended RGB
        /// is kept and opacity becomes its alpha.
        /// </summary>
        public static Color Lower(Color color, int opacity, byte percentOfOriginalColor)
        {
            Color contrastColor = DevExpress.CodeRush.Core.CodeRush.Color.Blend(color, Color.FromArgb(128, 128, 128), percentOfOriginalColor);
            return Color.FromArgb(opacity, contrastColor);
        }

        public static Color EvenLower(Color color)
        {
            int defaultOpacity = 255;
            return EvenLower(color, defaultOpacity);
        }

        /// <summary>
        /// Works like Lower but uses the EvenLowerContrastBlendPercent setting in place of
        /// LowContrastBlendPercent.
        /// </summary>
        public static Color EvenLower(Color color, int opacity)
        {
            return Lower(color, opacity, CodeEmphasisSettings.Instance.EvenLowerContrastBlendPercent);
        }
    }
}
