/*
 * Draws an underline beneath a linked identifier, either as one flat line or as a three-row glow
 * that fades toward its ends. Paint converts the requested color to hue/saturation/lightness and
 * clamps lightness and saturation so that every later offset stays on the 0–255 scale. It then
 * draws from the left of the start rectangle to the left of the end rectangle along the start
 * rectangle's bottom edge. Each glow row is drawn several times, each pass one pixel shorter at
 * both ends and colored by a per-row function. Each of those functions shifts the shared HSL
 * value, converts it to a color and restores it in a finally block. On a dark editor background,
 * lightness is inverted just before conversion.
 */
using System;
using System.Text;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.UserControls;

using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.ZenmeRix.Platform;
using DevExpress.ZenmeRix.Adornments;

namespace ElmeLix {
	public class GlowingUnderline {
    /// <summary>
    /// Number of passes per glow row. Pass n is inset n pixels at each end, so later, shorter
    /// passes overdraw the middle and leave the outer pixels with the colors of earlier passes.
    /// </summary>
    const int INT_FirstLineMaxShiftCount = 4;
    const int INT_SecondLineMaxShiftCount = 2;
    const int INT_ThirdLineMaxShiftCount = 2;
    /// <summary>
    /// Offsets on the 0–255 scale. Paint clamps base lightness to [20, 129] and saturation to at
    /// least 97, so adding 126, subtracting 20 or subtracting 97 never needs clipping.
    /// </summary>
    const int INT_PositiveLightDistance = 126;
    const int INT_NegativeLightDistance = 20;
    const int INT_SatDistance = 97;
    const double MinLightOrSatValue = 0;
    const double MaxLightOrSatValue = 255;

    /// <summary>
    /// Per-row color rule: takes the shared HSL value and the pass index, and returns the color for
    /// that pass.
    /// </summary>
    delegate Color ColorDefinitionHandler(HueSatLight light, byte shift);

    static void ValidateValueBorders(ref double value) {
      if (value < 0)
        value = 0;
      else if (value > MaxLightOrSatValue)
        value = MaxLightOrSatValue;
    }
    /// <summary>
    /// Adds value to saturation on a 0–255 scale, clamps the sum and stores it back as a fraction.
    /// For example, 0.5 plus -97 gives 127.5 - 97 = 30.5, which is stored as about 0.12.
    /// </summary>
    static void IncreaseSaturation(HueSatLight light, double value) {
      double sat = (light.Saturation * MaxLightOrSatValue) + value;
      ValidateValueBorders(ref sat);
      light.Saturation = sat / MaxLightOrSatValue;
    }
    static void IncreaseLightness(HueSatLight light, double value) {
      double lightness = (light.Lightness * MaxLightOrSatValue) + value;
      ValidateValueBorders(ref lightness);
      light.Lightness = lightness / MaxLightOrSatValue;
    }
    /// <summary>
    /// On a dark editor background, lightness is flipped so that offsets which lighten on a light
    /// editor darken on a dark one. The passed value is changed, so callers restore it afterwards.
    /// </summary>
    static Color GetARGBColor(HueSatLight light) {
      if (!HasLightEditorBackground)
        light.Lightness = 1 - light.Lightness;
      return light.AsRGB;
    }
    /// <summary>
    /// A snapshot is needed even with no offsets, because GetARGBColor may invert lightness in
    /// place.
    /// </summary>
    static Color GetBaseLineColor(HueSatLight light) {
      HueSatLightSettings oldSettings = new HueSatLightSettings(light);

      try {
        return GetARGBColor(light);
      }
      finally {
        oldSettings.RestoreHueSatLighSettings(light);
      }
    }
    static Color GetTopLineColor(HueSatLight light, byte shift) {
      HueSatLightSettings oldSettings = new HueSatLightSettings(light);
      try {
        double lightness = 0, saturation = 0;
        // Pass 0 (the outermost pixels) is the lightest and least saturated, and passes 1 and 2
        // get progressively darker. Pass 3 and any higher pass darken by 20 and keep saturation,
        // so the center of the top row ends darker than the base color.
        switch (shift) {
          case 0:
            lightness = 87;
            saturation = -INT_SatDistance;
            break;
          case 1:
            lightness = 52;
            saturation = -INT_SatDistance;
            break;
          case 2:
            lightness = 15;
            saturation = -INT_SatDistance;
            break;
          default:
            lightness = -INT_NegativeLightDistance;
            break;
        }

        IncreaseLightness(light, lightness);
        IncreaseSaturation(light, saturation);

        return GetARGBColor(light);
      }
      finally {
        oldSettings.RestoreHueSatLighSettings(light);
      }
    }
    /// <summary>
    /// Pass 0 adds 91 to lightness (126 - 35) and pass 1 adds 21, so the middle row is paler than
    /// the top row.
    /// </summary>
    static Color GetMiddleLineColor(HueSatLight light, byte shift) {
      HueSatLightSettings oldSettings = new HueSatLightSettings(light);
      try {
        double lightness = 0;
        if (shift == 0)
          lightness = INT_PositiveLightDistance - 35;
        else
          lightness = INT_NegativeLightDistance + 1;

        IncreaseLightness(light, lightness);

        return GetARGBColor(light);
      }
      finally {
        oldSettings.RestoreHueSatLighSettings(light);
      }
    }
    /// <summary>
    /// Pass 0 adds the full 126 and pass 1 adds 103, which makes the bottom row the palest of the
    /// three.
    /// </summary>
    static Color GetBottomLineColor(HueSatLight light, byte shift) {
      HueSatLightSettings oldSettings = new HueSatLightSettings(light);
      try {
        double lightness = 0;
        if (shift == 0)
          lightness = INT_PositiveLightDistance;
        else
          lightness = INT_PositiveLightDistance - 23;

        IncreaseLightness(light, lightness);

        return GetARGBColor(light);
      }
      finally {
        oldSettings.RestoreHueSatLighSettings(light);
      }
    }

    /// <summary>
    /// Insets both ends by shift pixels. The end point takes start's Y, which is the same value
    /// because callers pass a horizontal line.
    /// </summary>
    static void PaintLine(IDrawingSurface context, HueSatLight light, Point start, Point end, byte shift, ColorDefinitionHandler colorFunc) {
      start = new Point(start.X + shift, start.Y);
      end = new Point(end.X - shift, start.Y);
      Color color = colorFunc(light, shift);
      context.DrawLine(color, start, end);
    }
    /// <summary>
    /// Draws rows at y, y+1 and y+2. The offset is applied only after each row finishes, so every
    /// pass within a row shares one X span.
    /// </summary>
    static void PaintGlowingLine(IDrawingSurface context, HueSatLight light, Point start, Point end) {
      for (byte i = 0; i < INT_FirstLineMaxShiftCount; i++)
        PaintLine(context, light, start, end, i, GetTopLineColor);

      start = start.Offset(0, 1);
      end = end.Offset(0, 1);

      for (byte i = 0; i < INT_SecondLineMaxShiftCount; i++)
        PaintLine(context, light, start, end, i, GetMiddleLineColor);

      start = start.Offset(0, 1);
      end = end.Offset(0, 1);

      for (byte i = 0; i < INT_ThirdLineMaxShiftCount; i++)
        PaintLine(context, light, start, end, i, GetBottomLineColor);
    }
    static void PaintSingleLine(IDrawingSurface context, HueSatLight light, Point start, Point end) {
      context.DrawLine(GetBaseLineColor(light), start, end);
    }
    static void AlineSaturationWithBorders(ref double saturation) {
      // Saturation below 97 is raised to 97, so the -97 in GetTopLineColor cannot go negative.
      double distance = saturation - INT_SatDistance;
      if (distance < 0)
        saturation = INT_SatDistance;
      ValidateValueBorders(ref saturation);
    }
    static void AlineSaturationWithBorders(HueSatLight light) {
      double sat = light.Saturation * MaxLightOrSatValue;
      AlineSaturationWithBorders(ref sat);
      light.Saturation = sat / MaxLightOrSatValue;
    }
    static void AlineLightnessWithBorders(ref double lightness) {
      // Lightness is capped at 129 when lightness + 126 would exceed 255, and raised to 20 when
      // below 20. For example, 200 becomes 129 and 10 becomes 20.
      double distance = MaxLightOrSatValue - (lightness + INT_PositiveLightDistance);
      if (distance < 0)
        lightness = MaxLightOrSatValue - INT_PositiveLightDistance;

      distance = lightness - INT_NegativeLightDistance;
      if (distance < 0)
        lightness = INT_NegativeLightDistance;

      ValidateValueBorders(ref lightness);
    }
    static void AlineLightnessWithBorders(HueSatLight light) {
      double lightness = light.Lightness * MaxLightOrSatValue;
      AlineLightnessWithBorders(ref lightness);
      light.Lightness = lightness / MaxLightOrSatValue;
    }
    /// <summary>
    /// The editor background setting is re-read on each evaluation, so every computed color follows
    /// the current setting.
    /// </summary>
    static bool HasLightEditorBackground {
      get {
        Color editorBackground =
          (Color)PlatformEngine.Convert<System.Drawing.Color>(CodeRush.VSSettings.BackgroundColor);
        HueSatLight background = new HueSatLight(editorBackground);
        return background.IsLight;
      }
    }
    public static void Paint(IDrawingSurface context, ColorProperty color, ElementFrameGeometry geometry) {
      Paint(context, color, geometry, true);
    }
    /// <summary>
    /// Clamping happens once, before any row color is computed, and each color pass restores to
    /// this clamped value.
    /// </summary>
    public static void Paint(IDrawingSurface context, ColorProperty color, ElementFrameGeometry geometry, bool useGlowing) {
      HueSatLight light = new HueSatLight(color.Value);
      AlineLightnessWithBorders(light);
      AlineSaturationWithBorders(light);

      Rect identifierRect = geometry.StartRect;
      Rect pointerRect = geometry.EndRect;
      double left1pos = identifierRect.Left;
      double left2pos = pointerRect.Left;
      // The underline lies on the identifier rectangle's bottom edge. Only the end rectangle's
      // Left is used.
      double linesVerticalPosition = identifierRect.Top + identifierRect.Height;
      Point line1Start = new Point(left1pos, linesVerticalPosition);
      Point line1End = new Point(left2pos, linesVerticalPosition);

      if (useGlowing) {
        PaintGlowingLine(context, light, line1Start, line1End);
      }
      else {
        PaintSingleLine(context, light, line1Start, line1End);
      }
    }
	}
}
