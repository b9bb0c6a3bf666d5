/*
 * Holds the nav-field line colour. It starts at a built-in default and is read from or written to
 * the LineColor key of the Colors section in a storage object.
 */
using System.Drawing;

using DevExpress.CodeRush.Core;


namespace ElmeLix
{
  public sealed class NavFieldsSettings
  {
    public static readonly Color DEFAULT_LineColor =
      Color.FromArgb(255, 0, 166);

    private const string SECTION_Colors = "Colors";
    private const string KEY_LineColor = "LineColor";

    private Color _LineColor;
    
    public NavFieldsSettings()
    {
      _LineColor = DEFAULT_LineColor;
    }

    /// <summary>
    /// Each access creates a new instance, so changing it never affects a shared object.
    /// </summary>
    public static NavFieldsSettings Default
    {
      get
      {
        return new NavFieldsSettings();
      }
    }

    /// <summary>
    /// Passes the default to the read, so the read can supply the default colour instead of a
    /// stored value.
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
