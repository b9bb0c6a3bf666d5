/*
 * Holds one bubble hint's look, timing and content as an object that a property grid can edit and
 * persist. A new instance copies its style either from BubbleHintManager's current defaults or
 * from another IBubbleHintStyle through SetStyle. Both fonts are cloned so that the instance owns
 * them and releases them in Dispose. The ShouldSerialize methods compare style values with the
 * manager's defaults at save time, while Caption, Text and Active rely on DefaultValue attributes.
 * Equality compares the style values first, then Caption and Text, and ignores Active.
 */
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core.BubbleHints.Design;
using DevExpress.CodeRush.Core.Design;

using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;

namespace DevExpress.CodeRush.Core.BubbleHints {
  [TypeConverter(typeof(BubbleHintInfoConverter))]
  public class BubbleHintInfo : IBubbleHintStyle, IDisposable {

    /// <summary>
    /// Takes a snapshot of the manager's defaults, so later changes to BubbleHintManager do not
    /// reach an existing hint. The fonts are cloned because Dispose releases this object's fonts,
    /// and disposing the manager's own instances would break every other user of them.
    /// </summary>
    public BubbleHintInfo() {
      _BackColor = BubbleHintManager.BackColor;
      _BorderColor = BubbleHintManager.BorderColor;
      _CaptionColor = BubbleHintManager.CaptionColor;
      _CaptionFont = (Font)BubbleHintManager.CaptionFont.Clone();
      _DisplayTime = BubbleHintManager.DisplayTime;
      _FadeIn = BubbleHintManager.FadeIn;
      _FadeOut = BubbleHintManager.FadeOut;
      _MaxWidth = BubbleHintManager.MaxWidth;
      _Opacity = BubbleHintManager.Opacity;
      _TextColor = BubbleHintManager.TextColor;
      _TextFont = (Font)BubbleHintManager.TextFont.Clone();
      _VisibleTime = BubbleHintManager.VisibleTime;
      // Starting at an empty string matches DefaultValue("") on Caption and Text, so a fresh hint
      // has nothing to persist for either.
      _Caption = "";
      _Text = "";
    }

    /// <summary>
    /// The fields are still null when SetStyle runs, so it has nothing to dispose. The fonts are
    /// copies of aStyle's and are released when this object is disposed.
    /// </summary>
    public BubbleHintInfo(IBubbleHintStyle aStyle) {

      SetStyle(aStyle);
      _Caption = string.Empty;
      _Text = string.Empty;
    }

    /// <summary>
    /// Runs only when Dispose was never called, because Dispose suppresses finalization after
    /// releasing the fonts.
    /// </summary>
    ~BubbleHintInfo() {
      Dispose(false);
    }

    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Both the disposing path and the finalizer path release the two fonts, which are the only
    /// resources this class owns. The null checks cover fonts that were set to null through the
    /// property setters.
    /// </summary>
    protected virtual void Dispose(bool aDisposing) {
      if (_CaptionFont != null)
        _CaptionFont.Dispose();
      if (_TextFont != null)
        _TextFont.Dispose();
    }

    [Description("The color that this bubble hint's backgrounds be drawn with.")]
    public Color BackColor {
      get { return _BackColor; }
      set { _BackColor = value; }
    }
    [Description("The color that this bubble hint's border will be drawn with.")]
    public Color BorderColor {
      get { return _BorderColor; }
      set { _BorderColor = value; }
    }
    [Description("The color that this bubble hint's caption will be drawn with.")]
    public Color CaptionColor {
      get { return _CaptionColor; }
      set { _CaptionColor = value; }
    }
    /// <summary>
    /// The font set is cloned, as the constructors and SetStyle clone theirs, because this object
    /// disposes its fonts; the caller keeps its own.
    /// </summary>
    [Description("The font that this bubble hint's caption will be displayed in.")]
    public Font CaptionFont {
      get { return _CaptionFont; }
      // A null value is stored as null instead of throwing. ShouldSerializeCaptionFont then
      // dereferences the font, so it expects a non-null value.
      set { _CaptionFont = (Font)value?.Clone(); }
    }
    [Description("The amount of time that must elapse (in milliseconds) before this bubble hint is displayed.")]
    public int DisplayTime {
      get { return _DisplayTime; }
      set { _DisplayTime = value; }
    }
    [Description("Determines whether this bubble hint fades in when displayed.")]
    public bool FadeIn {
      get { return _FadeIn; }
      set { _FadeIn = value; }
    }
    [Description("Determines whether this bubble hint fades out when hidden.")]
    public bool FadeOut {
      get { return _FadeOut; }
      set { _FadeOut = value; }
    }
    [Description("The maximum width in which this bubble hint will be rendered.")]
    public int MaxWidth {
      get { return _MaxWidth; }
      set { _MaxWidth = value; }
    }
    [Description("The maximum opacity (0-100) in which this bubble hint will be rendered.")]
    public int Opacity {
      get { return _Opacity; }
      set { _Opacity = value; }
    }
    [Description("The color that this bubble hint's text will be drawn with.")]
    public Color TextColor {
      get { return _TextColor; }
      set { _TextColor = value; }
    }
    [Description("The font that this bubble hint's text will be displayed in.")]
    public Font TextFont {
      get { return _TextFont; }
      set { _TextFont = (Font)value?.Clone(); }
    }
    [Description("The amount of time that must elapse (in milliseconds) before this bubble hint is hidden.")]
    public int VisibleTime {
      get { return _VisibleTime; }
      set { _VisibleTime = value; }
    }

    /// <summary>
    /// The designer and the property grid find this method by name through the
    /// ShouldSerialize&lt;Property&gt; convention of System.ComponentModel. They persist BackColor,
    /// and show it in bold, only while it differs from the manager's current default. The other
    /// ShouldSerialize methods below follow the same pattern. Example: a hint and the manager both
    /// at DisplayTime 500 write nothing, but changing the manager to 300 makes the stored 500 count
    /// as modified.
    /// </summary>
    bool ShouldSerializeBackColor() {
      return _BackColor != BubbleHintManager.BackColor;
    }
    bool ShouldSerializeBorderColor() {
      return _BorderColor != BubbleHintManager.BorderColor;
    }
    bool ShouldSerializeCaptionColor() {
      return _CaptionColor != BubbleHintManager.CaptionColor;
    }
    bool ShouldSerializeCaptionFont() {
      // Font.Equals compares family, size, style and unit rather than identity, so the clone made
      // in the constructor still counts as the default.
      return !_CaptionFont.Equals(BubbleHintManager.CaptionFont);
    }
    bool ShouldSerializeDisplayTime() {
      return _DisplayTime != BubbleHintManager.DisplayTime;
    }
    bool ShouldSerializeFadeIn() {
      return _FadeIn != BubbleHintManager.FadeIn;
    }
    bool ShouldSerializeFadeOut() {
      return _FadeOut != BubbleHintManager.FadeOut;
    }
    bool ShouldSerializeMaxWidth() {
      return _MaxWidth != BubbleHintManager.MaxWidth;
    }
    bool ShouldSerializeOpacity() {
      return _Opacity != BubbleHintManager.Opacity;
    }
    bool ShouldSerializeTextColor() {
      return _TextColor != BubbleHintManager.TextColor;
    }
    bool ShouldSerializeTextFont() {
      return !_TextFont.Equals(BubbleHintManager.TextFont);
    }
    bool ShouldSerializeVisibleTime() {
      return _VisibleTime != BubbleHintManager.VisibleTime;
    }

    /// <summary>
    /// Each cast picks a typed overload at compile time. A null argument returns false before
    /// GetType is reached.
    /// </summary>
    public override bool Equals(Object aObj) {
      if (aObj == null) {
        return false;
      }

      Type lType = aObj.GetType();

      if (lType == typeof(BubbleHintInfo)) {
        return Equals((BubbleHintInfo)aObj);
      } else if (lType == typeof(IBubbleHintStyle)) {
        return Equals((IBubbleHintStyle)aObj);
      }

      return false;
    }

    /// <summary>
    /// The style comparison runs first and returns false for a null aInfo, which keeps the _Caption
    /// access below from touching null. Active is not compared, so two hints that differ only in
    /// Active are equal.
    /// </summary>
    public bool Equals(BubbleHintInfo aInfo) {
      if (!Equals((IBubbleHintStyle)aInfo)) {
        return false;
      }

      // object.Equals treats two null strings as equal, but it treats null and "" as different.
      if (!object.Equals(_Caption, aInfo._Caption)) {
        return false;
      }

      if (!object.Equals(_Text, aInfo._Text)) {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Compares the twelve style properties in order and stops at the first difference.
    /// Color.Equals also separates a named color from the same ARGB value, so Color.Red and
    /// Color.FromArgb(255, 0, 0) count as different here.
    /// </summary>
    public bool Equals(IBubbleHintStyle aStyle) {
      if (aStyle == null)
        return false;

      if (!_BackColor.Equals(aStyle.BackColor)) {
        return false;
      }

      if (!_BorderColor.Equals(aStyle.BorderColor)) {
        return false;
      }

      if (!_CaptionColor.Equals(aStyle.CaptionColor)) {
        return false;
      }

      // object.Equals accepts null on either side and otherwise falls back to Font.Equals, which
      // compares by value. Two separately cloned fonts with the same family, size and style
      // therefore match.
      if (!object.Equals(_CaptionFont, aStyle.CaptionFont)) {
        return false;
      }

      if (!_DisplayTime.Equals(aStyle.DisplayTime)) {
        return false;
      }

      if (!_FadeIn.Equals(aStyle.FadeIn)) {
        return false;
      }

      if (!_FadeOut.Equals(aStyle.FadeOut)) {
        return false;
      }

      if (!_MaxWidth.Equals(aStyle.MaxWidth)) {
        return false;
      }

      if (!_Opacity.Equals(aStyle.Opacity)) {
        return false;
      }

      if (!_TextColor.Equals(aStyle.TextColor)) {
        return false;
      }

      if (!object.Equals(_TextFont, aStyle.TextFont)) {
        return false;
      }

      if (!_VisibleTime.Equals(aStyle.VisibleTime)) {
        return false;
      }

      return true;
    }

    public override int GetHashCode() {
      return base.GetHashCode();
    }

    /// <summary>
    /// Expects a non-null aStyle with non-null fonts. The new fonts are cloned before each current
    /// font is disposed, so aStyle may be this object itself, and disposing this object leaves
    /// aStyle's fonts usable. Caption and Text are left unchanged.
    /// </summary>
    public void SetStyle(IBubbleHintStyle aStyle) {
      _BackColor = aStyle.BackColor;
      _BorderColor = aStyle.BorderColor;
      _CaptionColor = aStyle.CaptionColor;
      Font lCaptionFont = (Font)aStyle.CaptionFont.Clone();
      if (_CaptionFont != null)
        _CaptionFont.Dispose();
      _CaptionFont = lCaptionFont;
      _DisplayTime = aStyle.DisplayTime;
      _FadeIn = aStyle.FadeIn;
      _FadeOut = aStyle.FadeOut;
      _MaxWidth = aStyle.MaxWidth;
      _Opacity = aStyle.Opacity;
      _TextColor = aStyle.TextColor;
      Font lTextFont = (Font)aStyle.TextFont.Clone();
      if (_TextFont != null)
        _TextFont.Dispose();
      _TextFont = lTextFont;
      _VisibleTime = aStyle.VisibleTime;
    }

    /// <summary>
    /// DefaultValue lets the property grid reset Caption to "" and skip saving it while it is
    /// empty. This matches the empty string that both constructors assign.
    /// </summary>
    [DefaultValue("")]
    [Description("The bubble hint's caption.")]
    public string Caption {
      get { return _Caption; }
      set { _Caption = value; }
    }
    /// <summary>
    /// Matches the true set by the _Active field initializer, because neither constructor assigns
    /// Active.
    /// </summary>
    [DefaultValue(true)]
    [Description("Determines whether this bubble hint is shown.")]
    public bool Active {
      get { return _Active; }
      set { _Active = value; }
    }
    [DefaultValue("")]
    [Description("The bubble hint's text.")]
    [Editor(typeof(TextEditor), typeof(UITypeEditor))]
    public string Text {
      get { return _Text; }
      set { _Text = value; }
    }

    /// <summary>
    /// ReferenceEquals checks the left side for null without calling this operator again. A null
    /// right operand reaches Equals(BubbleHintInfo), which returns false through its style null
    /// check.
    /// </summary>
    public static bool operator ==(BubbleHintInfo aInfo1, BubbleHintInfo aInfo2) {
      if (ReferenceEquals(aInfo1, null)) {
        return ReferenceEquals(aInfo2, null);
      }

      return aInfo1.Equals(aInfo2);
    }

    public static bool operator !=(BubbleHintInfo aInfo1, BubbleHintInfo aInfo2) {
      return !(aInfo1 == aInfo2);
    }

    /// <summary>
    /// This overload is chosen when the right operand is typed as IBubbleHintStyle, and it compares
    /// style only. A hint therefore equals a style object whatever its Caption and Text. The aStyle
    /// == null test is a plain reference comparison, because no overload takes an interface on the
    /// left.
    /// </summary>
    public static bool operator ==(BubbleHintInfo aInfo, IBubbleHintStyle aStyle) {
      if (ReferenceEquals(aInfo, null)) {
        return aStyle == null;
      }

      return aInfo.Equals(aStyle);
    }

    public static bool operator !=(BubbleHintInfo aInfo, IBubbleHintStyle aStyle) {
      return !(aInfo == aStyle);
    }

    /// <summary>
    /// The style fields mirror IBubbleHintStyle. The two Font fields hold clones that this object
    /// owns and releases in Dispose.
    /// </summary>
    Color _BackColor;
    Color _BorderColor;
    Color _CaptionColor;
    Font _CaptionFont;
    int _DisplayTime;
    bool _FadeIn;
    bool _FadeOut;
    int _MaxWidth;
    int _Opacity;
    Color _TextColor;
    Font _TextFont;
    int _VisibleTime;
    string _Caption;
    string _Text;
    bool _Active = true;
  }
}
