/*
 * Holds the colors, fonts and row heights used to draw project, file, namespace, type, member and
 * summary nodes. The constructor takes colors from the font provider, and Load later overwrites
 * them from storage, with hard-coded fallbacks. Each font and height is created on its first read
 * and then cached. Setting FontScale disposes and clears those caches, so the next read rebuilds
 * them at the new size. Heights are read from the cached fonts, so a height is valid only as long
 * as its font is.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics;

namespace DevExpress.CodeRush.UserControls {
  public class DrawingSettings {
    // Sections
    private const string STR_FontKey = "Font";
    private const string STR_ColorsKey = "Colors";

    /// <summary>
    /// Value names for Load: CategoryName is read under the Font section and all the others under
    /// the Colors section.
    /// </summary>
    private const string STR_Summary = "Summary";
    private const string STR_Member = "Member";
    private const string STR_Type = "Type";
    private const string STR_Namespace = "Namespace";
    private const string STR_File = "File";
    private const string STR_Project = "Project";
    private const string STR_CategoryName = "CategoryName";
    private const string STR_ExpandCollapseButton = "ExpandCollapseButton";
    private const string STR_ExpandCollapsePlusMinusLine = "ExpandCollapsePlusMinusLine";
    private const string STR_SeparatorLine = "SeparatorLine";
    private const string STR_Indicator = "Indicator";
    private const string STR_RowHighlight = "Row Highlight";
    private const string STR_Line = "Line";
    private const string STR_DottedLine = "Dotted Line";

    // Defaults
    private Color _DefaultSummaryColor = Color.FromArgb(41, 85, 153);
    /// <summary>
    /// Node color defaults are used only as Load's fallbacks; before Load, InitializeFields gives
    /// the nodes the provider's foreground color instead.
    /// </summary>
    private Color _DefaultProjectNodeColor = Color.FromArgb(41, 85, 153);
    private Color _DefaultSourceFileNodeColor = Color.FromArgb(41, 85, 153);
    private Color _DefaultNamespaceNodeColor = Color.FromArgb(41, 85, 153);
    private Color _DefaultTypeNodeColor = Color.FromArgb(41, 85, 153);
    private Color _DefaultMemberNodeColor = Color.FromArgb(41, 85, 153);
    /// <summary>
    /// Line, indicator and highlight defaults serve twice: InitializeFields copies them, and Load
    /// uses them when storage has no value.
    /// </summary>
    private Color _DefaultExpandCollapseButtonLineColor = Color.FromArgb(167, 198, 245);
    private Color _DefaultExpandCollapsePlusMinusLineColor = Color.FromArgb(104, 152, 224);
    private Color _DefaultSeparatorLineColor = Color.FromArgb(221, 232, 249);
    private Color _DefaultIndicatorColor = Color.FromArgb(131, 131, 253);
    private Color _DefaultRowHighlightColor = Color.FromArgb(161, 161, 255);
    private Color _DefaultDottedLineColor = Color.FromArgb(162, 196, 248);
    private Color _DefaultLineColor = Color.FromArgb(205, 221, 245);
    /// <summary>
    /// Family used for the category fonts (member, namespace, project, file, summary, type and
    /// reference type) unless storage or the setter supplies another.
    /// </summary>
    private string _DefaultCategoryFontFamilyName = "Arial";

    /// <summary>
    /// Fallback source for the font name, size, font object and foreground color; it must not be
    /// null, because the constructor dereferences it at once.
    /// </summary>
    IFontSettingsProvider _FontSettings;

    private Color _SummaryColor;
    private Color _ProjectNodeColor;
    private Color _SourceFileNodeColor;
    private Color _NamespaceNodeColor;
    private Color _TypeNodeColor;
    private Color _MemberNodeColor;
    private Color _ExpandCollapseButtonLineColor;
    private Color _ExpandCollapsePlusMinusLineColor;
    private Color _SeparatorLineColor;
    private Color _IndicatorColor;
    private Color _RowHighlightColor;
    private Color _DottedLineColor;
    private Color _LineColor;
    /// <summary>
    /// Lazily created fonts. Each is null until its getter first runs, and ClearTempData disposes
    /// and nulls it again.
    /// </summary>
    private Font _EditorFont;
    private Font _EditorBoldFont;
    private Font _ReferenceParentFont;
    private Font _MemberFont;
    private Font _NamespaceFont;
    private Font _ProjectFont;
    private Font _SourceFileFont;
    private Font _SummaryFont;
    private Font _TypeFont;
    /// <summary>
    /// Cached pixel heights, where 0 means "not computed yet"; the getters refill them from the
    /// matching font.
    /// </summary>
    private int _ReferenceLineHeight;
    private int _ReferenceTypeNodeHeight;
    private int _ReferenceSummaryHeight;
    private int _NamespaceLineHeight;
    private int _TypeLineHeight;
    private int _SourceFileHeight;
    private int _ProjectNodeHeight;
    private int _MemberHeight;
    private ImageAttributes _TransparentImageAttributes;
    /// <summary>
    /// Zero values mean unset: FontScale reads 0 as 1, FontSize reads 0 as the provider's size, and
    /// FontFamilyName reads null or empty as the provider's name.
    /// </summary>
    private float _FontScale;
    private float _FontSize;
    private string _FontFamilyName;
    private string _CategoryFontFamilyName;

    /// <summary>
    /// FontScale is clamped to the range 0.1 to 101.
    /// </summary>
    const float INT_MaxFontScale = 101f;
    const float INT_MinFontScale = .1f;
    /// <summary>
    /// Alpha multiplier applied by TransparentImageAttributes.
    /// </summary>
    const float FLOAT_ParentIconOpacity = 0.85F;
    /// <summary>
    /// Size multipliers relative to ScaledFontSize. With a provider size of 8.25 and scale 1,
    /// MemberFont is 9.075 pt, the 1.05 fonts are about 8.66 pt and SummaryFont is about 7.01 pt.
    /// </summary>
    const float FLOAT_ProjectScale = 1.05F;
    const float FLOAT_SourceFileScale = 1.05F;
    const float FLOAT_NamespaceScale = 1.05F;
    const float FLOAT_TypeScale = 1.05F;
    const float FLOAT_MemberScale = 1.1F;
    const float FLOAT_ReferenceParentScale = 1.05F;
    const float FLOAT_SummaryScale = 0.85F;

    /// <summary>
    /// Colors are filled from the provider first, and the image attributes are built once here and
    /// reused by every caller.
    /// </summary>
    public DrawingSettings(IFontSettingsProvider fontSettings) {
      _FontSettings = fontSettings;
      InitializeFields();
      InitializeTransparentImageAttributes();
    }

    internal void InitializeFields() {
      IFontSettingsProvider provider = _FontSettings;

      // Color.FromArgb(alpha, color) keeps the RGB and replaces the alpha, so black text becomes
      // (90, 0, 0, 0), roughly 35% opaque.
      _SummaryColor = Color.FromArgb(90, provider.ForegroundColor);
      _ProjectNodeColor = provider.ForegroundColor;
      _SourceFileNodeColor = provider.ForegroundColor;
      _NamespaceNodeColor = provider.ForegroundColor;
      _TypeNodeColor = provider.ForegroundColor;
      _MemberNodeColor = provider.ForegroundColor;

      _CategoryFontFamilyName = _DefaultCategoryFontFamilyName;
      _ExpandCollapseButtonLineColor = _DefaultExpandCollapseButtonLineColor;
      _ExpandCollapsePlusMinusLineColor = _DefaultExpandCollapsePlusMinusLineColor;
      _SeparatorLineColor = _DefaultSeparatorLineColor;
      _IndicatorColor = _DefaultIndicatorColor;
      _RowHighlightColor = _DefaultRowHighlightColor;
      _LineColor = _DefaultLineColor;
      _DottedLineColor = _DefaultDottedLineColor;
    }

    /// <summary>
    /// Only clamps and never treats 0 as unset; the FontScale getter handles that case before
    /// calling this.
    /// </summary>
    void KeepFontScaleInBounds() {
      if (_FontScale > INT_MaxFontScale)
        _FontScale = INT_MaxFontScale;
      if (_FontScale < INT_MinFontScale)
        _FontScale = INT_MinFontScale;
    }

    /// <summary>
    /// The Font constructor throws when a family lacks a style. The fallbacks try Bold, then
    /// Regular, then Italic at the same family and size. If all of them fail, the last exception
    /// reaches the caller, so the category font getters can throw.
    /// </summary>
    protected Font CreateFont(string familyName, float fontSize, FontStyle idealFontStyle) {
      try {
        return new Font(familyName, fontSize, idealFontStyle);
      } catch {
        try {
          return new Font(familyName, fontSize, FontStyle.Bold);
        } catch {
          try {
            return new Font(familyName, fontSize, FontStyle.Regular);
          } catch {
            return new Font(familyName, fontSize, FontStyle.Italic);
          }
        }
      }
    }

    /// <summary>
    /// The matrix is the identity except for the alpha scale, so colors are kept and each pixel's
    /// alpha is multiplied by 0.85. For example, an opaque 255 becomes about 217.
    /// </summary>
    void InitializeTransparentImageAttributes() {
      _TransparentImageAttributes = new ImageAttributes();
      float[][] colorMatrixElements = {
                                   new float[] {1f, 0.0f, 0.0f, 0.0f, 0.0f},
                                   new float[] {0.0f, 1, 0.0f, 0.0f, 0.0f},
                                   new float[] {0.0f, 0.0f, 1, 0.0f, 0.0f},
                                   new float[] {0.0f, 0.0f, 0.0f, FLOAT_ParentIconOpacity, 0.0f},
                                   new float[] {0.0f, 0.0f, 0.0f, 0.0f, 1}
                                 };
      ColorMatrix colorMatrix = new ColorMatrix(colorMatrixElements);
      _TransparentImageAttributes.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
    }

    /// <summary>
    /// Resets every font and height cache. Heights go back to 0 together with their fonts, so no
    /// height outlives the font it was measured from; FontScale's setter relies on this to apply a
    /// new size.
    /// </summary>
    protected virtual void ClearTempData() {
      DisposeFont(_EditorFont);
      _EditorFont = null;
      DisposeFont(_EditorBoldFont);
      _EditorBoldFont = null;
      DisposeFont(_MemberFont);
      _MemberFont = null;
      DisposeFont(_ReferenceParentFont);
      _ReferenceParentFont = null;
      DisposeFont(_NamespaceFont);
      _NamespaceFont = null;
      DisposeFont(_ProjectFont);
      _ProjectFont = null;
      DisposeFont(_SourceFileFont);
      _SourceFileFont = null;
      DisposeFont(_SummaryFont);
      _SummaryFont = null;
      DisposeFont(_TypeFont);
      _TypeFont = null;
      _ReferenceLineHeight = 0;
      _ReferenceTypeNodeHeight = 0;
      _ReferenceSummaryHeight = 0;
      _NamespaceLineHeight = 0;
      _TypeLineHeight = 0;
      _SourceFileHeight = 0;
      _ProjectNodeHeight = 0;
      _MemberHeight = 0;
    }

    // The provider's own font is shared and is left to the provider.
    private void DisposeFont(Font font) {
      // EditorFont and EditorBoldFont can fall back to the provider's Font, so this check keeps
      // that object alive; == on Font compares references.
      if (font != null && font != _FontSettings.Font)
        font.Dispose();
    }

    /// <summary>
    /// Reads colors and the category family name, and uses the defaults when a key is absent. After
    /// this, node colors no longer follow the provider's foreground, and the summary default is
    /// fully opaque rather than alpha 90. Fonts and heights that are already cached are left as
    /// they are.
    /// </summary>
    public virtual void Load(DecoupledStorage storage) {
      _MemberNodeColor = storage.ReadColor(STR_ColorsKey, STR_Member, _DefaultMemberNodeColor);
      _TypeNodeColor = storage.ReadColor(STR_ColorsKey, STR_Type, _DefaultTypeNodeColor);
      _SourceFileNodeColor = storage.ReadColor(STR_ColorsKey, STR_File, _DefaultSourceFileNodeColor);
      _NamespaceNodeColor = storage.ReadColor(STR_ColorsKey, STR_Namespace, _DefaultNamespaceNodeColor);
      _SummaryColor = storage.ReadColor(STR_ColorsKey, STR_Summary, _DefaultSummaryColor);
      _ProjectNodeColor = storage.ReadColor(STR_ColorsKey, STR_Project, _DefaultProjectNodeColor);
      _ExpandCollapseButtonLineColor = storage.ReadColor(STR_ColorsKey, STR_ExpandCollapseButton, _DefaultExpandCollapseButtonLineColor);
      _ExpandCollapsePlusMinusLineColor = storage.ReadColor(STR_ColorsKey, STR_ExpandCollapsePlusMinusLine, _DefaultExpandCollapsePlusMinusLineColor);
      _SeparatorLineColor = storage.ReadColor(STR_ColorsKey, STR_SeparatorLine, _DefaultSeparatorLineColor);
      _IndicatorColor = storage.ReadColor(STR_ColorsKey, STR_Indicator, _DefaultIndicatorColor);
      _RowHighlightColor = storage.ReadColor(STR_ColorsKey, STR_RowHighlight, _DefaultRowHighlightColor);
      _LineColor = storage.ReadColor(STR_ColorsKey, STR_Line, _DefaultLineColor);
      _DottedLineColor = storage.ReadColor(STR_ColorsKey, STR_DottedLine, _DefaultDottedLineColor);
      _CategoryFontFamilyName = storage.ReadString(STR_FontKey, STR_CategoryName, _DefaultCategoryFontFamilyName);
    }

    public Color SummaryColor { get { return _SummaryColor; } }
    public Color ProjectNodeColor { get { return _ProjectNodeColor; } }
    public Color SourceFileNodeColor { get { return _SourceFileNodeColor; } }
    public Color TypeNodeColor { get { return _TypeNodeColor; } }
    public Color NamespaceNodeColor { get { return _NamespaceNodeColor; } }
    public Color MemberNodeColor { get { return _MemberNodeColor; } }
    public Color ExpandCollapseButtonLineColor { get { return _ExpandCollapseButtonLineColor; } }
    public Color ExpandCollapsePlusMinusLineColor { get { return _ExpandCollapsePlusMinusLineColor; } }
    public Color SeparatorLineColor { get { return _SeparatorLineColor; } }
    public Color IndicatorColor { get { return _IndicatorColor; } }
    public Color RowHighlightColor { get { return _RowHighlightColor; } }
    public Color DottedLineColor { get { return _DottedLineColor; } }
    public Color LineColor { get { return _LineColor; } }
    public ImageAttributes TransparentImageAttributes {
      get { return _TransparentImageAttributes; }
    }
    public IFontSettingsProvider FontSettings {
      get { return _FontSettings; }
    }
    /// <summary>
    /// For example, a FontScale of 1.5 and a FontSize of 10 give 15.
    /// </summary>
    public float ScaledFontSize {
      get { return FontScale * FontSize; }
    }
    /// <summary>
    /// Tries the chosen family at the scaled size, then the provider's name at its unscaled size,
    /// and finally the provider's own Font, which need not be bold. Whichever succeeds is cached
    /// until ClearTempData.
    /// </summary>
    public Font EditorBoldFont {
      get {
        if (_EditorBoldFont == null) {
          try {
            _EditorBoldFont = new Font(FontFamilyName, ScaledFontSize, FontStyle.Bold);
          } catch {
            try {
              _EditorBoldFont = new Font(FontSettings.FontName, FontSettings.FontSize, FontStyle.Bold);
            } catch {
              _EditorBoldFont = FontSettings.Font;
            }
          }
        }
        return _EditorBoldFont;
      }
    }
    /// <summary>
    /// The fallback is returned without being stored, so an empty value keeps following the
    /// provider's current name.
    /// </summary>
    public string FontFamilyName {
      get {
        if (_FontFamilyName == null || _FontFamilyName == "")
          return FontSettings.FontName;
        return _FontFamilyName;
      }
      set {
        if (_FontFamilyName == value)
          return;
        _FontFamilyName = value;
      }
    }
    public string CategoryFontFamilyName {
      get {
        // Unlike FontFamilyName, this stores the provider's name, so later reads keep that name
        // even if the provider changes.
        if (_CategoryFontFamilyName == null || _CategoryFontFamilyName == "")
          _CategoryFontFamilyName = FontSettings.FontName;
        return _CategoryFontFamilyName;
      }
      set {
        if (_CategoryFontFamilyName == value)
          return;
        _CategoryFontFamilyName = value;
      }
    }
    /// <summary>
    /// Getter example: 0 or a negative value becomes 1, 200 becomes 101, and 0.05 becomes 0.1. The
    /// setter clamps and clears every cached font, even when the value is unchanged.
    /// </summary>
    public float FontScale {
      get {
        if (_FontScale <= 0)
          _FontScale = 1f;
        KeepFontScaleInBounds();
        return _FontScale;
      }
      set {
        _FontScale = value;
        KeepFontScaleInBounds();
        ClearTempData();
      }
    }
    /// <summary>
    /// Falls back directly to the provider's Font when the chosen family or size is rejected. That
    /// shared font is then spared by DisposeFont.
    /// </summary>
    public Font EditorFont {
      get {
        if (_EditorFont == null) {
          try {
            _EditorFont = new Font(FontFamilyName, ScaledFontSize, FontStyle.Regular);
          } catch {
            _EditorFont = FontSettings.Font;
          }
        }
        return _EditorFont;
      }
    }
    /// <summary>
    /// Uses the category family in bold, cached in _ReferenceParentFont. CreateFont's first
    /// fallback is also Bold, so the effective order is Bold, Regular, Italic.
    /// </summary>
    public Font ReferenceTypeFont {
      get {
        if (_ReferenceParentFont == null) {
          float scaledReferenceTypeFontSize = ScaledFontSize * FLOAT_ReferenceParentScale;
          _ReferenceParentFont = CreateFont(CategoryFontFamilyName, scaledReferenceTypeFontSize, FontStyle.Bold);
        }
        return _ReferenceParentFont;
      }
    }
    public float FontSize {
      get {
        // Zero means unset and returns the provider's size without storing it. Other values below
        // 1, including negatives, are raised to 1 and stored; for example, 0.5 is read as 1.
        if (_FontSize == 0) {
          return FontSettings.FontSize;
        }
        if (_FontSize < 1)
          _FontSize = 1;
        return _FontSize;
      }
      set {
        if (_FontSize == value)
          return;
        _FontSize = value;
      }
    }
    /// <summary>
    /// The category font getters share one pattern: the category family at ScaledFontSize times
    /// that node's multiplier, built through CreateFont and cached until ClearTempData.
    /// </summary>
    public Font MemberFont {
      get {
        if (_MemberFont == null) {
          float scaledMemberFontSize = ScaledFontSize * FLOAT_MemberScale;
          _MemberFont = CreateFont(CategoryFontFamilyName, scaledMemberFontSize, FontStyle.Regular);
        }
        return _MemberFont;
      }
    }
    public Font NamespaceFont {
      get {
        if (_NamespaceFont == null) {
          float scaledNamespaceFontSize = ScaledFontSize * FLOAT_NamespaceScale;
          _NamespaceFont = CreateFont(CategoryFontFamilyName, scaledNamespaceFontSize, FontStyle.Regular);
        }
        return _NamespaceFont;
      }
    }
    public Font ProjectFont {
      get {
        if (_ProjectFont == null) {
          float scaledProjectFontSize = ScaledFontSize * FLOAT_ProjectScale;
          _ProjectFont = CreateFont(CategoryFontFamilyName, scaledProjectFontSize, FontStyle.Regular);
        }
        return _ProjectFont;
      }
    }
    public Font SourceFileFont {
      get {
        if (_SourceFileFont == null) {
          float scaledSourceFileFontSize = ScaledFontSize * FLOAT_SourceFileScale;
          _SourceFileFont = CreateFont(CategoryFontFamilyName, scaledSourceFileFontSize, FontStyle.Regular);
        }
        return _SourceFileFont;
      }
    }
    public Font SummaryFont {
      get {
        if (_SummaryFont == null) {
          float scaledSummaryFontSize = ScaledFontSize * FLOAT_SummaryScale;
          _SummaryFont = CreateFont(CategoryFontFamilyName, scaledSummaryFontSize, FontStyle.Regular);
        }
        return _SummaryFont;
      }
    }
    public Font TypeFont {
      get {
        if (_TypeFont == null) {
          float scaledTypeFontSize = ScaledFontSize * FLOAT_TypeScale;
          _TypeFont = CreateFont(CategoryFontFamilyName, scaledTypeFontSize, FontStyle.Regular);
        }
        return _TypeFont;
      }
    }
    /// <summary>
    /// Each height is the pixel line spacing of its font (Font.Height). A value of 0 or below
    /// triggers a recompute, which may create the font first.
    /// </summary>
    public int MemberLineHeight {
      get {
        if (_MemberHeight <= 0)
          _MemberHeight = MemberFont.Height;
        return _MemberHeight;
      }
    }
    public int NamespaceLineHeight {
      get {
        if (_NamespaceLineHeight <= 0)
          _NamespaceLineHeight = NamespaceFont.Height;
        return _NamespaceLineHeight;
      }
    }
    public int ProjectNodeHeight {
      get {
        if (_ProjectNodeHeight <= 0)
          _ProjectNodeHeight = ProjectFont.Height;
        return _ProjectNodeHeight;
      }
    }
    public int ReferenceLineHeight {
      get {
        // Reference rows are measured with EditorFont, not a category font.
        if (_ReferenceLineHeight <= 0)
          _ReferenceLineHeight = EditorFont.Height;
        return _ReferenceLineHeight;
      }
    }
    public int ReferenceTypeNodeHeight {
      get {
        if (_ReferenceTypeNodeHeight <= 0)
          _ReferenceTypeNodeHeight = ReferenceTypeFont.Height;
        return _ReferenceTypeNodeHeight;
      }
    }
    public int SourceFileHeight {
      get {
        if (_SourceFileHeight <= 0)
          _SourceFileHeight = SourceFileFont.Height;
        return _SourceFileHeight;
      }
    }
    public int TypeLineHeight {
      get {
        if (_TypeLineHeight <= 0)
          _TypeLineHeight = TypeFont.Height;
        return _TypeLineHeight;
      }
    }
    public int ReferenceSummaryHeight {
      get {
        if (_ReferenceSummaryHeight <= 0)
          _ReferenceSummaryHeight = SummaryFont.Height;
        return _ReferenceSummaryHeight;
      }
    }
  }
}
