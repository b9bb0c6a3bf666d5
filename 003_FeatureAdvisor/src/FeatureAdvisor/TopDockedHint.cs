/*
 * Hint window pinned to the top-right corner of the active text view, switching between a
 * 37-pixel-wide icon and a bar as wide as the view. It starts collapsed; a click on any part
 * except the close button expands it, and a click while expanded opens the history window. The
 * close button records ClosedByUser and hides the hint through CodeRush.Hints, and the collapse
 * button returns it to the icon. Editor resizes realign it while keeping the current state. One
 * shared instance is reachable through Instance, and the finalizer detaches the resize handler and
 * clears that instance.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace FeatureAdvisor
{
  public class TopDockedHint : MessageHintBase
  {
    /// <summary>
    /// Only the width is used when collapsed; the height stays at the form's current height.
    /// </summary>
    Size _CollapsedSize = new Size(37, 39);
    static TopDockedHint _Instance;
    public static TopDockedHint Instance
    {
      get
      {
        if (_Instance == null)
          _Instance = new TopDockedHint();
        return _Instance;
      }
    }
    public TopDockedHint()
      : base()
    {
      InitializeComponent();
      // Must follow InitializeComponent because it sets btnCollapse; _IsCollapsed starts false, so
      // this first call really positions the hint.
      CollapseToIcon();
      EventNexus.EditorSizeChanged += new EditorEventHandler(this.ehEditorSizeChanged);
      // Clicks on child controls do not reach the form's MouseClick, so the same handler is
      // attached to every child as well.
      this.MouseClick += new MouseEventHandler(this.ehHintClick);
      btnClose.MouseClick += new MouseEventHandler(this.ehHintClick);
      lbGeneralNotification.MouseClick += new MouseEventHandler(this.ehHintClick);
      lbHeader.MouseClick += new MouseEventHandler(this.ehHintClick);
      flowLayoutPanel.MouseClick += new MouseEventHandler(this.ehHintClick);
      pbIcon.MouseClick += new MouseEventHandler(this.ehHintClick);
      this.MouseLeave += new EventHandler(this.ehMouseLeave);
      this.MouseEnter += new EventHandler(this.ehMouseEnter);
      btnClose.MouseEnter += new EventHandler(this.ehMouseEnter);
      lbGeneralNotification.MouseEnter += new EventHandler(this.ehMouseEnter);
      lbHeader.MouseEnter += new EventHandler(this.ehMouseEnter);
      flowLayoutPanel.MouseEnter += new EventHandler(this.ehMouseEnter);
      pbIcon.MouseEnter += new EventHandler(this.ehMouseEnter);

    }

    ~TopDockedHint()
    {
      EventNexus.EditorSizeChanged -= new EditorEventHandler(this.ehEditorSizeChanged);
      _Instance = null;
    }

    bool _IsCollapsed;
    /// <summary>
    /// The guard makes repeated calls harmless; Show calls this on every display.
    /// </summary>
    void CollapseToIcon()
    {
      if (_IsCollapsed)
        return;
      ArrangeWithTextView(true);
      _IsCollapsed = true;
      btnCollapse.Visible = false;
    }

    void ExpandToBar()
    {
      if (!_IsCollapsed)
        return;
      ArrangeWithTextView(false);
      _IsCollapsed = false;
      btnCollapse.Visible = true;
    }

    /// <summary>
    /// Example: view bounds with Right 1200, Top 100 and Width 800 give Location (1163, 100) when
    /// collapsed and (400, 100) with width 800 when expanded. With no active text view the hint is
    /// not moved.
    /// </summary>
    void ArrangeWithTextView(bool collapsed)
    {
      TextView textView = CodeRush.Documents.ActiveTextView;
      if (textView == null) return;
      Rectangle textViewScreenBounds = textView.ScreenBounds;

      int width = collapsed ? _CollapsedSize.Width : textViewScreenBounds.Width;
      Location = new Point(textViewScreenBounds.Right - width, textViewScreenBounds.Top);
      Size = new Size(width, Size.Height);
    }

    void ehEditorSizeChanged(EditorEventArgs ea)
    {
      ArrangeWithTextView(_IsCollapsed);
    }

    private void ehMouseEnter(object sender, System.EventArgs ea)
    {
    }

    private void ehMouseLeave(object sender, System.EventArgs ea)
    {
    }

    /// <summary>
    /// Clicks on the close button are skipped here because btnClose_Click handles closing.
    /// </summary>
    private void ehHintClick(object sender, MouseEventArgs ea)
    {
      if (sender == btnClose)
        return;
      if (_IsCollapsed)
        ExpandToBar();
      else
        FeatureAdvisorHistoryWindow.Instance.Show();
    }
    public bool ClosedByUser { get; set; }
    /// <summary>
    /// Each display starts collapsed and clears ClosedByUser.
    /// </summary>
    public override void Show()
    {
      CollapseToIcon();
      base.Show();
      ClosedByUser = false;
    }
    private void btnClose_Click(object sender, EventArgs e)
    {
      ClosedByUser = true;
      // ClosedByUser is set before hiding so it is already true once the hint is gone.
      CodeRush.Hints.HideHint(this);
    }

    private void btnCollapse_Click(object sender, EventArgs e)
    {
      CollapseToIcon();
    }

    #region Component Designer generated code
    private IContainer components;
    private FlowLayoutPanel flowLayoutPanel;
    private Label lbHeader;
    private Label lbGeneralNotification;
    private SimpleButton btnClose;
    private PictureBox pbIcon;
    private SimpleButton btnCollapse;

    protected override void Dispose(bool disposing)
    {
      // Releases designer components only on explicit disposal, not from the finalizer.
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.flowLayoutPanel = new FlowLayoutPanel();
      this.lbHeader = new Label();
      this.lbGeneralNotification = new Label();
      this.pbIcon = new PictureBox();
      this.btnClose = new SimpleButton();
      this.btnCollapse = new SimpleButton();
      this.flowLayoutPanel.SuspendLayout();
      ((ISupportInitialize)(this.pbIcon)).BeginInit();
      this.SuspendLayout();
      // 
      // flowLayoutPanel
      // 
      this.flowLayoutPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.flowLayoutPanel.Controls.Add(this.lbHeader);
      this.flowLayoutPanel.Controls.Add(this.lbGeneralNotification);
      this.flowLayoutPanel.Location = new Point(25, 4);
      this.flowLayoutPanel.Margin = new Padding(5);
      this.flowLayoutPanel.Name = "flowLayoutPanel";
      this.flowLayoutPanel.Padding = new Padding(2, 0, 4, 4);
      this.flowLayoutPanel.Size = new Size(658, 32);
      this.flowLayoutPanel.TabIndex = 2;
      this.flowLayoutPanel.WrapContents = false;
      // 
      // lbHeader
      // 
      this.lbHeader.AutoSize = true;
      this.lbHeader.Dock = DockStyle.Top;
      this.lbHeader.Font = new Font("Arial Black", 12F, FontStyle.Bold);
      this.lbHeader.ForeColor = Color.FromArgb(206, 146, 90);
      this.lbHeader.Location = new Point(2, 3);
      this.lbHeader.Margin = new Padding(0, 3, 3, 0);
      this.lbHeader.Name = "lbHeader";
      this.lbHeader.Size = new Size(150, 23);
      this.lbHeader.TabIndex = 2;
      this.lbHeader.Text = "Feature Advisor";
      // 
      // lbGeneralNotification
      // 
      this.lbGeneralNotification.AutoSize = true;
      this.lbGeneralNotification.Location = new Point(158, 10);
      this.lbGeneralNotification.Margin = new Padding(3, 10, 3, 0);
      this.lbGeneralNotification.Name = "lbGeneralNotification";
      this.lbGeneralNotification.Size = new Size(496, 13);
      this.lbGeneralNotification.TabIndex = 3;
      this.lbGeneralNotification.Text = "There is a new advice in the Feature Advisor history. Please, click this hint message for more information";
      // 
      // pbIcon
      // 
      this.pbIcon.Image = global::FeatureAdvisor.Properties.Resources.lamp;
      this.pbIcon.Location = new Point(3, 3);
      this.pbIcon.Margin = new Padding(0, 1, 3, 3);
      this.pbIcon.Name = "pbIcon";
      this.pbIcon.Size = new Size(30, 32);
      this.pbIcon.SizeMode = PictureBoxSizeMode.StretchImage;
      this.pbIcon.TabIndex = 4;
      this.pbIcon.TabStop = false;
      this.pbIcon.Tag = "";
      // 
      // btnClose
      // 
      this.btnClose.AllowFocus = false;
      this.btnClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.btnClose.Appearance.BackColor = Color.FromArgb(255, 255, 225);
      this.btnClose.Appearance.Options.UseBackColor = true;
      this.btnClose.BackgroundImageLayout = ImageLayout.None;
      this.btnClose.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
      this.btnClose.ImageIndex = 108;
      this.btnClose.ImageList = this.Images16x16;
      this.btnClose.ImageLocation = ImageLocation.MiddleCenter;
      this.btnClose.Location = new Point(705, 12);
      this.btnClose.LookAndFeel.Style = DevExpress.ZenmeRix.Controls.LookAndFeel.LookAndFeelStyle.UltraFlat;
      this.btnClose.Name = "btnClose";
      this.btnClose.Size = new Size(16, 16);
      this.btnClose.TabIndex = 12;
      this.btnClose.TabStop = false;
      this.btnClose.Click += new EventHandler(this.btnClose_Click);
      // 
      // btnCollapse
      // 
      this.btnCollapse.AllowFocus = false;
      this.btnCollapse.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.btnCollapse.Appearance.BackColor = Color.FromArgb(255, 255, 225);
      this.btnCollapse.Appearance.Options.UseBackColor = true;
      this.btnCollapse.BackgroundImageLayout = ImageLayout.None;
      this.btnCollapse.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
      this.btnCollapse.ImageIndex = 255;
      this.btnCollapse.ImageList = this.Images16x16;
      this.btnCollapse.ImageLocation = ImageLocation.MiddleCenter;
      this.btnCollapse.Location = new Point(684, 12);
      this.btnCollapse.LookAndFeel.Style = DevExpress.ZenmeRix.Controls.LookAndFeel.LookAndFeelStyle.UltraFlat;
      this.btnCollapse.Name = "btnCollapse";
      this.btnCollapse.Size = new Size(16, 16);
      this.btnCollapse.TabIndex = 13;
      this.btnCollapse.TabStop = false;
      this.btnCollapse.Click += new EventHandler(this.btnCollapse_Click);
      // 
      // TopDockedHint
      // 
      this.AutoScaleDimensions = new SizeF(6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.BorderColor = Color.Silver;
      this.ClientSize = new Size(731, 39);
      this.Controls.Add(this.btnCollapse);
      this.Controls.Add(this.pbIcon);
      this.Controls.Add(this.btnClose);
      this.Controls.Add(this.flowLayoutPanel);
      this.FadeIn = false;
      this.FadeOut = false;
      this.Name = "TopDockedHint";
      this.ShowIcon = false;
      this.TopMost = true;
      this.flowLayoutPanel.ResumeLayout(false);
      this.flowLayoutPanel.PerformLayout();
      ((ISupportInitialize)(this.pbIcon)).EndInit();
      this.ResumeLayout(false);
    }
    #endregion
  }
}
