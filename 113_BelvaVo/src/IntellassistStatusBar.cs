using System;
using System.Windows.Forms;
using System.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Extensions;




namespace BelvaVo
{
  /// <summary>This class is a UI element for the Intellassist that
  /// displays colored bars within a rectangle. One bar is colored differently than
  /// the others to signify that it represents the selected item within a collection
  /// of intellassist suggestions.</summary>
  public class IntellassistStatusBar : BillboardWindow
  {
    /// <summary>An ideal width for the bar window.</summary>
    const int INT_IdealStatusWidth = 150;
    /// <summary>The minimum width of any individual status bar.</summary>
    const int INT_MinBarWidth = 10;
    /// <summary>The maximum width of any individual status bar.</summary>
    const int INT_MaxBarWidth = 40;
    /// <summary>The height of the status bar window.</summary>
    const int INT_BarHeight = 5;

    /// <summary>Colors used by the bars.</summary>
    private Color _SelectedFill = Color.FromArgb(92, 254, 42);
    /// <summary>Colors used by the bars.</summary>
    private Color _SelectedCorner = Color.FromArgb(78, 194, 38);
    /// <summary>Colors used by the bars.</summary>
    private Color _SelectedShadow = Color.FromArgb(15, 153, 15);
    /// <summary>Colors used by the bars.</summary>
    private Color _NormalFill = Color.FromArgb(185, 219, 171);
    /// <summary>Colors used by the bars.</summary>
    private Color _NormalShadow = Color.FromArgb(128, 166, 128);

    public IntellassistStatusBar()
    {
      InitializeComponent();
    }

    #region Properties

    /// <summary>The number of intellassist suggestions that the status
    /// bar represents.</summary>
    public int SuggestionCount
    {
      get { return _SuggestionCount; }
    }
    /// <summary>The index of the selected item among all of the intellassist
    /// suggestions.</summary>
    public int SuggestionIndex
    {
      get { return _SuggestionIndex; }
    }

    #endregion

    #region Variables

    /// <summary>Designer components container.</summary>
    private System.ComponentModel.IContainer components;
    /// <summary>The width of an individual intellassist status bar.</summary>
    private int _BarWidth;
    /// <summary>The number of intellassist suggestions in the collection.</summary>
    private int _SuggestionCount;
    /// <summary>The index of the currently selected intellassist suggestion.</summary>
    private int _SuggestionIndex;

    #endregion

    #region Overridden Methods

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #endregion

    #region Designer Methods

    /// <summary>Sets up the window's size, border and paint handler.</summary>
    private void InitializeComponent()
    {
      this.AutoScaleBaseSize = new Size(5, 13);
      this.ClientSize = new Size(100, 5);
      this.FormBorderStyle = FormBorderStyle.None;
      this.Size = new Size(100, 5);
      this.Name = "IntellassistStatusBar";
      this.Text = "";
      this.Paint += new PaintEventHandler(IntellassistStatusBar_Paint);
    }

    #endregion

    #region Event Handlers

    /// <summary>Draws all of the bars for the window. Called when the window
    /// needs to be redrawn.</summary>
    private void IntellassistStatusBar_Paint(object sender, PaintEventArgs e)
    {
      // The background is filled with the editor's background colour first, so bars from an
      // earlier, larger count are painted over.
      using (Brush brush = new SolidBrush(CodeRush.VSSettings.BackgroundColor))
      {
        e.Graphics.FillRectangle(brush, 0, 0, this.Width, this.Height);
      }
      for (int lcount = 0; lcount < _SuggestionCount; lcount++)
      {
        // If the selected index is outside 0..count-1, every bar is drawn as a normal bar.
        if (lcount == _SuggestionIndex)
          DrawIndexedBar(e.Graphics, lcount);
        else
          DrawBar(e.Graphics, lcount);
      }
    }

    #endregion

    #region Private Methods

    /// <summary>Determines the necessary width of all of the bars and resizes
    /// the window accordingly.</summary>
    private void CalcSizes()
    {
      // With no suggestions the bar width and window size are left as they were; the paint loop
      // then draws no bars.
      if (_SuggestionCount == 0)
        return;
      // Integer division leaves unused pixels: 7 suggestions give 150 / 7 = 21 per bar, a window
      // 147 wide.
      _BarWidth = INT_IdealStatusWidth / _SuggestionCount;
      // The clamp keeps each bar between 10 and 40 pixels, so the window is not always the ideal
      // 150 wide. Twenty suggestions give 7, raised to 10, a window 200 wide; two give 75, cut to
      // 40, a window 80 wide.
      _BarWidth = Math.Max(_BarWidth, INT_MinBarWidth);
      _BarWidth = Math.Min(_BarWidth, INT_MaxBarWidth);
      this.Size = new Size(_BarWidth * _SuggestionCount, INT_BarHeight);
    }
    /// <summary>Draws an individual suggestion bar at the specified
    /// index (or location).</summary>
    /// <param name="grfx">Graphics canvas.</param>
    /// <param name="index">Index if the bar.</param>
    private void DrawBar(Graphics grfx, int index)
    {
      // Normal bars start one pixel right of their slot and end four short of its right edge, so
      // neighbouring bars stay visibly apart.
      int x = (index * _BarWidth) + 1;
      using (Pen fillPen = new Pen(_NormalFill))
      {
        using (Pen shadowPen = new Pen(_NormalShadow))
        {
          // The shadow pixel sits just past the fill line's right end, at the same row 2.
          grfx.DrawLine(shadowPen, x + _BarWidth - 3, 2, x + _BarWidth - 4, 2);
          grfx.DrawLine(fillPen, x, 2, x + _BarWidth - 4, 2);
        }
      }
    }
    /// <summary>Draws the suggestion bar at the specified index with a special
    /// color to make it stand out from all of the other bars.</summary>
    /// <param name="grfx">Graphics canvas.</param>
    /// <param name="index">Index of the target bar.</param>
    private void DrawIndexedBar(Graphics grfx, int index)
    {
      // The selected bar uses the full slot from its left edge and spans rows 1 to 3, so it looks
      // taller than the single-row normal bars.
      int x = index * _BarWidth;
      using (Brush brush = new SolidBrush(_SelectedFill))
      {
        grfx.FillRectangle(brush, x, 1, _BarWidth - 1, 3);
      }
      using (Pen shadowPen = new Pen(_SelectedShadow))
      {
        using (Pen cornerPen = new Pen(_SelectedCorner))
        {
          // Corner and shadow lines trace the right and bottom edges of the filled rectangle,
          // giving it a raised look.
          grfx.DrawLine(cornerPen, x + _BarWidth - 1, 1, x + _BarWidth - 1, 2);
          grfx.DrawLine(cornerPen, x, 3, x + 1, 3);
          grfx.DrawLine(shadowPen, x + 1, 3, x + _BarWidth - 1, 3);
          grfx.DrawLine(shadowPen, x + _BarWidth - 1, 2, x + _BarWidth - 1, 3);
        }
      }
    }

    #endregion

    #region Public Methods

    /// <summary>Updates the number of bars in the status bar window and which
    /// one is selected.</summary>
    /// <param name="suggestions">The collection of intellassist suggestions
    /// that defines the number of bars and indexed selection.</param>
    public void Update(IntellassistSuggestions suggestions)
    {
      // Count and index are copied before CalcSizes, which reads the count to size the window;
      // Invalidate then repaints with the new values.
      _SuggestionCount = suggestions.Count;
      _SuggestionIndex = suggestions.Index;
      CalcSizes();
      this.Invalidate();
    }

    #endregion
  }
}
