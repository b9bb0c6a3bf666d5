/*
 * Shows a borderless, round floating window that never takes focus and draws a red ring along its
 * edge. OffscreenCode creates it and calls the hiding Show, which places it topmost through
 * SetWindowPos without activating it. The EventNexus activation handlers keep it topmost only
 * while Visual Studio is active, and the mouse handlers let the user drag it with the left button.
 * Dispose unhooks those handlers before freeing the components.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Win32;
using DevExpress.CodeRush.UserControls;

namespace Refactor_Extractions {
  public class FrmCodeMagnifier : Form {
    internal const int INT_IconMargin = 2;
    /// <summary>
    /// Static and overwritten by every new instance with the width of ilBehaviorIcons, which is 15
    /// as designed.
    /// </summary>
    internal static int INT_IconWidth = 15;
    const int WS_EX_NOACTIVATE = 0x08000000;
    const int WS_EX_TOOLWINDOW = 0x00000080;
    /// <summary>
    /// Negated client position of the last mouse press; adding it to the cursor's screen position
    /// gives the form location while dragging.
    /// </summary>
    Point _MouseOffet;

		#region Designer generated
		private System.ComponentModel.IContainer components;
    private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnHelp;
    private ImageList ilImages;
    private ImageList ilBehaviorIcons;
    private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnHide;
    private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnClose;
		#endregion    

    public FrmCodeMagnifier() {
      InitializeComponent();
      INT_IconWidth = ilBehaviorIcons.ImageSize.Width;
      // These subscriptions must be removed in Dispose, or the handlers would still run on a
      // disposed form.
      EventNexus.VisualStudioDeactivated  += new DefaultHandler(EventNexus_VisualStudioDeactivated);
      EventNexus.VisualStudioActivated    += new DefaultHandler(EventNexus_VisualStudioActivated);
    }
    protected override void Dispose(bool disposing) {
      // A new delegate for the same instance method compares equal to the one added, so -= removes
      // the earlier subscription.
      EventNexus.VisualStudioActivated    -= new DefaultHandler(EventNexus_VisualStudioActivated);
			EventNexus.VisualStudioDeactivated  -= new DefaultHandler(EventNexus_VisualStudioDeactivated);
      // Clears the hint system's record of the control under the mouse, so it no longer points at
      // this closing form.
      if (CodeRush.Hints != null)
        CodeRush.Hints.SetLastTooltipControlUnderMouse(null, null);
			if( disposing )
      {
        if (components != null) 
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.btnClose = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
      this.ilImages = new System.Windows.Forms.ImageList(this.components);
      this.btnHide = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
      this.btnHelp = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
      this.ilBehaviorIcons = new System.Windows.Forms.ImageList(this.components);
      this.SuspendLayout();
      // 
      // btnClose
      // 
      this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btnClose.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
      this.btnClose.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter;
      this.btnClose.ImageIndex = 0;
      this.btnClose.ImageList = this.ilImages;
      this.btnClose.Location = new System.Drawing.Point(240, 4);
      this.btnClose.Name = "btnClose";
      this.btnClose.Size = new System.Drawing.Size(12, 12);
      this.btnClose.TabIndex = 1;
      this.btnClose.TabStop = false;
      // 
      // ilImages
      // 
      this.ilImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth16Bit;
      this.ilImages.ImageSize = new System.Drawing.Size(12, 12);
      this.ilImages.TransparentColor = System.Drawing.Color.Transparent;
      // 
      // btnHide
      // 
      this.btnHide.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btnHide.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
      this.btnHide.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter;
      this.btnHide.ImageIndex = 2;
      this.btnHide.ImageList = this.ilImages;
      this.btnHide.Location = new System.Drawing.Point(227, 4);
      this.btnHide.Name = "btnHide";
      this.btnHide.Size = new System.Drawing.Size(12, 12);
      this.btnHide.TabIndex = 2;
      this.btnHide.TabStop = false;
      // 
      // btnHelp
      // 
      this.btnHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btnHelp.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
      this.btnHelp.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter;
      this.btnHelp.ImageIndex = 4;
      this.btnHelp.ImageList = this.ilImages;
      this.btnHelp.Location = new System.Drawing.Point(214, 4);
      this.btnHelp.Name = "btnHelp";
      this.btnHelp.Size = new System.Drawing.Size(12, 12);
      this.btnHelp.TabIndex = 3;
      this.btnHelp.TabStop = false;
      // 
      // ilBehaviorIcons
      // 
      this.ilBehaviorIcons.ColorDepth = System.Windows.Forms.ColorDepth.Depth16Bit;
      this.ilBehaviorIcons.ImageSize = new System.Drawing.Size(15, 15);
      this.ilBehaviorIcons.TransparentColor = System.Drawing.Color.Transparent;
      // 
      // FrmCodeMagnifier
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(256, 256);
      this.Controls.Add(this.btnHelp);
      this.Controls.Add(this.btnHide);
      this.Controls.Add(this.btnClose);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.Name = "FrmCodeMagnifier";
      this.ShowInTaskbar = false;
      this.Text = "FrmCodeMagnifier";
      this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.FrmCodeMagnifier_MouseDown);
      this.Load += new System.EventHandler(this.FrmCodeMagnifier_Load);
      this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.FrmCodeMagnifier_MouseUp);
      this.Paint += new System.Windows.Forms.PaintEventHandler(this.FrmCodeMagnifier_Paint);
      this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.FrmCodeMagnifier_MouseMove);
      this.ResumeLayout(false);

    }
    private void CheckMousePosition(int xPos, int yPos) {
    }
    private void ShowWindow(IWin32Window window, Point position) {
      // SWP_NOSIZE makes the zero width and height ignored, so only the position and the topmost
      // state change.
      NativeMethods.SetWindowPos(window, Constants.HWND_TOPMOST,
        position.X, position.Y, 0, 0, WindowPosFlags.SWP_SHOWWINDOW | WindowPosFlags.SWP_NOACTIVATE | WindowPosFlags.SWP_NOSIZE);
    }
    private void CloseForm() {
      Close();
    }
    /// <summary>
    /// Hides Form.Show, which would activate the window; a call through a Form-typed reference
    /// still reaches the base method.
    /// </summary>
    public new void Show() {
      ShowWindow(this, this.Location);
    }
    public void RefreshForm() {
      Refresh();
    }
    protected override CreateParams CreateParams {
      get {
        CreateParams result = base.CreateParams;
        // Assigns rather than ORs, so any extended styles from the base are replaced; NOACTIVATE
        // keeps a click from taking focus from the editor, and TOOLWINDOW keeps the window out of
        // the taskbar.
        result.ExStyle = WS_EX_NOACTIVATE | WS_EX_TOOLWINDOW;
        return result;
      }
    }
    private void FrmCodeMagnifier_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
      _MouseOffet = new Point(-e.X, -e.Y);
    }
    private void FrmCodeMagnifier_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e) {
      CheckMousePosition(e.X, e.Y);
      if(e.Button != MouseButtons.Left)
        return;
      Point newPosition = Control.MousePosition;
      // Example: a press at client (30, 40) stores (-30, -40); with the cursor at screen (500,
      // 300) the form moves to (470, 260), keeping the grabbed point under the cursor.
      newPosition.Offset(_MouseOffet.X, _MouseOffet.Y);
      this.Location = newPosition;
    }
    private void FrmCodeMagnifier_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {
    }
    private void FrmCodeMagnifier_Paint(object sender, System.Windows.Forms.PaintEventArgs e) {
      Pen pen = new Pen(Color.Red, 7);
      // The 7-pixel pen straddles the same ellipse used for the Region, so part of the stroke
      // falls outside the window shape.
      e.Graphics.DrawEllipse(pen, 0, 0, this.Width, this.Height);
      pen.Dispose();
    }
    private void EventNexus_VisualStudioDeactivated() {
      // Drops the topmost state without moving, sizing or activating, so other applications can
      // cover the window.
      DevExpress.CodeRush.Win32.NativeMethods.SetWindowPos(this, Constants.HWND_NOTOPMOST,
        0, 0, 0, 0, DevExpress.CodeRush.Win32.WindowPosFlags.SWP_NOSIZE
        | DevExpress.CodeRush.Win32.WindowPosFlags.SWP_NOMOVE
        | DevExpress.CodeRush.Win32.WindowPosFlags.SWP_NOACTIVATE);
    }
    private void EventNexus_VisualStudioActivated() {
      ShowWindow(this, this.Location);
    }
    private void FrmCodeMagnifier_Load(object sender, System.EventArgs e) {
      SetStyle(ControlStyles.DoubleBuffer, true);
      SetStyle(ControlStyles.UserPaint, true);
      SetStyle(ControlStyles.AllPaintingInWmPaint, true);
      // Make window round
	    System.Drawing.Drawing2D.GraphicsPath objGraphicsPath = new System.Drawing.Drawing2D.GraphicsPath();
      // Uses the size at load time; a later resize does not update the Region.
      objGraphicsPath.AddEllipse(0, 0, this.Width, this.Height);
      this.Region = new Region(objGraphicsPath);
      objGraphicsPath.Dispose();
    }
  }
}
