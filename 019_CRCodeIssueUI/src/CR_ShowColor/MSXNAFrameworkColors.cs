using System;
using System.Collections.Generic;
using System.Drawing;

namespace CR_ShowColor
{
  /// <summary>
  /// The named colors of the XNA framework's Color (Color.Red, Color.CornflowerBlue, ...): the web color names and
  /// values, Transparent fully clear. Names match with case, as the properties are named.
  /// </summary>
  public class MSXNAFrameworkColors
  {
    static Dictionary<string, Color> _Colors;

    static Dictionary<string, Color> Colors
    {
      get
      {
        if (_Colors == null)
        {
          Dictionary<string, Color> colors = new Dictionary<string, Color>();
          foreach (KnownColor known in Enum.GetValues(typeof(KnownColor)))
          {
            Color color = Color.FromKnownColor(known);
            if (!color.IsSystemColor)
              colors[known.ToString()] = Color.FromArgb(color.ToArgb());
          }
          colors["Transparent"] = Color.FromArgb(0, 0, 0, 0);
          _Colors = colors;
        }
        return _Colors;
      }
    }

    /// <summary>The color a name of the framework's Color stands for; false for a name it has not.</summary>
    public bool GetColorValue(string colorName, out Color color)
    {
      if (colorName != null && Colors.TryGetValue(colorName, out color))
        return true;
      color = Color.Empty;
      return false;
    }
    /// <summary>The name the framework's Color gives a color of these values (alpha included); false where it names none.</summary>
    public bool GetColorName(Color color, out string colorName)
    {
      foreach (KeyValuePair<string, Color> entry in Colors)
        if (entry.Value.ToArgb() == color.ToArgb())
        {
          colorName = entry.Key;
          return true;
        }
      colorName = null;
      return false;
    }
  }
}
