using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using VScrollBar = DevExpress.ZenmeRix.Controls.XtraEditors.VScrollBar;
using HScrollBar = DevExpress.ZenmeRix.Controls.XtraEditors.HScrollBar;

namespace DevExpress.CodeRush.UserControls {
  /// <summary>
  /// A read-only view of lines of text that scrolls by whole lines vertically and by pixels
  /// horizontally. Each visible line is painted in three layers (PaintLineBackground,
  /// PaintLineText, PaintLineForeground) into an off-screen frame; GetTextImage hands out a copy
  /// of the last frame shown. Coordinates passed to the paint methods have the text area's
  /// top-left corner at (0, 0) and the line rectangle starting LeftPixel pixels left of it.
  /// </summary>
  public class TextViewer : XtraUserControl {
    protected VScrollBar vScrollBar;
    protected HScrollBar hScrollBar;
    protected StringFormat _StringFormat;
    protected float _SpaceWidth = -1;
    string[] _Lines = new string[0];
    int _TopLine;
    int _LeftPixel;
    int _TextWidth = -1;
    int _ViewAdjustCount;
    ScrollBars _ScrollBars = ScrollBars.Both;
    Color _BorderColor = Color.Empty;
    Bitmap _LastFrame;
    bool _UpdatingScrollBars;

    public TextViewer() {
      _StringFormat = (StringFormat)StringFormat.GenericTypographic.Clone();
      _StringFormat.FormatFlags |= StringFormatFlags.NoWrap;
      SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
      BackColor = SystemColors.Window;
      vScrollBar = new VScrollBar();
      vScrollBar.Dock = DockStyle.Right;
      vScrollBar.Visible = false;
      vScrollBar.Scroll += new ScrollEventHandler(vScrollBar_Scroll);
      hScrollBar = new HScrollBar();
      hScrollBar.Dock = DockStyle.Bottom;
      hScrollBar.Visible = false;
      hScrollBar.Scroll += new ScrollEventHandler(hScrollBar_Scroll);
      Controls.Add(vScrollBar);
      Controls.Add(hScrollBar);
    }
    protected override void Dispose(bool disposing) {
      if (disposing && _LastFrame != null) {
        _LastFrame.Dispose();
        _LastFrame = null;
      }
      base.Dispose(disposing);
    }

    /// <summary>Splits text at CRLF, CR or LF; null or empty text has no lines.</summary>
    public static string[] SplitLines(string text) {
      if (string.IsNullOrEmpty(text))
        return new string[0];
      return text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
    }

    #region Layout
    int BorderWidth { get { return _BorderColor.IsEmpty ? 0 : 1; } }
    /// <summary>The client area less the border and the visible scroll bars.</summary>
    protected Rectangle TextRectangle {
      get {
        Rectangle rect = ClientRectangle;
        if (vScrollBar.Visible)
          rect.Width -= vScrollBar.Width;
        if (hScrollBar.Visible)
          rect.Height -= hScrollBar.Height;
        rect.Inflate(-BorderWidth, -BorderWidth);
        if (rect.Width < 0)
          rect.Width = 0;
        if (rect.Height < 0)
          rect.Height = 0;
        return rect;
      }
    }
    /// <summary>The widest line's width in pixels, measured once per text or font.</summary>
    protected int TextWidth {
      get {
        if (_TextWidth < 0)
          _TextWidth = MeasureTextWidth();
        return _TextWidth;
      }
    }
    int MeasureTextWidth() {
      int result = 0;
      WithGraphics(delegate(Graphics graphics) {
        foreach (string line in _Lines)
          result = Math.Max(result, (int)Math.Ceiling(GetTextWidth(graphics, line)));
      });
      return result;
    }
    /// <summary>Runs the action with the control's graphics, or with a bitmap's before the control has a window.</summary>
    protected void WithGraphics(Action<Graphics> action) {
      if (IsHandleCreated) {
        using (Graphics graphics = CreateGraphics())
          action(graphics);
        return;
      }
      using (Bitmap bitmap = new Bitmap(1, 1))
      using (Graphics graphics = Graphics.FromImage(bitmap))
        action(graphics);
    }
    public int MaxTopLine { get { return Math.Max(0, LineCount - VisibleLineCount); } }
    public int MaxLeftPixel { get { return Math.Max(0, TextWidth - TextRectangle.Width); } }

    void UpdateScrollBars() {
      if (_UpdatingScrollBars)
        return;
      _UpdatingScrollBars = true;
      try {
        // Showing one bar narrows the text area, which can make the other one needed too.
        for (int pass = 0; pass < 2; pass++) {
          vScrollBar.Visible = (_ScrollBars & ScrollBars.Vertical) != 0 && LineCount > VisibleLineCount;
          hScrollBar.Visible = (_ScrollBars & ScrollBars.Horizontal) != 0 && TextWidth > TextRectangle.Width;
        }
        _TopLine = Math.Min(_TopLine, MaxTopLine);
        _LeftPixel = Math.Min(_LeftPixel, MaxLeftPixel);
        vScrollBar.Minimum = 0;
        vScrollBar.LargeChange = Math.Max(1, VisibleLineCount);
        vScrollBar.Maximum = Math.Max(0, LineCount - 1);
        vScrollBar.Value = _TopLine;
        hScrollBar.Minimum = 0;
        hScrollBar.SmallChange = Math.Max(1, (int)SpaceWidth);
        hScrollBar.LargeChange = Math.Max(1, TextRectangle.Width);
        hScrollBar.Maximum = Math.Max(0, TextWidth - 1);
        hScrollBar.Value = _LeftPixel;
      }
      finally {
        _UpdatingScrollBars = false;
      }
    }
    #endregion

    #region View adjusting
    /// <summary>Holds scroll bar updates and repaints until the matching EndViewAdjust.</summary>
    public void BeginViewAdjust() {
      _ViewAdjustCount++;
    }
    public void EndViewAdjust() {
      if (_ViewAdjustCount > 0)
        _ViewAdjustCount--;
      if (_ViewAdjustCount == 0)
        ViewChanged();
    }
    bool IsAdjustingView { get { return _ViewAdjustCount > 0; } }
    void ViewChanged() {
      if (IsAdjustingView)
        return;
      UpdateScrollBars();
      RefreshTextWindow();
    }
    public void RefreshTextWindow() {
      Invalidate(TextRectangle);
    }
    #endregion

    #region Measuring
    protected virtual void CalculateSpaceWidth(Graphics graphics) {
      if (graphics == null) {
        WithGraphics(delegate(Graphics g) { CalculateSpaceWidth(g); });
        return;
      }
      _SpaceWidth = GetTextWidth(graphics, " ");
    }
    protected void InvalidateSpaceWidth() {
      _SpaceWidth = -1;
      _TextWidth = -1;
    }
    protected float GetTextWidth(Graphics graphics, string text) {
      return GetTextWidth(graphics, text, Font);
    }
    protected virtual float GetTextWidth(Graphics graphics, string text, Font font) {
      if (string.IsNullOrEmpty(text))
        return 0;
      return graphics.MeasureString(text, font, int.MaxValue, _StringFormat).Width;
    }
    /// <summary>The pixel width of a space in the control's font.</summary>
    public float SpaceWidth {
      get {
        if (_SpaceWidth == -1)
          CalculateSpaceWidth(null);
        return _SpaceWidth;
      }
    }
    /// <summary>
    /// The size that shows every line whole, without scroll bars: the widest line and all lines,
    /// with the border.
    /// </summary>
    public Size GetIdealSize() {
      int border = 2 * BorderWidth;
      return new Size(TextWidth + border + 1, LineCount * LineHeight + border);
    }
    #endregion

    #region Painting
    protected override void OnPaint(PaintEventArgs e) {
      Rectangle client = ClientRectangle;
      if (client.Width <= 0 || client.Height <= 0)
        return;
      Bitmap frame = new Bitmap(client.Width, client.Height);
      using (Graphics graphics = Graphics.FromImage(frame)) {
        using (Brush back = new SolidBrush(BackColor))
          graphics.FillRectangle(back, client);
        PaintText(graphics, TextRectangle);
        if (!_BorderColor.IsEmpty)
          using (Pen pen = new Pen(_BorderColor))
            graphics.DrawRectangle(pen, 0, 0, client.Width - 1, client.Height - 1);
      }
      e.Graphics.DrawImageUnscaled(frame, 0, 0);
      if (_LastFrame != null)
        _LastFrame.Dispose();
      _LastFrame = frame;
      OnPainted(e);
    }
    void PaintText(Graphics graphics, Rectangle textRect) {
      System.Drawing.Drawing2D.GraphicsState state = graphics.Save();
      try {
        graphics.SetClip(textRect);
        graphics.TranslateTransform(textRect.Left, textRect.Top);
        Rectangle area = new Rectangle(0, 0, textRect.Width, textRect.Height);
        PaintBackground(graphics, area);
        int lineHeight = LineHeight;
        for (int lineIndex = _TopLine, top = 0; lineIndex < _Lines.Length && top < area.Height; lineIndex++, top += lineHeight) {
          Rectangle lineRect = new Rectangle(-_LeftPixel, top, area.Width + _LeftPixel, lineHeight);
          PaintLineBackground(graphics, lineRect, lineIndex);
          PaintLineText(graphics, lineRect, lineIndex);
          PaintLineForeground(graphics, lineRect, lineIndex);
        }
      }
      finally {
        graphics.Restore(state);
      }
    }
    protected virtual void OnPainted(PaintEventArgs e) {
      if (Painted != null)
        Painted(this, e);
    }
    /// <summary>Paints behind the lines, over the whole text area.</summary>
    protected virtual void PaintBackground(Graphics graphics, Rectangle controlRect) {
    }
    protected virtual void PaintLineBackground(Graphics graphics, Rectangle lineRect, int lineIndex) {
    }
    protected virtual void PaintLineText(Graphics graphics, Rectangle lineRect, int lineIndex) {
      using (Brush brush = new SolidBrush(ForeColor))
        graphics.DrawString(_Lines[lineIndex], Font, brush, lineRect.Location, _StringFormat);
    }
    protected virtual void PaintLineForeground(Graphics graphics, Rectangle lineRect, int lineIndex) {
    }
    /// <summary>A copy of the picture last shown on screen, or null before the first paint.</summary>
    protected Bitmap GetTextImage() {
      if (_LastFrame == null)
        return null;
      return (Bitmap)_LastFrame.Clone();
    }
    #endregion

    #region Text
    /// <summary>Called after the lines changed, before the view repaints.</summary>
    protected virtual void LinesChanged() {
    }
    protected override void OnFontChanged(EventArgs e) {
      base.OnFontChanged(e);
      InvalidateSpaceWidth();
      ViewChanged();
    }
    protected override void OnResize(EventArgs e) {
      base.OnResize(e);
      ViewChanged();
    }
    protected override void OnMouseWheel(MouseEventArgs e) {
      base.OnMouseWheel(e);
      TopLine -= e.Delta / 120 * SystemInformation.MouseWheelScrollLines;
    }
    void vScrollBar_Scroll(object sender, ScrollEventArgs e) {
      TopLine = e.NewValue;
    }
    void hScrollBar_Scroll(object sender, ScrollEventArgs e) {
      LeftPixel = e.NewValue;
    }
    #endregion

    #region Properties
    [Browsable(true), EditorBrowsable(EditorBrowsableState.Always)]
    public override string Text {
      get { return base.Text; }
      set {
        if (value == null)
          value = string.Empty;
        base.Text = value;
        _Lines = SplitLines(value);
        _TextWidth = -1;
        LinesChanged();
        ViewChanged();
      }
    }
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string[] Lines { get { return _Lines; } }
    public int LineCount { get { return _Lines.Length; } }
    public int LineHeight { get { return Math.Max(1, Font.Height); } }
    /// <summary>How many whole lines fit in the text area.</summary>
    public int VisibleLineCount { get { return TextRectangle.Height / LineHeight; } }
    /// <summary>The index of the first line shown, kept between 0 and MaxTopLine.</summary>
    public int TopLine {
      get { return _TopLine; }
      set {
        int newValue = Math.Max(0, Math.Min(value, MaxTopLine));
        if (_TopLine == newValue)
          return;
        _TopLine = newValue;
        ViewChanged();
      }
    }
    /// <summary>How many pixels the text is scrolled to the left, kept between 0 and MaxLeftPixel.</summary>
    public int LeftPixel {
      get { return _LeftPixel; }
      set {
        int newValue = Math.Max(0, Math.Min(value, MaxLeftPixel));
        if (_LeftPixel == newValue)
          return;
        _LeftPixel = newValue;
        ViewChanged();
      }
    }
    [DefaultValue(ScrollBars.Both)]
    public ScrollBars ScrollBars {
      get { return _ScrollBars; }
      set {
        if (_ScrollBars == value)
          return;
        _ScrollBars = value;
        ViewChanged();
      }
    }
    /// <summary>The colour of the one-pixel frame; Color.Empty draws none.</summary>
    public Color BorderColor {
      get { return _BorderColor; }
      set {
        if (_BorderColor == value)
          return;
        _BorderColor = value;
        ViewChanged();
        Invalidate();
      }
    }
    #endregion

    /// <summary>Raised after each paint, with the paint's graphics.</summary>
    public event PaintEventHandler Painted;
  }
}
