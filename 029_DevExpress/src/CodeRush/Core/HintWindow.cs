/*
 * Shows a borderless popup that sizes itself to its hint text and paints a background, a border
 * and the text in system info colors. It can hide itself after a delay. Show measures the text,
 * displays the form and, when the timer is in use, starts a countdown whose tick calls Hide.
 * OnPaint wraps the paint arguments in a HintPaintEventArgs and runs the virtual steps in order:
 * background, border, then contents. It then disposes every brush and pen that object created.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.Core {
  public class HintWindow : BillboardWindow {
    #region Fields
    /// <summary>
    /// Delay in milliseconds used by the parameterless constructor.
    /// </summary>
    protected static int DefaultShowInterval = 4000;
    /// <summary>
    /// A Windows Forms timer raises Tick on the UI thread, so the automatic Hide runs there.
    /// </summary>
    private Timer _Timer;
    private int _ShowInterval;
    private string _Hint = "";
    private bool _UseTimer;
    private int _Border = 1;
    private bool _Active;
    #endregion
    #region Constructors/Destructors
    public HintWindow() : this(DefaultShowInterval, true) { }
    /// <summary>
    /// showInterval must be positive, because it goes straight to the timer's Interval, which
    /// rejects values below 1.
    /// </summary>
    public HintWindow(int showInterval, bool useTimer) {
      InitializeComponent();
      _Active = false;
      _UseTimer = useTimer;
      _ShowInterval = showInterval;
      _Timer = new Timer();
      // The timer stays idle until Show or ResetTimer starts it.
      _Timer.Enabled = false;
      _Timer.Interval = showInterval;
      _Timer.Tick += new EventHandler(timeExecute_Tick);
    }

    #endregion

    #region InitializeComponent()
    private void InitializeComponent() {
      AutoScaleBaseSize = new Size(5, 13);
      ClientSize = new Size(100, 5);
      FormBorderStyle = FormBorderStyle.None;
      Size = new Size(100, 5);
      Name = "HintWindow";
      Text = "";
    }
    #endregion

    #region Properties

    [Localizable(true)]
    public string Hint {
      get { return _Hint; }
      set {
        if (_Hint == value)
          return;
        _Hint = value;
        // Resizes at once outside the designer, so a new hint never paints into the previous
        // text's bounds.
        if (!DesignMode) {
          Size = CalculateSize();
        }
      }
    }
    public int ShowInterval {
      get { return _ShowInterval; }
      set {
        if (_ShowInterval == value)
          return;
        _ShowInterval = value;
        // A value of zero or less is stored but does not reach the timer, which keeps its previous
        // interval.
        if (value > 0)
          _Timer.Interval = value;
      }
    }
    public int Border {
      get { return _Border; }
      set {
        if (_Border == value)
          return;
        // Does not resize or repaint; the new width applies at the next Show or Hint change, and
        // at the next paint.
        _Border = value;
      }
    }
    public bool Active {
      get { return _Active; }
    }
    #endregion
    #region Methods
    /// <summary>
    /// These methods hide rather than override Form's, so a call through a Form reference skips
    /// _Active and the timer. Stopping first makes a repeated Show restart the full interval.
    /// </summary>
    public new void Show() {
      _Active = true;
      _Timer.Stop();
      Size = CalculateSize();
      base.Show();
      if (_UseTimer)
        _Timer.Start();
    }
    public new void Hide() {
      _Active = false;
      if (_UseTimer)
        _Timer.Stop();  // stop the thing
      base.Hide();
    }
    /// <summary>
    /// Restarts the countdown from zero. When useTimer is set, it starts the timer even while
    /// hidden, and the tick then calls Hide.
    /// </summary>
    public void ResetTimer() {
      _Timer.Stop();  // stop the thing
      if (_UseTimer)
        _Timer.Start();
    }
    /// <summary>
    /// Adds the border on both sides plus one pixel to the measured text, e.g. text of 80x13 with
    /// Border 1 gives 83x16.
    /// </summary>
    protected virtual Size CalculateSize() {
      Size size = new Size(100, 10);
      using (Graphics g = CreateGraphics()) {
        size = g.MeasureString(Hint, Font).ToSize();
        size.Height += 2 * _Border + 1;
        size.Width += 2 * _Border + 1;
      }
      return size;
    }
    #endregion

    #region Paint Methods
    protected virtual void PaintBackGround(HintPaintEventArgs e) {
      e.Graphics.FillRectangle(e.BackBrush, ClientRectangle);
    }
    /// <summary>
    /// With Border 1 the rectangle is (0,0,W-1,H-1); a one-pixel DrawRectangle covers width+1
    /// pixels, so the outline lands on the last column and row. With Border 3 it is offset by 2 and
    /// shrunk by 5. With Border 0 it is unchanged.
    /// </summary>
    protected virtual Rectangle GetBorderRectangle() {
      Rectangle brect = ClientRectangle;
      int preBorder = _Border - 1;
      if (preBorder > 0) {
        brect.Offset(preBorder, preBorder);
        brect.Width -= preBorder;
        brect.Height -= preBorder;
      }
      if (_Border > 0) {
        brect.Width -= _Border;
        brect.Height -= _Border;
      }
      return brect;
    }
    protected virtual void PaintBorder(HintPaintEventArgs e) {
      e.Graphics.DrawRectangle(e.BorderPen, GetBorderRectangle());
    }
    protected virtual void PaintText(HintPaintEventArgs e, string text) {
      PaintText(e, GetBorderRectangle(), text);
    }
    /// <summary>
    /// Centers the text vertically and left-aligns it; LineLimit shows only whole lines.
    /// </summary>
    protected virtual void PaintText(HintPaintEventArgs e, Rectangle rect, string text) {
      using (StringFormat sf = new StringFormat()) {
        sf.LineAlignment = StringAlignment.Center;
        sf.Alignment = StringAlignment.Near;
        sf.FormatFlags = StringFormatFlags.LineLimit;
        e.Graphics.DrawString(text, Font, e.TextBrush, rect, sf);
      }
    }
    protected virtual void PaintContents(HintPaintEventArgs e) {
      PaintText(e, Hint);
    }
    protected override void OnPaint(PaintEventArgs e) {
      HintPaintEventArgs he = new HintPaintEventArgs(e);
      // The finally block disposes the GDI objects even when a paint step throws. Graphics is left
      // alone because the PaintEventArgs owns it.
      try {
        PaintBackGround(he);
        PaintBorder(he);
        PaintContents(he);
      } finally {
        he.TextPen.Dispose();
        he.BorderPen.Dispose();
        he.SeparatePen.Dispose();
        he.BackBrush.Dispose();
        he.TextBrush.Dispose();
        he.SeparateBrush.Dispose();
        he.BorderBrush.Dispose();
      }
    }
    #endregion

    #region Event Handlers
    private void timeExecute_Tick(object sender, System.EventArgs e) {
      if (this != null)
        Hide();
    }
    #endregion
  }

  #region Hint Paint Event Args
  /// <summary>
  /// Each paint gets fresh brushes and pens built from SystemColors; whoever creates this object
  /// must dispose them all.
  /// </summary>
  public class HintPaintEventArgs : EventArgs {
    #region PRIVATE PROPERTIES
    private Graphics _Graphics;
    private Rectangle _ClipRectangle;
    private Brush _BackBrush;
    private Brush _TextBrush;
    private Brush _SeparateBrush;
    private Brush _BorderBrush;
    private Pen _TextPen;
    private Pen _BorderPen;
    private Pen _SeparatePen;
    #endregion
    #region Constructors
    public HintPaintEventArgs(PaintEventArgs e) {
      _Graphics = e.Graphics;
      _ClipRectangle = e.ClipRectangle;
      _BackBrush = new SolidBrush(SystemColors.Info);
      _TextBrush = new SolidBrush(SystemColors.InfoText);
      _SeparateBrush = new SolidBrush(CodeRush.Color.Blend(SystemColors.Info, SystemColors.InfoText, 90));
      _BorderBrush = new SolidBrush(CodeRush.Color.Blend(SystemColors.Info, SystemColors.InfoText, 50));
      _TextPen = new Pen(_TextBrush, 1);
      _BorderPen = new Pen(_BorderBrush, 1);
      _SeparatePen = new Pen(_SeparateBrush, 1);
    }
    #endregion
    #region Graphics
    public Graphics Graphics {
      get { return _Graphics; }
    }
    public Rectangle ClipRectangle {
      get { return _ClipRectangle; }
    }
    #endregion
    #region Brushes
    public Brush BackBrush {
      get { return _BackBrush; }
    }
    public Brush TextBrush {
      get { return _TextBrush; }
    }
    public Brush SeparateBrush {
      get { return _SeparateBrush; }
    }
    public Brush BorderBrush {
      get { return _BorderBrush; }
    }
    #endregion
    #region Pens
    public Pen TextPen {
      get { return _TextPen; }
    }
    public Pen BorderPen {
      get { return _BorderPen; }
    }
    public Pen SeparatePen {
      get { return _SeparatePen; }
    }
    #endregion
  }
  #endregion
}
