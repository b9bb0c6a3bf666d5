/*
 * A small hint window that shows one line of text in an auto-sized label, sizes itself to fit the
 * label and paints a thin border around its edge. The constructor and the Hint setter both resize
 * the window to the label's size plus a margin.
 */
using DevExpress.CodeRush.Core;
using System.Windows.Forms;
using System.Drawing;

namespace CR_RecentFiles
{
  public class FullPathHint : HintWindowBase
  {
    private Label lblHint;
    public FullPathHint ()
      : this (string.Empty)
    {
    }

    public FullPathHint (string hint)
    {
      InitializeComponent();
      this.lblHint.Text = hint;
      // The label sits at (2,1), so adding 4 and 2 leaves 2 pixels on each side and 1 above and
      // below; a 36x16 label gives a 40x18 window.
      this.Size = new Size(this.lblHint.Size.Width + 4, this.lblHint.Size.Height + 2);
    }

    private void InitializeComponent ()
    {
      this.lblHint = new System.Windows.Forms.Label();
      this.SuspendLayout();
      //
      // lblHint
      //
      this.lblHint.AutoSize = true;
      this.lblHint.Location = new System.Drawing.Point(2, 1);
      this.lblHint.Name = "lblHint";
      this.lblHint.Size = new System.Drawing.Size(36, 16);
      this.lblHint.TabIndex = 0;
      this.lblHint.Text = "lblHint";
      this.lblHint.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // FullPathHint
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(208, 248);
      this.Controls.Add(this.lblHint);
      this.Name = "FullPathHint";
      this.Paint += new PaintEventHandler(FullPathHint_Paint);

      this.ResumeLayout(false);
    }

    void FullPathHint_Paint (object sender, PaintEventArgs e)
    {
      // DrawRectangle covers width+1 by height+1 pixels, so subtracting 1 keeps the border inside
      // the window.
      using (Pen lPen = new Pen(Color.FromArgb(215, 214, 147)))
        e.Graphics.DrawRectangle(lPen, 0, 0, this.Size.Width - 1, this.Size.Height - 1);
    }
    
    public string Hint
    {
      get { return this.lblHint.Text; }
      set
      {
        if (value == null)
          value = string.Empty;
        // Unchanged text returns early and skips the resize.
        if (this.lblHint.Text == value)
          return;
        this.lblHint.Text = value;
        this.Size = new Size(this.lblHint.Size.Width + 4, this.lblHint.Size.Height + 2);
      }
    }
  
  }
}
