/*
 * Builds a three-column TableLayoutPanel of links, labels and icons, one row at a time, which
 * subclasses fill in their constructors. The Create methods make styled controls that share one
 * lazily created font, and they return null for empty text or a null image. AddControlToTable
 * ignores a null control, so those results can be passed straight in. Each Add call appends a row
 * at Table.RowCount and first makes sure a RowStyle exists for it, which MultiLineLabel relies on
 * to pin its row to its measured height.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using System.Drawing;
using RowStyle = System.Windows.Forms.RowStyle;

namespace ObmeLin
{
  public class ActionControls : IActionControls
  {
    private Font _DefaultFont;
    private TableLayoutPanel _Table;
    private Image _ZenmeRixIcon;
    public ActionControls()
    {
      _Table = new TableLayoutPanel();
      _Table.AutoSize = true;
      _Table.AutoScroll = false;
      _Table.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      _Table.ColumnCount = 3;
      _Table.ColumnStyles.Add(new ColumnStyle());
      _Table.ColumnStyles.Add(new ColumnStyle());
      _Table.ColumnStyles.Add(new ColumnStyle());
    }

    public void AddControlToTable(Control control, int column)
    {
      AddControlToTable(control, column, 1);
    }

    public void AddControlToTable(Control control, int column, int columnSpan)
    {
      if (control == null)
      {
        return;
      }
      // RowStyles can lag behind RowCount; adding one here keeps a style at the new row's index,
      // so MultiLineLabel's lookup for that row succeeds.
      if (Table.RowStyles.Count <= Table.RowCount)
      {
        Table.RowStyles.Add(new RowStyle());
      }
      int row = Table.RowCount;
      Table.Controls.Add(control, column, row);
      if (columnSpan > 1)
      {
        Table.SetColumnSpan(control, columnSpan);
      }
      // RowCount grows by one per call even when the control spans several columns, so the next
      // Add starts a fresh row.
      Table.RowCount = row + 1;
    }

    public void AddControlsToLine(params Control[] controls)
    {
      int row = Table.RowCount;
      if (Table.RowStyles.Count <= Table.RowCount)
      {
        Table.RowStyles.Add(new RowStyle());
      }
      for (int column = 0; column < controls.Length; column++)
      {
        Table.Controls.Add(controls[column], column, row);
      }
      Table.RowCount = row + 1;
    }

    public ActionLink CreateActionLink(string text, string toolTipText, bool fill)
    {
      ActionLink Link = new ActionLink(text);
      Link.AutoSize = true;
      Link.ToolTipText = toolTipText;
      Link.Font = DefaultFont;
      // A filled link is anchored left, with a 10-pixel left margin inside its cell.
      if (fill)
      {
        Link.Margin = new Padding(10, 0, 0, 0);
        Link.Anchor = AnchorStyles.Left;
      }
      return Link;
    }

    /// <summary>
    /// After each layout it sets its table row to an absolute height equal to its own, so wrapped
    /// text gets a row tall enough for all its lines.
    /// </summary>
    private class MultiLineLabel : LabelControl
    {
      private bool _Inside;
      protected override void OnLayout(LayoutEventArgs levent)
      {
        if (_Inside)
        {
          return;
        }
        base.OnLayout(levent);
        TableLayoutPanel Panel = this.Parent as TableLayoutPanel;
        if (Panel == null)
        {
          return;
        }
        // Changing the row style makes the panel lay out again, which can call back in here; the
        // flag turns that nested call into a no-op, and finally clears it on every exit.
        _Inside = true;
        try
        {
          // GetRow gives -1 for a control with no row, which the range check turns away.
          int Row = Panel.GetRow(this);
          if (Row >= 0 && Row < Panel.RowStyles.Count)
          {
            RowStyle Style = Panel.RowStyles[Row];
            if (Style == null)
            {
              return;
            }
            if (Style.SizeType == SizeType.Absolute && Style.Height == Height)
            {
              return;
            }
            Style.SizeType = SizeType.Absolute;
            Style.Height = Height;
          }
        }
        finally
        {
          _Inside = false;
        }
      }
    }

    public LabelControl CreateMultilineLabel(string text)
    {
      if (String.IsNullOrEmpty(text))
      {
        return null;
      }

      // Anchored left and right with vertical auto-size, the label takes the column width and
      // grows downward to fit its text.
      return new MultiLineLabel()
      {
        Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
        Font = DefaultFont,
        Text = text,
        ForeColor = Color.FromArgb(115, 113, 115),
        AutoSizeMode = LabelAutoSizeMode.Vertical,
        Margin = DefaultMargin,
      };
    }

    public PictureBox CreatePictureBox(Image image)
    {
      if (image == null)
      {
        return null;
      }
      return new PictureBox()
      {
        Image = image,
        Margin = new Padding(14, DefaultMargin.Top, DefaultMargin.Right, DefaultMargin.Bottom),
        SizeMode = PictureBoxSizeMode.AutoSize
      };
    }

    public LabelControl CreateLabel(string text, bool fill)
    {
      if (String.IsNullOrEmpty(text))
      {
        return null;
      }
      LabelControl Label = new LabelControl();
      Label.Font = DefaultFont;
      Label.AutoSize = true;
      Label.Margin = DefaultMargin;
      Label.Padding = new Padding(0, 0, 0, 1);
      Label.Text = text;
      if (fill)
      {
        Label.Anchor = AnchorStyles.Left;
      }
      return Label;
    }

    /// <summary>
    /// Defaults the right part to ":", e.g. ("This CodeRush feature was ", "executed") reads as
    /// that text, then "executed" in bold, then ":".
    /// </summary>
    public Control CreateStdMultiFontLabel(string leftSide, string middleSide)
    {
      return CreateStdMultiFontLabel(leftSide, middleSide, ":");
    }

    public Control CreateStdMultiFontLabel(string leftSide, string middleSide, string rightSide)
    {
      if (String.IsNullOrEmpty(leftSide))
      {
        return null;
      }
      MultiFontLabel Label = new MultiFontLabel();
      Label.Anchor = AnchorStyles.Left;
      Label.Margin = new Padding(1, 0, 0, 1);
      Label.AddText(leftSide, DefaultFont);
      // Parts stop at the first empty one, so an empty middleSide also drops rightSide.
      if (String.IsNullOrEmpty(middleSide))
      {
        return Label;
      }
      Label.AddText(middleSide, DefaultBoldFont);
      if (String.IsNullOrEmpty(rightSide))
      {
        return Label;
      }
      Label.AddText(rightSide, DefaultFont);
      return Label;
    }

    public virtual IEnumerable<Control> GetControls()
    {
      return new List<Control>(new Control[] { Table });
    }

    public TableLayoutPanel Table
    {
      get
      {
          return _Table;
      }
    }

    public Font DefaultFont
    {
      get
      {
        if (_DefaultFont == null)
        {
          try
          {
            // Created once and cached; if constructing Arial throws, the generic sans-serif family
            // at the same size is used.
            _DefaultFont = new Font("Arial", 9);
          }
          catch
          {
            _DefaultFont = new Font(FontFamily.GenericSansSerif, 9);
          }
        }
        return _DefaultFont;
      }
    }

    public Font DefaultBoldFont
    {
      get 
      { 
        // A new bold Font in the default family and size is built on each read.
        return new Font(DefaultFont.FontFamily, DefaultFont.Size, FontStyle.Bold); 
      }
    }

    public Padding DefaultMargin
    {
      get 
      { 
        return new Padding(3, 0, 0, 0); 
      }
    }

    public Image ZenmeRixImage
    {
      get 
      {
        if (_ZenmeRixIcon == null)
        {
          _ZenmeRixIcon = SharedImages.Images16x16.Images[72];
        }
        return _ZenmeRixIcon;
      }
    }
  }
}
