/*
 * Holds a feature category, text, color and options path that are fixed at construction, since
 * every property is read-only. The parameterless constructor leaves the strings null and the color
 * as Color.Empty.
 */
using System;
using System.Drawing;
using System.ComponentModel;

namespace DevExpress.CodeRush.Core
{
  public class FeatureInvokedEventArgs
  {
    private string _FeatureCategory;
    private string _Text;
    private string _OptionsPath;
    private Color _Color;

    public FeatureInvokedEventArgs(string featureCategory, string text, Color color, string optionsPath)
    {
      _FeatureCategory = featureCategory;
      _Text = text;
      _OptionsPath = optionsPath;
      _Color = color;
    }

    public FeatureInvokedEventArgs()
    {
    }

    /// <summary>
    /// Obsolete alias that returns FeatureCategory.
    /// </summary>
    [Obsolete("Use FeatureCategory instead.")]
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public string Feature
    {
      get { return FeatureCategory; }
    }

    public string FeatureCategory
    {
      get { return _FeatureCategory; }
    }

    public string Text
    {
      get { return _Text; }
    }

    public string OptionsPath
    {
      get { return _OptionsPath; }
    }

    public Color Color
    {
      get { return _Color; }
    }
  }
}
