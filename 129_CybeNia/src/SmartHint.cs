/*
 * Shows a small draggable hint made of an apply button, a caption link, an options button and a
 * details button, laid out in a bordered flow panel. The apply button raises Committed and closes
 * the hint. The link and the details button raise ChangeDialogMode with DialogMode.Hint and the
 * hint's top-right point; if nothing handles that event, they raise Canceled and close instead.
 * The options button opens the options page for OptReplacement. The link takes its colors from the
 * hint appearance.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.LookAndFeel;
using EnvDTE;

namespace CybeNia
{
    public class SmartHint : MessageHintBase, IConfirmChangesWindow, IVSDependentUI
    {
        private System.Windows.Forms.Panel panel1;
        private SimpleButton btnApply;
        private SimpleButton btnOptions;
        private SimpleButton btnViewDetails;
        private LinkLabel lblShowDetails;
        private FlowLayoutPanel layoutPanel;

        public SmartHint(string caption)
        {
            InitializeComponent();

            lblShowDetails.Text = caption;
            // Passing true also repaints the child controls, so the new caption is drawn.
            this.Invalidate(true);

            // You need to call this method once in a constructor. 
            SetDragControls();
        }

        #region IConfirmChangesWindow Members

        public event EventHandler Committed;
        public event EventHandler Canceled;
        public event EventHandler<ChangeDialogModeEventArgs> ChangeDialogMode;
        public event EventHandler Disabled;

        #endregion

        protected override void OnHintsAppearanceChanged(HintAppearance appearance)
        {
            base.OnHintsAppearanceChanged(appearance);

            // The same color is used for every link state, so the caption keeps one color whether
            // it is idle, being clicked or disabled.
            Color clr = appearance.Messages.Link;

            lblShowDetails.ForeColor = clr;
            lblShowDetails.ActiveLinkColor = clr;
            lblShowDetails.LinkColor = clr;
            lblShowDetails.DisabledLinkColor = clr;
        }

        /// <summary>
        /// panel1 draws the border around layoutPanel, and both are set to auto-size with
        /// grow-and-shrink. The hint's size therefore follows the caption's width.
        /// </summary>
        private void InitializeComponent()
        {
            this.layoutPanel = new FlowLayoutPanel();
            this.btnApply = new SimpleButton();
            this.lblShowDetails = new LinkLabel();
            this.btnOptions = new SimpleButton();
            this.btnViewDetails = new SimpleButton();
            this.panel1 = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            this.layoutPanel.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // layoutPanel
            // 
            this.layoutPanel.AutoSize = true;
            this.layoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.layoutPanel.Controls.Add(this.btnApply);
            this.layoutPanel.Controls.Add(this.lblShowDetails);
            this.layoutPanel.Controls.Add(this.btnOptions);
            this.layoutPanel.Controls.Add(this.btnViewDetails);
            this.layoutPanel.Location = new Point(0, 0);
            this.layoutPanel.Margin = new Padding(0);
            this.layoutPanel.Name = "layoutPanel";
            this.layoutPanel.Size = new Size(115, 18);
            this.layoutPanel.TabIndex = 1;
            this.layoutPanel.Paint += new PaintEventHandler(this.layoutPanel_Paint);
            // 
            // btnApply
            // 
            this.btnApply.AllowFocus = false;
            this.btnApply.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnApply.Appearance.BackColor = Color.Transparent;
            this.btnApply.Appearance.Options.UseBackColor = true;
            this.btnApply.ButtonStyle = BorderStyles.UltraFlat;
            this.btnApply.ImageIndex = 4;
            this.btnApply.ImageList = this.Images16x16;
            this.btnApply.ImageLocation = ImageLocation.MiddleCenter;
            this.btnApply.Location = new Point(2, 1);
            this.btnApply.Margin = new Padding(2, 1, 0, 1);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new Size(16, 16);
            this.btnApply.TabIndex = 3;
            this.btnApply.ToolTip = "Commit changes";
            this.btnApply.Click += new EventHandler(this.btnApply_Click);
            // 
            // lblShowDetails
            // 
            this.lblShowDetails.ActiveLinkColor = Color.MediumBlue;
            this.lblShowDetails.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.lblShowDetails.AutoSize = true;
            this.lblShowDetails.DisabledLinkColor = Color.MediumBlue;
            this.lblShowDetails.ForeColor = Color.MediumBlue;
            this.lblShowDetails.Location = new Point(19, 1);
            this.lblShowDetails.Margin = new Padding(1);
            this.lblShowDetails.MinimumSize = new Size(0, 16);
            this.lblShowDetails.Name = "lblShowDetails";
            this.lblShowDetails.Size = new Size(55, 16);
            this.lblShowDetails.TabIndex = 3;
            this.lblShowDetails.TabStop = true;
            this.lblShowDetails.Text = "linkLabel1";
            this.lblShowDetails.TextAlign = ContentAlignment.MiddleCenter;
            this.lblShowDetails.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lblShowDetails_LinkClicked);
            // 
            // btnOptions
            // 
            this.btnOptions.AllowFocus = false;
            this.btnOptions.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnOptions.Appearance.BackColor = Color.Transparent;
            this.btnOptions.Appearance.Options.UseBackColor = true;
            this.btnOptions.ButtonStyle = BorderStyles.UltraFlat;
            this.btnOptions.ImageIndex = 149;
            this.btnOptions.ImageList = this.Images16x16;
            this.btnOptions.ImageLocation = ImageLocation.MiddleCenter;
            this.btnOptions.Location = new Point(76, 1);
            this.btnOptions.LookAndFeel.UseDefaultLookAndFeel = false;
            this.btnOptions.Margin = new Padding(1, 1, 2, 1);
            this.btnOptions.Name = "btnOptions";
            this.btnOptions.Size = new Size(16, 16);
            this.btnOptions.TabIndex = 4;
            this.btnOptions.ToolTip = "Show options";
            this.btnOptions.Click += new EventHandler(this.btnOptions_Click);
            // 
            // btnViewDetails
            // 
            this.btnViewDetails.AllowFocus = false;
            this.btnViewDetails.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnViewDetails.Appearance.BackColor = Color.Transparent;
            this.btnViewDetails.Appearance.Options.UseBackColor = true;
            this.btnViewDetails.ButtonStyle = BorderStyles.UltraFlat;
            this.btnViewDetails.ImageIndex = 255;
            this.btnViewDetails.ImageList = this.Images16x16;
            this.btnViewDetails.ImageLocation = ImageLocation.MiddleCenter;
            this.btnViewDetails.Location = new Point(97, 1);
            this.btnViewDetails.LookAndFeel.Style = LookAndFeelStyle.Flat;
            this.btnViewDetails.LookAndFeel.UseDefaultLookAndFeel = false;
            this.btnViewDetails.Margin = new Padding(3, 1, 2, 1);
            this.btnViewDetails.Name = "btnViewDetails";
            this.btnViewDetails.Size = new Size(16, 16);
            this.btnViewDetails.TabIndex = 5;
            this.btnViewDetails.ToolTip = "View details";
            this.btnViewDetails.Click += new EventHandler(this.btnViewDetails_Click);
            // 
            // panel1
            // 
            this.panel1.AutoSize = true;
            this.panel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.panel1.BorderStyle = BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.layoutPanel);
            this.panel1.Location = new Point(0, 0);
            this.panel1.Margin = new Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(117, 20);
            this.panel1.TabIndex = 2;
            // 
            // SmartHint
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.ClientSize = new Size(171, 34);
            this.Controls.Add(this.panel1);
            this.HasBorder = false;
            this.Name = "SmartHint";
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            this.layoutPanel.ResumeLayout(false);
            this.layoutPanel.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #region Private Methods

        private void SetDragControls()
        {
            AddDragControl(panel1);
            AddDragControl(layoutPanel);
            AddDragControl(lblShowDetails);
            AddDragControl(btnApply);
            AddDragControl(btnOptions);
            AddDragControl(btnViewDetails);
        }

        private void Cancel()
        {
            // Subscribers are optional, so each event is checked for null. Handlers run before
            // Close.
            if (Canceled != null)
                Canceled(this, EventArgs.Empty);

            Close();
        }

        private void Commit()
        {
            if (Committed != null)
                Committed(this, EventArgs.Empty);

            Close();
        }

        private void ShowConfirmChangesHint()
        {
            // With no handler for the mode change, clicking details or the link discards the
            // changes and closes the hint.
            if (ChangeDialogMode != null)
            {
                ChangeDialogMode(this, new ChangeDialogModeEventArgs(DialogMode.Hint, new System.Drawing.Point(Right, Top), DialogMode.Hint));
            }
            else
            {
                Cancel();
            }
        }

        #endregion Private Methods

        public bool CanShow(global::EnvDTE.Window activeDteWindow, global::EnvDTE.Window focused)
        {
            // The hint can be shown only while it is hidden and the active DTE window is the
            // focused one.
            return !(Visible) && activeDteWindow == focused;
        }

        public bool IsContextMenuActive
        {
            get { return false; }
        }

        private void layoutPanel_Paint(object sender, PaintEventArgs e)
        {
            // The separator is drawn at the left edge of the details button's margin. With
            // Location.X 97 and Margin.Left 3, that is x = 94, and the line spans panel1's full
            // height.
            int x = btnViewDetails.Location.X - btnViewDetails.Margin.Left;
            using (Pen p = new Pen(Color.Gray))
                e.Graphics.DrawLine(p, x, 0, x, panel1.Height);
        }

        private void btnApply_Click(object sender, EventArgs e)
        {
            Commit();
        }

        private void btnOptions_Click(object sender, EventArgs e)
        {
            CodeRush.Options.Show(typeof(OptReplacement));
        }

        private void btnViewDetails_Click(object sender, EventArgs e)
        {
            ShowConfirmChangesHint();
        }

        private void lblShowDetails_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ShowConfirmChangesHint();
        }

        /// <summary>
        /// The explicit interface member forwards to the hint's own Close.
        /// </summary>
        void IVSDependentUI.Close()
        {
            Close();
        }
    }
}
