/*
 * Supplies the current Windows Forms system text color, window color and default font. The static
 * getters can be called without an instance, and the interface properties forward to them, so each
 * read returns the system value at that moment.
 */
using System.Drawing;

namespace DevExpress.CodeRush.UserControls {
  public class DefaultFontSettingsProvider : IFontSettingsProvider {
    public static Color GetDefaultForegroundColor() {
      return SystemColors.WindowText;
    }

    public static Color GetDefaultBackgroundColor() {
      return SystemColors.Window;
    }

    public static string GetDefaultFontName() {
      return SystemFonts.DefaultFont.Name;
    }

    public static float GetDefaultFontSize() {
      return SystemFonts.DefaultFont.Size;
    }

    public static Font GetDefaultFont() {
      return SystemFonts.DefaultFont;
    }

    /// <summary>
    /// The second semicolon is an empty statement and has no effect.
    /// </summary>
    public Color ForegroundColor {
      get {
        return GetDefaultForegroundColor(); ;
      }
    }

    public Color BackgroundColor {
      get {
        return GetDefaultBackgroundColor();
      }
    }

    public string FontName {
      get {
        return GetDefaultFontName();
      }
    }

    public float FontSize {
      get {
        return GetDefaultFontSize();
      }
    }

    public Font Font {
      get {
        return GetDefaultFont();
      }
    }
  }
}
