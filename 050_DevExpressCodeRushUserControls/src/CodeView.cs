/*
 * Displays a read-only, syntax-colored code snippet in a text viewer control. Optional emphasis
 * ranges are drawn as outlined, highlighted boxes while the rest of the text is dimmed, and an
 * optional eased fade can run when the text changes. Text set through ShowCode or the Text
 * property is tokenized by the parser's language service and split into per-line token collections
 * keyed by zero-based line index, which PaintLineText passes to SyntaxPainter along with the
 * GetEmphasis callback. Each emphasis range is first shifted relative to the snippet's top-left
 * source point, then measured into pixel left and right edges that the background, outline and
 * token painters share. A timer drives the fade opacity from 0 to 255 while an image of the
 * earlier text is drawn underneath, and font and tab size follow editor-wide events subscribed in
 * the constructor and released in Dispose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Text;
using DevExpress.ZenmeRix.Collections;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Common;
namespace DevExpress.CodeRush.UserControls {
  /// <summary>
  /// Extends TextViewer with tokenized painting, emphasis boxes and fade transitions; the
  /// ISupportInitialize members only reapply the editor font once designer setup ends.
  /// </summary>
  public class CodeView : TextViewer, ISupportInitialize {
    /// <summary>
    /// One emphasized region: the range as given, the same range made relative to the displayed
    /// snippet, and the cached pixel left and right edges of its bounding block, where -1 means the
    /// edges still need measuring.
    /// </summary>
    public class EmphasisData {
      public SourceRange EmphasisRange { get; set; }
      public SourceRange AdjustedEmphasisRange { get; set; }
      public float EmphasisRightPos { get; set; }
      public float EmphasisLeftPos { get; set; }
      public EmphasisData(SourceRange emphasisRange) {
        this.EmphasisRange = emphasisRange;
      }
      public EmphasisData() { }
    }
    /// <summary>
    /// Pixel padding outside an emphasis box: the left edge sits 2 pixels left of the measured text
    /// and the right edge 1 pixel right of it.
    /// </summary>
    const int INT_LeftHighlightMargin = 2;
    const int INT_RightHighlightMargin = 1;
    /// <summary>
    /// The fade opacity runs from 0 to 255, the full alpha range; the travel equals the end value
    /// because the start is zero.
    /// </summary>
    const int INT_TransitionOpacityTravelStart = 0;
    const int INT_TransitionOpacityTravelEnd = 255;
    const int INT_TransitionOpacityTravel = INT_TransitionOpacityTravelEnd;
    /// <summary>
    /// Timer intervals in milliseconds; a fade starts at the fast interval and drops to the slow
    /// one once a key is pressed during it.
    /// </summary>
    const int INT_FastAnimationInterval = 10;
    const int INT_SlowAnimationInterval = 250;
    /// <summary>
    /// Maps a zero-based line index to the TokenCollection painted on that line; cleared and
    /// rebuilt on every retokenize.
    /// </summary>
    protected Hashtable _TokensByLine = DictionaryFactory.CreateAdaptiveHash();
    Font _BoldFont;
    Timer _TransitionTimer;
    DateTime _StartTime;
    Bitmap _OldTextImage;
    private AnimationSpeed _AnimationSpeed;
    int _LineIndex;
    string _LanguageID;
    bool _UseEditorFont;
    bool _SettingFontInternally;
    bool _NeedToUpdateEmphasisRange;
    List<EmphasisData> _EmphasisData;
    SourcePoint _TopLeft;
    TextChangeEffect _TextChangeEffect;
    /// <summary>
    /// Held in a field so the same delegate instance is passed to every PaintForegroundTokens call.
    /// </summary>
    EmphasisCallback _IsEmphasized;
    /// <summary>
    /// Passed by ref to the SyntaxPainter pen and line helpers together with the current opacity.
    /// </summary>
    protected int _LastTransitionOpacity = 0;
    protected int _TransitionOpacity = 0;
    /// <summary>
    /// Length of a fade in milliseconds, read through TransitionTime, which never yields less than
    /// 1.
    /// </summary>
    private int _TransitionTime = 900;
    protected bool _Transitioning = false;
    protected TokenCollection _Tokens;
    protected StringFormat _TabbedFormat;
    public CodeView()
      : base() {
      _IsEmphasized = GetEmphasis;
      // This shares the viewer's StringFormat instance rather than copying it, so the
      // trailing-space flag and the tab stops set later also apply to the base class's
      // measurements.
      _TabbedFormat = _StringFormat;
      _TabbedFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
      _UseEditorFont = true;
      _EmphasisData = new List<EmphasisData>();
      // Applied before the event subscriptions, so the control starts with the editor font
      // whenever the host is already initialized.
      SetFontFromEditor();
      EventNexus.EditorFontChanged += new SimpleEventHandler(EventNexus_EditorFontChanged);
      EventNexus.LanguageOptionsChanged += new LanguageOptionsChangedEventHandler(EventNexus_LanguageOptionsChanged);
      EventNexus.FontAndColorPrefsChanged += new SimpleEventHandler(EventNexus_FontAndColorPrefsChanged);
    }
    protected override void Dispose(bool disposing) {
      base.Dispose(disposing);
      // Removing a new delegate for the same instance method detaches the handler added in the
      // constructor, because delegates compare equal by target and method.
      EventNexus.EditorFontChanged -= new SimpleEventHandler(EventNexus_EditorFontChanged);
      EventNexus.LanguageOptionsChanged -= new LanguageOptionsChangedEventHandler(EventNexus_LanguageOptionsChanged);
      EventNexus.FontAndColorPrefsChanged -= new SimpleEventHandler(EventNexus_FontAndColorPrefsChanged);
    }
    /// <summary>
    /// Splits a token spanning several lines into one single-line copy per line, keeping type,
    /// value and, for categorized tokens, category. Inner lines cover only their non-blank text:
    /// for a middle line "    abc  " the piece runs from column 5 (4 leading spaces plus 1) to
    /// column 8 (length 9 minus 2 trailing spaces plus 1). Token lines are one-based while the map
    /// keys are zero-based, hence the i - 1.
    /// </summary>
    private void AddMultiLineToken(Token token) {
      for (int i = token.Line; i <= token.EndLine; i++) {
        TokenCollection lineTokens = GetLineTokens(i - 1);
        int tokenStartColumn;
        int tokenEndColumn;
        string lineText = Lines[i - 1];
        if (i == token.Line)
          tokenStartColumn = token.Column;
        else
          tokenStartColumn = StringUtils.GetLeadingWhiteSpaceCharCount(lineText) + 1;
        if (i == token.EndLine)
          tokenEndColumn = token.EndColumn;
        else
          tokenEndColumn = lineText.Length - StringUtils.GetClosingWhiteSpaceCharCount(lineText) + 1;
        // A line holding only whitespace yields an end column below its start column and gets no
        // piece.
        if (tokenStartColumn <= tokenEndColumn) {
          Token lineToken = null;
          if ((token as CategorizedToken) != null) {
            CategorizedToken categorizedToken = token as CategorizedToken;
            lineToken = new CategorizedToken(i, tokenStartColumn, i, tokenEndColumn, token.Type, token.Value);
            ((CategorizedToken)lineToken).Category = categorizedToken.Category;
          } else
            lineToken = new Token(i, tokenStartColumn, i, tokenEndColumn, token.Type, token.Value);
          lineTokens.Add(lineToken);
        }
      }
    }
    /// <summary>
    /// Maps elapsed time to a fraction of TransitionTime; for example, 450 ms of 900 gives 0.5 and
    /// opacity 127. Past 1 the fade is stopped first, so the final 255 is stored without a further
    /// refresh.
    /// </summary>
    private void AnimateTransition() {
      TimeSpan ElapsedTime = DateTime.Now - _StartTime;
      float PercentComplete = (float)ElapsedTime.TotalMilliseconds / TransitionTime;
      if (PercentComplete > 1f)
        StopTransition();
      TransitionOpacity = CalculateTransitionOpacity(PercentComplete);
    }
    private void CalculateAdjustedEmphasisRanges() {
      foreach (EmphasisData data in _EmphasisData)
        CalculateAdjustedEmphasisRange(data);
    }
    private void CalculateAdjustedEmphasisRange(EmphasisData data) {
      data.EmphasisLeftPos = -1;
      data.EmphasisRightPos = -1;
      if (data.EmphasisRange == SourceRange.Empty) {
        data.AdjustedEmphasisRange = SourceRange.Empty;
        return;
      }
      SourcePoint start, end;
      SourcePoint userEnd = data.EmphasisRange.Bottom, userStart = data.EmphasisRange.Top;
      int topLine = _TopLeft.Line, topOffset = _TopLeft.Offset;
      if (_TopLeft == SourcePoint.Empty) {
        topLine = 1;
        topOffset = 1;
      }

      // user start position
      if (topLine == userStart.Line)
        start = new SourcePoint(0, userStart.Offset - topOffset + 1);
      else {
        if (topLine > userStart.Line)
          start = new SourcePoint(0, topOffset + 1);
        else
          start = new SourcePoint(userStart.Line - topLine, userStart.Offset);
      }
      if (topLine == userEnd.Line)
        end = new SourcePoint(0, userEnd.Offset - topOffset + 1);
      else {
        if (topLine > userEnd.Line)
          end = new SourcePoint(0, topOffset + 1);
        else
          end = new SourcePoint(userEnd.Line - topLine, userEnd.Offset);
      }
      data.AdjustedEmphasisRange = new SourceRange(start, end);
    }
    /// <summary>
    /// Measures pixel edges for every emphasis range with a graphics context created from the
    /// control's window handle and disposed in the finally block; nothing is measured while no
    /// lines are loaded.
    /// </summary>
    private void CalculateEmphasisMargins() {
      Graphics graphics = Graphics.FromHwnd(this.Handle);
      if (graphics == null || Lines == null)
        return;
      try {
        foreach (EmphasisData data in _EmphasisData)
          CalculateEmphasisMargins(graphics, data);
        return;
      }
      finally { graphics.Dispose(); }
    }
    /// <summary>
    /// The left edge is the narrowest indentation over the non-blank lines of the range, where the
    /// first line counts the text before its start column when that is wider. The right edge is the
    /// widest line, where the last line counts only the text before its end column. Empty and
    /// whitespace-only lines are skipped; if every line is skipped, both edges become 0.
    /// </summary>
    private void CalculateEmphasisMargins(Graphics graphics, EmphasisData data) {
      float leftWidth = float.MaxValue;
      float rightWidth = 0;

      int bottom = data.AdjustedEmphasisRange.Bottom.Line;
      int top = data.AdjustedEmphasisRange.Top.Line;
      int topColumn = data.AdjustedEmphasisRange.Top.Offset;
      int bottomColumn = data.AdjustedEmphasisRange.Bottom.Offset;
      if (top < 0 || bottom < 0)
          return;
      // A range reaching past the last line is cut at the last line, and the zeroed column makes
      // that line count at its full width.
      if (bottom > Lines.Length - 1) {
        bottom = Lines.Length - 1;
        bottomColumn = 0;
      }
      for (int i = top; i <= bottom; i++) {
        string line = Lines[i];
        if (line == null || line.Length == 0)
          continue;
        string strIndent = StringUtils.GetLeadingWhiteSpace(line);
        if (strIndent.Length == line.Length)
          continue;
        float indent = GetTextWidth(graphics, strIndent);
        if (i == top)
          if ((topColumn > 1)) {
            // Columns are one-based, so a column past the end is capped at length plus 1, which
            // takes the whole line.
            if (topColumn > line.Length + 1)
              topColumn = line.Length + 1;
            string topText = line.Substring(0, topColumn - 1);
            float topIndent = GetTextWidth(graphics, topText);
            if (topIndent > indent)
              indent = topIndent;
          }
        if (indent < leftWidth)
          leftWidth = indent;
        float lineWidth = GetTextWidth(graphics, line);
        if (i == bottom)
          if ((bottomColumn > 1)) {
            if (bottomColumn > line.Length + 1)
              bottomColumn = line.Length + 1;
            string botText = line.Substring(0, bottomColumn - 1);
            float botWidth = GetTextWidth(graphics, botText);
            if (botWidth < lineWidth)
              lineWidth = botWidth;
          }
        if (lineWidth > rightWidth)
          rightWidth = lineWidth;
      }
      if (leftWidth == float.MaxValue)
        data.EmphasisLeftPos = 0;
      else
        data.EmphasisLeftPos = leftWidth;
      data.EmphasisRightPos = rightWidth;
    }
    /// <summary>
    /// Clamps a value into the closed interval from minValue to maxValue.
    /// </summary>
    private float InBounds(float newOpacity, float minValue, float maxValue) {
      return Math.Max(Math.Min(newOpacity, maxValue), minValue);
    }
    /// <summary>
    /// Ease-in-out curve: quadratic acceleration over the first half and mirrored deceleration over
    /// the second, meeting at 0.5 with value 0.5. For 0.25 the factor is 0.125 and the opacity 31;
    /// for 0.75 it is 0.875 and the opacity 223, since the cast truncates.
    /// </summary>
    private int CalculateTransitionOpacity(float percentComplete) {
      // y = 2 * x * x; for 0 <= x < 0.5 // acceleration
      // y = 1 - 2 * (1 - X) * (1 - X); for 0.5 <= x <= 1.0
      const float k = 2.0f; // acceleration factor
      percentComplete = InBounds(percentComplete, 0f, 1f); // Normalize Input
      float f;
      if (percentComplete < 0.5)
        f = k * percentComplete * percentComplete;
      else {
        float g = 1 - percentComplete;
        f = 1 - k * g * g;
      }
      float fOutput = INT_TransitionOpacityTravel * f;
      return (int)InBounds(fOutput, INT_TransitionOpacityTravelStart, INT_TransitionOpacityTravelEnd); // Normalize Output
    }
    /// <summary>
    /// Rebuilds the bold companion of the current font; if the bold style cannot be created, the
    /// regular font is used in its place.
    /// </summary>
    private void CreateBoldFont() {
      if (_BoldFont != null)
        _BoldFont.Dispose();
      try { _BoldFont = new Font(Font, FontStyle.Bold); } 
      catch { _BoldFont = Font; }
    }
    /// <summary>
    /// Walks the flat token list in order and files each token under its zero-based line, fetching
    /// a new collection only when the line changes. It reads _Tokens[0] up front, so it must only
    /// run after GetTokens has reported a non-empty list.
    /// </summary>
    void DistributeTokensByLine() {
      int tokenLineIndex = _Tokens[0].Line - 1;
      TokenCollection lineTokens = GetLineTokens(tokenLineIndex);
      foreach (Token token in _Tokens) {
        int newLineIndex = token.Line - 1;
        if (newLineIndex != tokenLineIndex) {
          lineTokens = GetLineTokens(newLineIndex);
          tokenLineIndex = newLineIndex;

        }
        if (token.EndLine != token.Line) {
          AddMultiLineToken(token);
        } else
          lineTokens.Add(token);
      }
    }
    private float GetEmphasisLeftPos(Graphics graphics, int lineIndex, EmphasisData data) {
      return GetEmphasisLeftPos(graphics, lineIndex, data.EmphasisLeftPos, data.AdjustedEmphasisRange);
    }
    /// <summary>
    /// Left edge of the box on one line. Every line defaults to the block left edge less the
    /// 2-pixel margin. On the range's start line, if the text before the start column contains
    /// code, the edge moves to just before the start column. With line "    x = f(a);" and start
    /// column 9 the edge is the width of "    x = " minus 2, while start column 5 leaves only
    /// spaces before it and keeps the block edge. Start columns of 0 or less, or at or past the
    /// line length, also keep the block edge.
    /// </summary>
    protected float GetEmphasisLeftPos(Graphics graphics, int lineIndex, float emphasisLeftPos, SourceRange range) {
      float emphasisStartPos = emphasisLeftPos - INT_LeftHighlightMargin;
      if (lineIndex != range.Start.Line)
        return emphasisStartPos;
      if (lineIndex >= Lines.Length)
        return emphasisStartPos;
      string line = Lines[lineIndex];
      if (line == null || line.Length <= 0)
        return emphasisStartPos;
      int startColumn = range.Start.Offset;
      if (startColumn <= 0 || startColumn >= line.Length)
        return emphasisStartPos;
      string text = line.Substring(0, startColumn - 1);
      if (TextHasMoreThanWhiteSpace(text))
        emphasisStartPos = GetTextWidth(graphics, text) - INT_LeftHighlightMargin;
      return emphasisStartPos;
    }

    /// <summary>
    /// Same start-line measurement as GetEmphasisLeftPos but without the block edge: it returns 0
    /// except on the start line, where it measures the text before the start column even when that
    /// text is only whitespace.
    /// </summary>
    protected float GetRangeLeftPos(Graphics graphics, int lineIndex, SourceRange range)
    {
      float emphasisStartPos = 0;
      if (lineIndex != range.Start.Line)
        return emphasisStartPos;
      if (lineIndex >= Lines.Length)
        return emphasisStartPos;
      string line = Lines[lineIndex];
      if (line == null || line.Length <= 0)
        return emphasisStartPos;
      int startColumn = range.Start.Offset;
      if (startColumn <= 0 || startColumn >= line.Length)
        return emphasisStartPos;
      string text = line.Substring(0, startColumn - 1);
      emphasisStartPos = GetTextWidth(graphics, text) - INT_LeftHighlightMargin;
      return emphasisStartPos;
    }

    private float GetEmphasisRightPos(Graphics graphics, int lineIndex, EmphasisData data) {
      return GetEmphasisRightPos(graphics, lineIndex, data.EmphasisLeftPos, data.EmphasisRightPos, data.AdjustedEmphasisRange);
    }
    /// <summary>
    /// Right edge of the box on one line, defaulting to the block right edge plus 1 pixel. On the
    /// end line, an end column of 1 or less or an empty line returns the left default, giving that
    /// line zero width, and an end column beyond the line keeps the block edge. Otherwise, when
    /// code follows the end column, the edge sits just after the text before it. For line "foo();
    /// bar();" with end column 7, the edge is the width of "foo();" plus 1.
    /// </summary>
    protected  float GetEmphasisRightPos(Graphics graphics, int lineIndex, float emphasisLeftPos, float emphasisRightPos, SourceRange range) {
      float emphasisEndPos = emphasisRightPos + INT_RightHighlightMargin;
      if (lineIndex != range.End.Line)
        return emphasisEndPos;
      int endColumn = range.End.Offset;
      float defaultResult = emphasisLeftPos - INT_LeftHighlightMargin;
      if (lineIndex >= Lines.Length)
        return defaultResult;
      string line = Lines[lineIndex];
      if (line == null || line.Length <= 0 || endColumn <= 1)
        return defaultResult;
      if (endColumn > line.Length + 1)
        return emphasisEndPos;
      int length = endColumn - 1;
      string text = line.Substring(length, line.Length - length);
      if (TextHasMoreThanWhiteSpace(text) && length > 0)
        emphasisEndPos = GetTextWidth(graphics, line.Substring(0, length)) + INT_RightHighlightMargin;
      return emphasisEndPos;
    }

    /// <summary>
    /// Counterpart of GetEmphasisRightPos without the block edge: 0 on every line except the end
    /// line, where it measures the text before the end column whether or not code follows it.
    /// </summary>
    protected  float GetRangeRightPos(Graphics graphics, int lineIndex, SourceRange range)
    {
      float emphasisEndPos = 0;
      if (lineIndex != range.End.Line)
         return emphasisEndPos;
      int endColumn = range.End.Offset;
      float defaultResult = 0;
      if (lineIndex >= Lines.Length)
        return defaultResult;
      string line = Lines[lineIndex];
      if (line == null || line.Length <= 0 || endColumn <= 1)
        return defaultResult;
      if (endColumn > line.Length + 1)
        return emphasisEndPos;
      int length = endColumn - 1;
      emphasisEndPos = GetTextWidth(graphics, line.Substring(0, length)) + INT_RightHighlightMargin;
      return emphasisEndPos;
    }

    /// <summary>
    /// Get-or-create for a zero-based line's collection, so tokens can be added to any line before
    /// it has an entry.
    /// </summary>
    TokenCollection GetLineTokens(int lineIndex) {
      TokenCollection result;
      if (_TokensByLine.ContainsKey(lineIndex))
        result = GetTokenCollection(lineIndex);
      else {
        result = new TokenCollection();
        _TokensByLine.Add(lineIndex, result);
      }
      return result;
    }
    /// <summary>
    /// Measures with the tabbed format, so tab characters expand to the language's tab stops and
    /// trailing spaces count toward the width.
    /// </summary>
    protected override float GetTextWidth(Graphics graphics, string text, Font font) {
        return SyntaxPainter.GetTextWidth(graphics, text, font, _TabbedFormat);
    }
    TokenCollection GetTokenCollection(int lineIndex) {
      return _TokensByLine[lineIndex] as TokenCollection;
    }
    /// <summary>
    /// Retokenizes the current text in the control's language, first filling in the language ID if
    /// it is unset. Returns true only when there is at least one token, which is the condition
    /// DistributeTokensByLine relies on. Clearing the per-line map first leaves lines without
    /// tokens with no entry.
    /// </summary>
    bool GetTokens() {
      _TokensByLine.Clear();
      ValidateLanguageID();
      if (Text == null || Text == "")
        _Tokens = null;
      else if (ParserServices.HasLanguageService) {
        ILanguageService languageService = ParserServices.LanguageService;
        _Tokens = languageService.GetTokens(Text, _LanguageID);
      }
      return _Tokens != null && _Tokens.Count != 0;
    }
    /// <summary>
    /// Begins a fade: resets the opacity to 0, snapshots the current text image for PaintBackground
    /// and starts the timer at the fast interval. The guard keeps a second call from subscribing
    /// the key handler twice.
    /// </summary>
    private void StartTransition() {
      if (_Transitioning)
        return;
      _StartTime = DateTime.Now;
      _TransitionOpacity = INT_TransitionOpacityTravelStart;
      _Transitioning = true;
      _OldTextImage = GetTextImage();
      AnimationSpeed = AnimationSpeed.Fast;
      EventNexus.KeyPressed += new KeyPressedEventHandler(EventNexus_KeyPressedDuringAnimation);
      TransitionTimer.Enabled = true;
    }
    /// <summary>
    /// Ends a fade by undoing what StartTransition set up, releasing the snapshot bitmap and
    /// repainting at full opacity.
    /// </summary>
    private void StopTransition() {
      if (!_Transitioning)
        return;
      EventNexus.KeyPressed -= new KeyPressedEventHandler(EventNexus_KeyPressedDuringAnimation);
      TransitionTimer.Enabled = false;
      _Transitioning = false;
      if (_OldTextImage != null)
        _OldTextImage.Dispose();
      _OldTextImage = null;
      RefreshTextWindow();
    }
    /// <summary>
    /// True when the text holds any character beyond its leading whitespace; an empty string gives
    /// false.
    /// </summary>
    private bool TextHasMoreThanWhiteSpace(string text) {
      return !(text.Length == StringUtils.GetLeadingWhiteSpaceCharCount(text));
    }
    /// <summary>
    /// Falls back to the language service's active language when no language ID is set; setting it
    /// through the property also updates the tab stops.
    /// </summary>
    void ValidateLanguageID() {
      if (!ParserServices.HasLanguageService)
        return;
      ILanguageService languageService = ParserServices.LanguageService;
      if (_LanguageID == null || _LanguageID == string.Empty)
        LanguageID = languageService.Active;
    }
    /// <summary>
    /// Classifies a line against one emphasis range. The result is Normal when there is no range,
    /// and Mixed when the line lies within the adjusted range's rows, with the box edges rounded to
    /// whole pixels. Every other line is LowContrast. The out positions stay -1 unless the result
    /// is Mixed.
    /// </summary>
    protected LineEmphasis GetLineEmphasis(Graphics graphics, int lineIndex, out int emphasisStartPos, out int emphasisEndPos, EmphasisData data) {
      emphasisStartPos = -1;
      emphasisEndPos = -1;
      if (data == null)
        return LineEmphasis.Normal;
      LineEmphasis result;
      if (data.EmphasisRange == SourceRange.Empty)
        result = LineEmphasis.Normal;
      else if (lineIndex >= data.AdjustedEmphasisRange.Start.Line && lineIndex <= data.AdjustedEmphasisRange.End.Line) {
        result = LineEmphasis.Mixed;
        emphasisStartPos = (int)Math.Round(GetEmphasisLeftPos(graphics, lineIndex, data));
        emphasisEndPos = (int)Math.Round(GetEmphasisRightPos(graphics, lineIndex, data));
      } else
        result = LineEmphasis.LowContrast;
      return result;
    }
    protected virtual int GetTabSize(string languageID) {
      return SyntaxPainter.GetTabSize(languageID);
    }
    protected virtual void HorizontalLine(Graphics graphics, float yPos, float left, float right) {
        SyntaxPainter.HorizontalLine(graphics, yPos, left, right, _Transitioning, _TransitionOpacity, ref _LastTransitionOpacity);
    }
    /// <summary>
    /// Tab stops are the language's tab size times the measured space width; for example, 4 spaces
    /// of 7 pixels give a stop every 28 pixels.
    /// </summary>
    protected override void CalculateSpaceWidth(Graphics graphics) {
      base.CalculateSpaceWidth(graphics);
      float tabWidth = GetTabSize(_LanguageID) * _SpaceWidth;
      _TabbedFormat.SetTabStops(0f, new float[] { tabWidth });
    }
    /// <summary>
    /// Resets the cached pixel edges to -1, which makes the EmphasisLeftPos and EmphasisRightPos
    /// getters measure again on their next read.
    /// </summary>
    protected virtual void TabSizeChanged() {
      CalculateSpaceWidth(null);
      if (_EmphasisData == null) return;
      foreach (EmphasisData data in _EmphasisData) {
        data.EmphasisRightPos = -1;
        data.EmphasisLeftPos = -1;
      }
    }
    protected virtual void VerticalLine(Graphics graphics, float xPos, float top, float bottom) {
        SyntaxPainter.VerticalLine(graphics, xPos, top, bottom, _Transitioning, _TransitionOpacity, ref _LastTransitionOpacity);
    }
    /// <summary>
    /// The fade starts before retokenizing, so its snapshot is taken before the new tokens are in
    /// place.
    /// </summary>
    protected override void LinesChanged() {
      if (_TextChangeEffect != TextChangeEffect.None)
        StartTransition();
      if (GetTokens())
        DistributeTokensByLine();
    }
    /// <summary>
    /// Draws only during a fade, painting the snapshot of the earlier text beneath the lines now
    /// being drawn.
    /// </summary>
    protected override void PaintBackground(Graphics graphics, Rectangle controlRect) {
      if (_Transitioning && _OldTextImage != null)
        graphics.DrawImage(_OldTextImage, controlRect, controlRect, GraphicsUnit.Pixel);
    }
    /// <summary>
    /// Merges all ranges for one line. Any range covering the line makes it Mixed and contributes a
    /// start and end position. A range outside the line makes it LowContrast only if no range
    /// covers it, and a line with no non-empty range stays Normal.
    /// </summary>
    protected override void PaintLineBackground(Graphics graphics, Rectangle lineRect, int lineIndex) {
      LineEmphasis lineEmphasis = LineEmphasis.Normal;
      List<int> startPositions = new List<int>();
      List<int> endPositions = new List<int>();
      if (_EmphasisData != null) {
        foreach (EmphasisData data in _EmphasisData) {
          int emphasisStartPos = -1;
          int emphasisEndPos = -1;
          LineEmphasis tempLineEmphasis = GetLineEmphasis(graphics, lineIndex, out emphasisStartPos, out emphasisEndPos, data);
          if (tempLineEmphasis == LineEmphasis.Mixed) {
            lineEmphasis = tempLineEmphasis;
            startPositions.Add(emphasisStartPos);
            endPositions.Add(emphasisEndPos);
          }
          if (tempLineEmphasis == LineEmphasis.LowContrast && lineEmphasis == LineEmphasis.Normal)
            lineEmphasis = tempLineEmphasis;
        }
      }
      bool transitioning = _Transitioning;
      int transitionOpacity = _TransitionOpacity;
      SyntaxPainter.PaintLineBackground(graphics, lineRect, LeftPixel, lineEmphasis, startPositions.ToArray(), endPositions.ToArray(), DecreaseEmphasisBrush, EmphasisBrush, transitioning, transitionOpacity);
    }
    /// <summary>
    /// Outlines each emphasis range as a box whose edges can step on its first and last lines. The
    /// top edge is drawn on the start line, the bottom edge on the end line and both sides on every
    /// line. Short horizontal joins close the steps where the left or right edge shifts between
    /// neighbouring lines. Pixel positions become client coordinates by subtracting LeftPixel.
    /// </summary>
    protected override void PaintLineForeground(Graphics graphics, Rectangle lineRect, int lineIndex) {
      if (_EmphasisData == null) return;
      foreach (EmphasisData data in _EmphasisData) {
        if (data.EmphasisRange == SourceRange.Empty)
          continue;
        int start = data.AdjustedEmphasisRange.Start.Line;
        int end = data.AdjustedEmphasisRange.End.Line;
        if (lineIndex < start || lineIndex > end)
          continue;
        float emphasisStartPos = GetEmphasisLeftPos(graphics, lineIndex, data);
        float emphasisEndPos = GetEmphasisRightPos(graphics, lineIndex, data);
        float emphasisWidth = emphasisEndPos - emphasisStartPos;
        float horizontalLeft = emphasisStartPos - LeftPixel;
        float top = lineRect.Top;
        float horizontalRight = horizontalLeft + emphasisWidth;
        float bottom = lineRect.Bottom - 1;
        if (emphasisWidth > 0 && lineIndex == start)
          HorizontalLine(graphics, top, horizontalLeft, horizontalRight);
        // The start line's left edge sits right of this second line's, so a join along this line's
        // top closes that step.
        if (lineIndex == start + 1) {
          float emphasisStartPos2 = GetEmphasisLeftPos(graphics, lineIndex - 1, data);
          if (emphasisStartPos2 > emphasisStartPos) {
            float lineEndpos2 = horizontalRight;
            if ((lineIndex < end) || (emphasisStartPos2 < emphasisEndPos))
              lineEndpos2 = emphasisStartPos2 - LeftPixel;
            HorizontalLine(graphics, top, emphasisStartPos - LeftPixel, lineEndpos2);
          }
        }
        if (lineIndex == end) {
          if (emphasisWidth > 0)
            HorizontalLine(graphics, bottom, horizontalLeft, horizontalRight);
          // The line above ends further right than this one, so a join just above this line's top
          // closes the step in the right edge.
          if (start < end) {
            float emphasisEndPos2 = GetEmphasisRightPos(graphics, lineIndex - 1, data);
            if (emphasisEndPos2 > emphasisEndPos) {
              float emphasisStartPos2 = GetEmphasisLeftPos(graphics, lineIndex - 1, data);
              float emphasisTop = top - 1;
              float lineStartPos2 = emphasisStartPos2 - LeftPixel;
              if ((start + 1 < end) || (emphasisStartPos2 < emphasisEndPos))
                lineStartPos2 = horizontalRight;
              HorizontalLine(graphics, emphasisTop, lineStartPos2, emphasisEndPos2 - LeftPixel);
            }
          }
        }
        if (emphasisWidth > 0) {
          VerticalLine(graphics, horizontalLeft, top, bottom);
          VerticalLine(graphics, horizontalRight, top, bottom);
        }
      }
    }
    /// <summary>
    /// Token callback from PaintForegroundTokens. It reads _LineIndex, which PaintLineText sets
    /// before painting, because the arguments carry only the column. A token whose position falls
    /// from Top up to but not including Bottom of a non-empty adjusted range is emphasized. The box
    /// coordinates, offset by the bounds' left edge, are filled in only if the arguments hold none
    /// yet.
    /// </summary>
    protected virtual CodeEmphasis GetEmphasis(EmphasisCallbackArgs args) {
		bool hasEmphasis = false;
		foreach (EmphasisData data in _EmphasisData) {
			if (data.EmphasisRange == SourceRange.Empty)
				continue;
			hasEmphasis = true;
			SourcePoint Position = new SourcePoint(_LineIndex, args.StartColumn);
			if ((Position >= data.AdjustedEmphasisRange.Top) && (Position < data.AdjustedEmphasisRange.Bottom)) {
				if (!args.HasEmphasisCoordinates()) {
					// Adding 0.5 before the cast rounds the non-negative pixel positions to the
					// nearest whole pixel.
					args.EmphasisStartX = (int)(GetEmphasisLeftPos(args.Graphics, _LineIndex, data) + 0.5) + args.Bounds.Left;
					args.EmphasisEndX = (int)(GetEmphasisRightPos(args.Graphics, _LineIndex, data) + 0.5) + args.Bounds.Left;
				}
				return args.CodeEmphasis = CodeEmphasis.IncreaseEmphasis;
			}
		}
		// A token outside every non-empty range is dimmed; with no such range the text stays normal.
		return args.CodeEmphasis = hasEmphasis ? CodeEmphasis.DecreaseEmphasis : CodeEmphasis.Normal;
    }
    /// <summary>
    /// A space width of -1 means it has not been measured since it was invalidated, so it and the
    /// tab stops are computed on the first paint. A line with no tokens is passed a null
    /// collection.
    /// </summary>
    protected override void PaintLineText(Graphics graphics, Rectangle lineRect, int lineIndex) {
        _LineIndex = lineIndex;
        if (_SpaceWidth == -1)
          CalculateSpaceWidth(graphics);
        SyntaxPainter.PaintForegroundTokens(graphics, lineRect, GetTokenCollection(lineIndex), Lines[lineIndex],
          _LanguageID, Font, BoldFont, _SpaceWidth, _Transitioning, _TransitionOpacity, _TabbedFormat, _IsEmphasized);
    }
    /// <summary>
    /// Does nothing before the host is initialized or while UseEditorFont is off. The internal flag
    /// lets the Font setter accept this value, which it otherwise ignores while UseEditorFont is
    /// true.
    /// </summary>
    public void SetFontFromEditor() {
      if (!DevExpress.CodeRush.Core.CodeRush.Initialized) return;
      if (_UseEditorFont) {
        _SettingFontInternally = true;
        try { Font = DevExpress.CodeRush.Core.CodeRush.VSSettings.Font; }
        finally { _SettingFontInternally = false; }
      }
    }
    /// <summary>
    /// Shows code with no emphasis; the empty range passed down becomes a single emphasis entry
    /// that every painting path treats as no emphasis.
    /// </summary>
    public void ShowCode(string code, string language) {
      ShowCode(SourcePoint.Empty, code, language);
    }
    public void ShowCode(SourcePoint topLeft, string code, string language) {
      ShowCode(topLeft, code, language, SourceRange.Empty);
    }
    /// <summary>
    /// Returns silently once the control is disposing; calls from another thread are marshalled to
    /// the control's thread with a blocking Invoke.
    /// </summary>
    public void ShowCode(SourcePoint topLeft, string code, string language, params SourceRange[] emphasisRanges) {
      if (this.Disposing || this.IsDisposed) return;
      if (this.InvokeRequired) {
        this.Invoke(new ShowCodeHandler(ProtectedShowCode), new object[] { topLeft, code, language, emphasisRanges });
        return;

      } else {
        ProtectedShowCode(topLeft, code, language, emphasisRanges);
      }

    }

    /// <summary>
    /// Replaces text and emphasis in order. The language and top-left point come first because
    /// tokenizing and the range adjustment read them, and the ranges are adjusted and measured only
    /// after the new text is in place. The update flag makes the next EmphasisRange assignment
    /// apply even if it equals the current range.
    /// </summary>
    protected void ProtectedShowCode(SourcePoint topLeft, string code, string language, params SourceRange[] emphasisRanges) {
      _NeedToUpdateEmphasisRange = true;
      LanguageID = language;
      _TopLeft = topLeft;
      _EmphasisData.Clear();
      this.Text = code;
      //Set new emphasis data
      foreach (SourceRange range in emphasisRanges) {
        _EmphasisData.Add(new EmphasisData(range));
      }
      CalculateAdjustedEmphasisRanges();
      CalculateEmphasisMargins();
    }

    public void MakeSureEmphasisIsVisible() {
      MakeSureEmphasisIsVisible(SourceRange.Empty);
    }
    /// <summary>
    /// Scrolls for the first emphasis range only; with no ranges it does nothing.
    /// </summary>
    public void MakeSureEmphasisIsVisible(SourceRange oldEmphasisRange) {
      if (_EmphasisData == null || _EmphasisData.Count == 0)
        return;
      MakeSureEmphasisIsVisible(oldEmphasisRange, _EmphasisData[0]);
    }
    public void MakeSureEmphasisIsVisible(SourceRange oldEmphasisRange, EmphasisData data) {
      BeginViewAdjust();
      try {
        int oldTopLine = TopLine;
        int oldPixelLeft = LeftPixel;
        TopLine = 0;
        LeftPixel = 0;
        int topLine = data.EmphasisRange.Start.Line;
        int bottomLineDistFromTop = data.EmphasisRange.End.Line - _TopLeft.Line;
        int topLineDistFromTop = data.EmphasisRange.Start.Line - _TopLeft.Line;
        const int BOTTOM_MARGIN = 3;
        if (bottomLineDistFromTop > VisibleLineCount - BOTTOM_MARGIN) {
          int topLineScrollBase = bottomLineDistFromTop - VisibleLineCount + BOTTOM_MARGIN;
          topLine = topLineScrollBase;
          if ((oldEmphasisRange != SourceRange.Empty) && (oldTopLine > topLineScrollBase) && (oldTopLine <= topLineDistFromTop))
            topLine = oldTopLine;
          if (topLine > topLineDistFromTop)
            topLine = topLineDistFromTop;
          TopLine = topLine;
        }
        int leftPixel = data.AdjustedEmphasisRange.Start.Line + LeftPixel;
        float emphasisLeftPos = EmphasisLeftPos;
        float emphasisRightPos = EmphasisRightPos;
        int rightPos = (int)EmphasisRightPos;
        int EMPHASIS_RIGHT_EDGE_OFFSET = 24;
        // A right edge closer than 24 pixels to the client's right side scrolls so it ends 24
        // pixels in, but never past the block's left edge: a width of 400 and right edge of 500
        // give a left pixel of 124.
        if (rightPos > ClientRectangle.Width - EMPHASIS_RIGHT_EDGE_OFFSET) {
          leftPixel = EMPHASIS_RIGHT_EDGE_OFFSET + rightPos - ClientRectangle.Width;
          if (leftPixel > EmphasisLeftPos)
            leftPixel = (int)EmphasisLeftPos;
          LeftPixel = leftPixel;
        }
      }
      finally { EndViewAdjust(); }
    }

    /// <summary>
    /// Replaces all emphasis ranges, remeasures them and repaints; a null sequence leaves the
    /// current ranges untouched.
    /// </summary>
    public void SetEmphasisRanges(IEnumerable<SourceRange> ranges)
    {
      if (ranges == null)
        return;
      if (_EmphasisData == null)
        _EmphasisData = new List<EmphasisData>();
      _EmphasisData.Clear();
      foreach (SourceRange range in ranges)
        _EmphasisData.Add(new EmphasisData(range));

      CalculateAdjustedEmphasisRanges();
      CalculateEmphasisMargins();
      Invalidate(true);
    }
    #region Properties

    /// <summary>
    /// Created lazily from the current font and rebuilt whenever the font changes.
    /// </summary>
    protected Font BoldFont
    {
        get
        {
            if (_BoldFont == null)
                CreateBoldFont();
            return _BoldFont;
        }
    }
    protected Pen BorderPen { get { return SyntaxPainter.GetBorderPen(_Transitioning, _TransitionOpacity, ref _LastTransitionOpacity); } }
    protected Brush DefaultBackBrush { get { return SyntaxPainter.GetDefaultBackBrush(_Transitioning, _TransitionOpacity); } }
    /// <summary>
    /// Reports the first range's left edge, or -1 when there are no ranges; if any range still has
    /// the -1 marker, all ranges are measured again first.
    /// </summary>
    protected float EmphasisLeftPos {
      get {
        if (_EmphasisData == null || _EmphasisData.Count == 0)
          return -1;
        EmphasisData returnValue = _EmphasisData[0];
        foreach (EmphasisData data in _EmphasisData)
          if (data.EmphasisLeftPos == -1) {
            CalculateEmphasisMargins();
            break;
          }
        return returnValue.EmphasisLeftPos;
      }
    }
    /// <summary>
    /// Same as EmphasisLeftPos, for the first range's right edge.
    /// </summary>
    protected float EmphasisRightPos {
      get {
          if (_EmphasisData == null || _EmphasisData.Count == 0)
              return -1;
        EmphasisData returnValue = _EmphasisData[0];
        foreach (EmphasisData data in _EmphasisData)
          if (data.EmphasisRightPos == -1) {
            CalculateEmphasisMargins();
            break;
          }
        return returnValue.EmphasisRightPos;
      }
    }
    protected Brush DecreasedEmphasisBackBrush { get { return SyntaxPainter.GetDecreasedEmphasisBackBrush(_Transitioning, _TransitionOpacity); } }
    protected int TokenCount {
      get {
        if (_Tokens == null)
          return 0;
        return _Tokens.Count;
      }
    }
    /// <summary>
    /// Repaints on change only while a fade runs, so the final value stored after StopTransition
    /// causes no extra paint.
    /// </summary>
    protected int TransitionOpacity {
      get { return _TransitionOpacity; }
      set {
        if (_TransitionOpacity == value)
          return;
        _TransitionOpacity = value;
        if (_Transitioning)
          RefreshTextWindow();
      }
    }
    /// <summary>
    /// Created on first use at the fast interval, with each tick advancing the fade.
    /// </summary>
    protected Timer TransitionTimer {
      get {
        if (_TransitionTimer == null) {
          _TransitionTimer = new Timer();
          _TransitionTimer.Interval = INT_FastAnimationInterval;
          _TransitionTimer.Tick += new EventHandler(TransitionTimer_Tick);
        }
        return _TransitionTimer;
      }
    }
    /// <summary>
    /// Both brushes default to null when passed to SyntaxPainter; subclasses can override them.
    /// </summary>
    protected virtual Brush DecreaseEmphasisBrush { get { return null; } }
    protected virtual Brush EmphasisBrush { get { return null; } }

    #region Browsable false
    /// <summary>
    /// Fast ticks every 10 ms and Slow every 250 ms; a change retunes the timer immediately.
    /// </summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public AnimationSpeed AnimationSpeed {
      get { return _AnimationSpeed; }
      set {
        if (_AnimationSpeed == value)
          return;
        _AnimationSpeed = value;
        if (_AnimationSpeed == AnimationSpeed.Fast) {
          TransitionTimer.Interval = INT_FastAnimationInterval;
          return;
        }
        TransitionTimer.Interval = INT_SlowAnimationInterval;
      }
    }
    /// <summary>
    /// Reads and writes the first emphasis range, creating an empty entry when none exists. A write
    /// equal to the current range is ignored unless ProtectedShowCode has just set the update flag.
    /// Any other write may start a fade, then readjusts the ranges and repaints.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public SourceRange EmphasisRange {
      get {
        if (_EmphasisData == null || _EmphasisData.Count == 0)
          return SourceRange.Empty;
        return _EmphasisData[0].EmphasisRange;
      }
      set {
        if (this._EmphasisData == null)
          this._EmphasisData = new List<EmphasisData>();
        if (_EmphasisData.Count == 0)
          _EmphasisData.Add(new EmphasisData());
        CodeView.EmphasisData data = this._EmphasisData[0];
        if (data.EmphasisRange == value && !_NeedToUpdateEmphasisRange)
          return;
        if (_TextChangeEffect != TextChangeEffect.None)
          StartTransition();
        _NeedToUpdateEmphasisRange = false;
        data.EmphasisRange = value;
        CalculateAdjustedEmphasisRanges();
        Invalidate(true);
      }
    }
    #endregion

    #region Appearance
    /// <summary>
    /// Outside assignments are ignored while UseEditorFont is true. An accepted font rebuilds the
    /// bold font, forces the space width to be measured again, remeasures the emphasis edges and
    /// repaints.
    /// </summary>
    [Category("Appearance"), Description("Gets or sets the Font for this control. Attempts to change the font will be ignored if the UseEditorFont property is true.")]
    public override Font Font {
      get { return base.Font; }
      set {
          if (!_SettingFontInternally && _UseEditorFont)
              return;
        base.Font = value;
        CreateBoldFont();
        InvalidateSpaceWidth();
        CalculateEmphasisMargins();
        Invalidate(true);
      }
    }
    /// <summary>
    /// A new language changes the tab stops; the text is retokenized and repainted only if tokens
    /// already exist.
    /// </summary>
    public string LanguageID {
      get { return _LanguageID; }
      set {
        if (_LanguageID == value)
          return;
        _LanguageID = value;
        TabSizeChanged();
        if (TokenCount > 0) {
          LinesChanged();
          Invalidate(true);
        }
      }
    }

    /// <summary>
    /// Turning this on applies the editor font at once; turning it off keeps the current font until
    /// a new one is assigned.
    /// </summary>
    [Category("Appearance"), Description("Determines whether this control uses the Visual Studio editor font.")]
    [DefaultValue(true)]
    public bool UseEditorFont {
      get { return _UseEditorFont; }
      set {
        if (_UseEditorFont == value)
          return;
        _UseEditorFont = value;
        SetFontFromEditor();
      }
    }
    public TextChangeEffect TextChangeEffect {
      get { return _TextChangeEffect; }
      set {
        if (_TextChangeEffect == value)
          return;
        _TextChangeEffect = value;
      }
    }
    /// <summary>
    /// Values at or below zero read back as 1 ms, so the elapsed fraction in AnimateTransition
    /// never divides by zero.
    /// </summary>
    public int TransitionTime {
      get {
        if (_TransitionTime <= 0)
          _TransitionTime = 1;
        return _TransitionTime;
      }
      set { _TransitionTime = value; }
    }

    #endregion
    public SourcePoint TopLeftSourcePoint { get { return _TopLeft; } }

    #endregion

    #region Event Handlers
    /// <summary>
    /// Editor font changes and font-and-color preference changes both reapply the editor font,
    /// remeasure the emphasis edges and repaint.
    /// </summary>
    private void EventNexus_EditorFontChanged(EventArgs ea) {
      SetFontFromEditor();
      CalculateEmphasisMargins();
      Invalidate(true);
    }
    private void EventNexus_FontAndColorPrefsChanged(EventArgs ea) {
      SetFontFromEditor();
      CalculateEmphasisMargins();
      Invalidate(true);
    }
    /// <summary>
    /// A key press during a fade slows the timer to the 250 ms interval for the rest of it.
    /// </summary>
    private void EventNexus_KeyPressedDuringAnimation(KeyPressedEventArgs ea) {
      AnimationSpeed = AnimationSpeed.Slow;
    }
    /// <summary>
    /// Language options can change the tab size, so the tab stops and cached edges are reset before
    /// repainting.
    /// </summary>
    private void EventNexus_LanguageOptionsChanged(LanguageOptionsChangedEventArgs ea) {
      TabSizeChanged();
      Invalidate(true);
    }

    private void TransitionTimer_Tick(object sender, EventArgs e) {
      AnimateTransition();
    }
    #endregion

    /// <summary>
    /// Matches ProtectedShowCode's signature so ShowCode can marshal the call through Invoke.
    /// </summary>
    private delegate void ShowCodeHandler(SourcePoint topLeft, string code, string language, params SourceRange[] emphasisRange);
    #region ISupportInitialize Members

    public void BeginInit() { }
    /// <summary>
    /// Applies the editor font once designer initialization has finished.
    /// </summary>
    public void EndInit() {
      SetFontFromEditor();
    }


    #endregion
  }
}
