/*
 * Draws an underline along a rectangle's bottom edge in a given color, either as one line or as a
 * three-row glow. The color is converted to hue/saturation/lightness on a 0–255 scale and first
 * clamped so every later lightness and saturation step stays in range. Each row is drawn as
 * several stacked lines, each inset further from both ends, with colors derived from that same
 * base. Every color helper snapshots the shared GdiHueSatLight and restores it in finally, so each
 * line starts from the clamped base. Lightness is mirrored when the editor background is dark.
 */
using System;
using System.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.UserControls;

namespace ElmeLix
{
    public class GdiGlowingUnderline
    {
        //Lines shift
        const int INT_FirstLineMaxShiftCount = 4;
        /// <summary>
        /// Row line counts: the top row draws four lines (shifts 0–3), and the middle and bottom
        /// rows draw two each (shifts 0–1).
        /// </summary>
        const int INT_SecondLineMaxShiftCount = 2;
        const int INT_ThirdLineMaxShiftCount = 2;

        /// <summary>
        /// These are 0–255 amounts. 126 is the largest lightness raise (bottom row, shift 0), 20 is
        /// the darkening at top-row shift 3, and 97 is the saturation cut on the top row.
        /// </summary>
        const int INT_PositiveLightDistance = 126;
        const int INT_NegativeLightDistance = 20;
        const int INT_SatDistance = 97;

        const double MinLightOrSatValue = 0;
        const double MaxLightOrSatValue = 255;

        //simple values to calculate lightness and saturation
        private static void ValidateValueBorders(ref double value)
        {
            // Clamps to 0–255. The literal 0 equals MinLightOrSatValue.
            if (value < 0) value = 0;
            else if (value > MaxLightOrSatValue)
                value = MaxLightOrSatValue;
        }

        private static void IncreaseSaturation(GdiHueSatLight light, double value)
        {
            // Saturation is a 0–1 fraction that is scaled to 0–255, adjusted, clamped and scaled
            // back. For example, 0.4 becomes 102, adding −97 gives 5, and the result is 5/255 ≈
            // 0.02.
            double result = light.Saturation * MaxLightOrSatValue + value;
            ValidateValueBorders(ref result);
            light.Saturation = result / MaxLightOrSatValue;
        }

        private static void IncreaseLightness(GdiHueSatLight light, double value)
        {
            double result = light.Lightness * MaxLightOrSatValue + value;
            ValidateValueBorders(ref result);
            light.Lightness = result / MaxLightOrSatValue;
        }

        //---------------Get colors methods----------------------------

        private static Color GetARGBColor(GdiHueSatLight light)
        {
            // Each call reads the editor background, and on a dark background lightness is
            // mirrored, so 0.3 becomes 0.7. This mutates light, which is why callers restore it in
            // finally.
            if (!HasLightEditorBackground)
                light.Lightness = 1 - (light.Lightness);

            return light.AsRGB;
        }

        private static Color GetBaseLineColor(GdiHueSatLight light)
        {
            // The snapshot is needed even with no adjustment, because GetARGBColor may flip
            // lightness.
            GdiHueSatLightSettings settings = new GdiHueSatLightSettings(light);

            try
            {
                return GetARGBColor(light);
            }
            finally
            {
                settings.RestoreHueSatLighSettings(light);
            }
        }

        private static Color GetTopLineColor(GdiHueSatLight light, byte shift)
        {
            GdiHueSatLightSettings settings = new GdiHueSatLightSettings(light);
            try
            {
                double lightValue = 0;
                double satValue = 0;
                // Top row by shift: 0, 1 and 2 raise lightness by 87, 52 and 15 and cut saturation
                // by 97. Shift 3 (default) lowers lightness by 20 and leaves saturation at 0, so
                // the clamped value is unchanged.
                switch (shift)
                {
                    case 0:
                        lightValue = 87;
                        satValue = -INT_SatDistance;
                        break;
                    case 1:
                        lightValue = 52;
                        satValue = -INT_SatDistance;
                        break;
                    case 2:
                        lightValue = 15;
                        satValue = -INT_SatDistance;
                        break;
                    default:
                        lightValue = -INT_NegativeLightDistance;
                        break;
                }

                IncreaseLightness(light, lightValue);
                IncreaseSaturation(light, satValue);
                return GetARGBColor(light);
            }
            finally
            {
                settings.RestoreHueSatLighSettings(light);
            }
        }

        private static Color GetMiddleLineColor(GdiHueSatLight light, byte shift)
        {
            GdiHueSatLightSettings settings = new GdiHueSatLightSettings(light);
            try
            {
                double lightValue = 0;
                // Middle row: shift 0 raises lightness by 91, and any other shift raises it by 21.
                if (shift == 0)
                {
                    lightValue = 91;
                }
                else
                {
                    lightValue = 21;
                }

                IncreaseLightness(light, lightValue);
                return GetARGBColor(light);
            }
            finally
            {
                settings.RestoreHueSatLighSettings(light);
            }
        }

        private static Color GetBottomLineColor(GdiHueSatLight light, byte shift)
        {
            GdiHueSatLightSettings settings = new GdiHueSatLightSettings(light);
            try
            {
                double lightValue = 0;

                // Bottom row: shift 0 raises lightness by 126, and any other shift raises it by
                // 103.
                if (shift == 0)
                {
                    lightValue = INT_PositiveLightDistance;
                }
                else
                {
                    lightValue = 103;
                }

                IncreaseLightness(light, lightValue);
                return GetARGBColor(light);
            }
            finally
            {
                settings.RestoreHueSatLighSettings(light);
            }
        }
        
        //-------------------------------------------------------------
        private delegate Color ColorDefinitionHandler(GdiHueSatLight light, byte shift);

        //Paint methods

        private static void PaintLine(Graphics gr, GdiHueSatLight light,
            Point start, Point end, byte shift, 
            ColorDefinitionHandler colorFunc)
        {
            // Each shift pulls both ends inward by that many pixels. For example, 10..50 with
            // shift 2 becomes 12..48. Both ends take start.Y, so the line is horizontal.
            start = new Point(start.X + shift, start.Y);
            end = new Point(end.X - shift, start.Y);

            Color lineColor = colorFunc(light, shift);

            // A new pen is created and disposed for every line.
            using (Pen bottomLinePen = new Pen(lineColor))
            {
                gr.DrawLine(bottomLinePen, start, end);
            }
        }

        private static void PaintGlowingLine(Graphics gr, GdiHueSatLight light,
            Point start, Point end)
        {
            // The lines share one y and are drawn from shift 0 to 3. Each shorter line overdraws
            // the centre of the one before, so the outermost pixel shows the shift-0 color and the
            // middle shows the shift-3 color.
            for (byte index = 0; index <= INT_FirstLineMaxShiftCount - 1; index++)
            {
                PaintLine(gr, light, start, end, index, GetTopLineColor);
            }
                
            // Point is a struct, so Offset moves only these local copies one row down for the next
            // row. The glow therefore spans rect.Bottom to rect.Bottom + 2.
            start.Offset(0, 1);
            end.Offset(0, 1);

            for (byte index = 0; index <= INT_SecondLineMaxShiftCount - 1; index++)
            {
                PaintLine(gr, light, start, end, index, GetMiddleLineColor);
            }
                
            start.Offset(0, 1);
            end.Offset(0, 1);

            for (byte index = 0; index <= INT_ThirdLineMaxShiftCount - 1; index++)
            {
                PaintLine(gr, light, start, end, index, GetBottomLineColor);
            }
        }

        private static void PaintSingleLine(Graphics gr, GdiHueSatLight light,
            Point start, Point end)
        {//Paint single line. Base line color will be used

            // The single line uses the base color after Paint's clamping; only the dark-background
            // mirroring is applied.
            using (Pen bottomLinePen = new Pen(GetBaseLineColor(light)))
            {
                gr.DrawLine(bottomLinePen, start, end);
            }
        }



        private static void AlineSaturationWithBorders(ref double saturation)
        {
            // Saturation below 97 is raised to 97, so the top row's −97 step cannot go below 0.
            // For example, 40 becomes 97 and 200 stays 200.
            double result = saturation - INT_SatDistance;
            if (result < 0)
            {
                saturation = INT_SatDistance;
            }

            ValidateValueBorders(ref saturation);
        }

        private static void AlineSaturationWithBorders(GdiHueSatLight light)
        {
            double result = light.Saturation * MaxLightOrSatValue;
            AlineSaturationWithBorders(ref result);

            light.Saturation = result / MaxLightOrSatValue;
        }



        private static void AlineLightnessWithBorders(ref double lightness)
        {
            // This keeps lightness within 20..129. If adding 126 would pass 255, lightness becomes
            // 129; if subtracting 20 would go below 0, it becomes 20. For example, 200 becomes 129
            // and 10 becomes 20.
            double result = MaxLightOrSatValue - (lightness + INT_PositiveLightDistance);
            if (result < 0)
            {
                lightness = MaxLightOrSatValue - INT_PositiveLightDistance;
            }

            result = lightness - INT_NegativeLightDistance;
            if (result < 0)
            {
                lightness = INT_NegativeLightDistance;
            }

            ValidateValueBorders(ref lightness);
        }

        private static void AlineLightnessWithBorders(GdiHueSatLight light)
        {
            double result = light.Lightness * MaxLightOrSatValue;
            AlineLightnessWithBorders(ref result);

            light.Lightness = result / MaxLightOrSatValue;
        }

        /// <summary>
        /// define is user use light editor background
        /// </summary>
        private static Boolean HasLightEditorBackground
        {
            get
            {
                // The background is read from the Visual Studio settings on every access, so each
                // color call reflects the current theme.
                Color bkColor = CodeRush.VSSettings.BackgroundColor;
                GdiHueSatLight bkLight = new GdiHueSatLight(bkColor);

                return bkLight.IsLight;
            }
        }

        /// <summary>
        /// Paints glowing under line with default glowing value
        /// </summary>
        /// <param name="gr"></param>
        /// <param name="color"></param>
        /// <param name="rect"></param>
        public static void Paint(Graphics gr, Color color, Rectangle rect)
        {
            // Glowing is the default.
            Paint(gr, color, rect, true);
        }
        /// <summary>
        /// Paint underline
        /// </summary>
        /// <param name="gr"></param>
        /// <param name="color"></param>
        /// <param name="rect"></param>
        /// <param name="useGlowing"></param>
        public static void Paint(Graphics gr, Color color, Rectangle rect, bool useGlowing)
        {
            // The clamping below mutates this object, and all line colors derive from the clamped
            // values.
            GdiHueSatLight light = new GdiHueSatLight(color);

            AlineLightnessWithBorders(light);
            AlineSaturationWithBorders(light);

            // Rectangle.Bottom is Y + Height, so the line lies on the row just below the
            // rectangle's last pixel row.
            Point startPoint = new Point(rect.Left, rect.Bottom);
            Point endPoint = new Point(rect.Right, rect.Bottom);

            if (useGlowing)
            {
                PaintGlowingLine(gr, light, startPoint, endPoint);
            }
            else
            {
                PaintSingleLine(gr, light, startPoint, endPoint);
            }
        }
    }
}
