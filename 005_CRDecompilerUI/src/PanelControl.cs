/*
 * Thin caption bar: a label docked left shows Caption, and a close button docked right raises
 * CloseButtonClicked with this control as sender.
 */
namespace CR_DecompilerUI
{
    using DevExpress.CodeRush.PlugInCore;
    using DevExpress.ZenmeRix.Controls.XtraEditors;
    using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Windows.Forms;

    /// <summary>
    /// ParentControlDesigner lets other controls be placed inside this one in the Windows Forms
    /// designer.
    /// </summary>
    [Designer("System.Windows.Forms.Design.ParentControlDesigner,System.Design", typeof(IDesigner))]
    internal class PanelControl : ZenmeRixUserControl
    {
        private IContainer components = null;
        private SimpleButton btnClose;
        private LabelControl lblCaption;

        /// <summary>
        /// Raised only by the close button; with no subscribers a click does nothing.
        /// </summary>
        public event EventHandler CloseButtonClicked;

        public PanelControl()
        {
            this.InitializeComponent();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            if (this.CloseButtonClicked != null)
            {
                this.CloseButtonClicked(this, new EventArgs());
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The close button's image comes from the base class's Images16x16 list, which is put into
        /// its initialising state around this setup.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnClose = new SimpleButton();
            this.lblCaption = new LabelControl();
            ((ISupportInitialize)this.Images16x16).BeginInit();
            base.SuspendLayout();
            this.btnClose.Dock = DockStyle.Right;
            this.btnClose.ImageIndex = 0x6b;
            this.btnClose.ImageList = this.Images16x16;
            this.btnClose.ImageLocation = ImageLocation.MiddleLeft;
            this.btnClose.Location = new System.Drawing.Point(480, 0);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(20, 20);
            this.btnClose.TabIndex = 0;
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            this.lblCaption.Dock = DockStyle.Left;
            this.lblCaption.Location = new System.Drawing.Point(0, 0);
            this.lblCaption.Name = "lblCaption";
            this.lblCaption.Size = new System.Drawing.Size(0, 13);
            this.lblCaption.TabIndex = 1;
            base.Controls.Add(this.lblCaption);
            base.Controls.Add(this.btnClose);
            this.MinimumSize = new System.Drawing.Size(0, 20);
            base.Name = "PanelControl";
            base.Size = new System.Drawing.Size(500, 20);
            ((ISupportInitialize)this.Images16x16).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        public string Caption
        {
            get
            {
                return this.lblCaption.Text;
            }
            set
            {
                this.lblCaption.Text = value;
            }
        }
    }
}
