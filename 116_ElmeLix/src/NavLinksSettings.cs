/*
 * Stores the nav-link line colour. It starts at its default and is persisted as LineColor in the
 * Colors section of the given storage.
 */
using System.Drawing;

using DevExpress.CodeRush.Core;

namespace ElmeLix
{
  public sealed class NavLinksSettings
  {
    public static readonly Color DEFAULT_LineColor =       
      System.Drawing.Color.FromArgb(0, 217, 152);

    private const string SECTION_Colors = "Colors";   
    private const string KEY_LineColor = "LineColor";

    private Color _LineColor;
    
    public NavLinksSettings()
    {
      _LineColor = DEFAULT_LineColor;
    }

    /// <summary>
    /// Every read of Default creates a fresh object holding the default colour.
    /// </summary>
    public static NavLinksSettings Default
    {
      get
      {
        return new NavLinksSettings();
      }
    }

    /// <summary>
    /// Replaces the current colour and passes the default to the read so the read can supply it
    /// instead of a stored value.
    /// </summary>
    public void Load(DecoupledStorage storage)
    {
      _LineColor = storage.ReadColor(SECTION_Colors,
        KEY_LineColor, DEFAULT_LineColor);
    }

    public void Save(DecoupledStorage storage)
    {
      storage.WriteColor(SECTION_Colors, KEY_LineColor, _LineColor);
    }

    public Color LineColor
    {
      get { return _LineColor; }
      set { _LineColor = value; }
    }

  }
}
