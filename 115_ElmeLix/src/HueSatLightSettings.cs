/*
 * Snapshots the lightness and saturation of an HSL color so they can be written back after
 * temporary edits; hue is neither saved nor restored. GlowingUnderline wraps each color
 * computation with the first class, and the second does the same for GdiHueSatLight.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.UserControls;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;

namespace ElmeLix {
  public class HueSatLightSettings {
    private double _Lightness;
    private double _Saturation;

    public HueSatLightSettings(HueSatLight light) {
      _Lightness = light.Lightness;
      _Saturation = light.Saturation;
    }
    public void RestoreHueSatLighSettings(HueSatLight light) {
      light.Lightness = _Lightness;
      light.Saturation = _Saturation;
    }
  }
  public class GdiHueSatLightSettings {
    private double _Lightness;
    private double _Saturation;

    public GdiHueSatLightSettings(GdiHueSatLight light) {
      _Lightness = light.Lightness;
      _Saturation = light.Saturation;
    }
    public void RestoreHueSatLighSettings(GdiHueSatLight light) {
      light.Lightness = _Lightness;
      light.Saturation = _Saturation;
    }
  }
}
