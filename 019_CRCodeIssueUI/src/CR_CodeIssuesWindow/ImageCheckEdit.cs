/*
 * A check box that paints itself. It fills with the look-and-feel control color, draws a 16x16
 * check-state image from the shared image list, an optional second image chosen by ImageIndex,
 * then vertically centered text. Each image takes 18 pixels of width, so text starts at x 18, or
 * 36 with the second image. OnPaintBackground fills with the same color, so both paint passes
 * agree.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.Utils.Design;
using DevExpress.ZenmeRix.Controls.Utils;
using CheckBox = DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit;
using DevExpress.ZenmeRix.Controls.LookAndFeel;

namespace CR_CodeIssuesWindow
{
  class ImageCheckEdit : CheckBox
  {
    public ImageCheckEdit()
    {
      Properties.Appearance.TextOptions.VAlignment = VertAlignment.Center;
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      Color clrBack = LookAndFeelHelper.GetSystemColor(LookAndFeel, SystemColors.Control);
      Color clrText = LookAndFeelHelper.GetSystemColor(LookAndFeel, SystemColors.ControlText);
      using (Brush br = new SolidBrush(clrBack))
      {
        e.Graphics.FillRectangle(br, e.ClipRectangle);
      }

      // Centers a 16-pixel image: a 20-pixel-high control gives (20 - 16) / 2 = 2. A control
      // shorter than 16 would give a negative offset, so it is clamped to 0 and the image is drawn
      // from the top.
      int imageYPosition = (Height - 16) / 2;
      if (imageYPosition < 0)
        imageYPosition = 0;

      // Only Indeterminate and Checked are tested; every other state falls through to the last
      // choice.
      int stateIndex = CheckState == CheckState.Indeterminate ? 168 : CheckState == CheckState.Checked ? 165 : 166;
      e.Graphics.DrawImage(DevExpress.CodeRush.StructuralParser.SharedImages.Images16x16.Images[stateIndex], 0, imageYPosition);
      int textStartXPosition = 18;
      // -1, the default, means no extra image. Any index of 0 or more draws a second image right
      // after the check image and moves the text 18 pixels further right.
      if (ImageIndex > -1)
      {
        e.Graphics.DrawImage(DevExpress.CodeRush.StructuralParser.SharedImages.Images16x16.Images[ImageIndex],
          textStartXPosition, imageYPosition);
        textStartXPosition += 18;
      }

      // Spans the full control height so the centered line alignment below centers the text
      // vertically; one pixel is left free at the right edge.
      Rectangle textRect = new Rectangle(textStartXPosition, 0, Width - textStartXPosition - 1, Height);
      // Works on a clone, disposed with the using block, so only the copy gets vertical centering.
      using (StringFormat sf = (StringFormat)StringFormat.GenericTypographic.Clone())
      {
        sf.LineAlignment = StringAlignment.Center;
        using (Brush br = new SolidBrush(clrText))
        {
          e.Graphics.DrawString(Text, Font, br, textRect, sf);
        }
      }

      // The focus rectangle surrounds the text area only, not the images.
      if (Focused)
        ControlPaint.DrawFocusRectangle(e.Graphics, textRect, clrText, clrBack);
    }

    protected override void OnPaintBackground(PaintEventArgs e)
    {
      Color clrBack = LookAndFeelHelper.GetSystemColor(this.LookAndFeel, SystemColors.Control);
      using (Brush br = new SolidBrush(clrBack))
      {
        e.Graphics.FillRectangle(br, e.ClipRectangle);
      }
    }

    /// <summary>
    /// Browsable(false) keeps this out of the property grid; ImageIndex names it in its ImageList
    /// attribute so the index editor can offer these images.
    /// </summary>
    [TypeConverter(typeof(ImageCollectionImagesConverter)), Browsable(false)]
    public object Images
    {
      get
      {
        return DevExpress.CodeRush.StructuralParser.SharedImages.Images16x16;
      }
    }

    private int _ImageIndex = -1;
    [DefaultValue(-1), Editor(typeof(ImageIndexesEditor), typeof(UITypeEditor))]
    [ImageList("Images")]
    public int ImageIndex
    {
      get
      {
        return _ImageIndex;
      }
      set
      {
        // Invalidating on every set makes a new image show on the next paint.
        _ImageIndex = value;
        Invalidate();
      }
    }
  }
}
