namespace CybeNia
{
    public partial class ConfirmChangesWindow
    {
        private System.ComponentModel.IContainer components = null;
        private DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents events;
        private ReplacementsTree replacementsTree;
        private System.Windows.Forms.Panel panel2;
        private DevExpress.CodeRush.UserControls.DoubleLineLink doubleLineLink2;
        private DevExpress.CodeRush.UserControls.DoubleLineLink doubleLineLink1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label lbFileExtension;
        private System.Windows.Forms.Label lblProviderName;
        private DevExpress.CodeRush.UserControls.DoubleLineLink lnkDisableForProvider;
        private System.Windows.Forms.Label lblFor;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl pressEnter;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel2;

        public ConfirmChangesWindow()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.events = new DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents(this.components);
            this.replacementsTree = new ReplacementsTree();
            this.panel2 = new System.Windows.Forms.Panel();
            this.flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
            this.lnkDisableForProvider = new DevExpress.CodeRush.UserControls.DoubleLineLink();
            this.lblFor = new System.Windows.Forms.Label();
            this.lblProviderName = new System.Windows.Forms.Label();
            this.lbFileExtension = new System.Windows.Forms.Label();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.pressEnter = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.doubleLineLink1 = new DevExpress.CodeRush.UserControls.DoubleLineLink();
            this.label3 = new System.Windows.Forms.Label();
            this.doubleLineLink2 = new DevExpress.CodeRush.UserControls.DoubleLineLink();
            this.label4 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.events)).BeginInit();
            this.panel2.SuspendLayout();
            this.flowLayoutPanel2.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // replacementsTree
            // 
            this.replacementsTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.replacementsTree.Location = new System.Drawing.Point(0, 0);
            this.replacementsTree.Margin = new System.Windows.Forms.Padding(4);
            this.replacementsTree.Name = "replacementsTree";
            this.replacementsTree.Size = new System.Drawing.Size(614, 337);
            this.replacementsTree.TabIndex = 1;
            this.replacementsTree.ChangeWindowTipe += new System.EventHandler(this.ehChangeWindowTipe);
            //
            // panel2
            // 
            this.panel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panel2.AutoSize = true;
            this.panel2.Controls.Add(this.flowLayoutPanel2);
            this.panel2.Controls.Add(this.flowLayoutPanel1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel2.Location = new System.Drawing.Point(0, 337);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(614, 32);
            this.panel2.TabIndex = 2;
            // 
            // flowLayoutPanel2
            // 
            this.flowLayoutPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel2.AutoSize = true;
            this.flowLayoutPanel2.Controls.Add(this.lnkDisableForProvider);
            this.flowLayoutPanel2.Controls.Add(this.lblFor);
            this.flowLayoutPanel2.Controls.Add(this.lblProviderName);
            this.flowLayoutPanel2.Controls.Add(this.lbFileExtension);
            this.flowLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.flowLayoutPanel2.Location = new System.Drawing.Point(0, 16);
            this.flowLayoutPanel2.Name = "flowLayoutPanel2";
            this.flowLayoutPanel2.Size = new System.Drawing.Size(614, 16);
            this.flowLayoutPanel2.TabIndex = 27;
            // 
            // lnkDisableForProvider
            // 
            this.lnkDisableForProvider.Appearance.Font = new System.Drawing.Font("Arial", 9F);
            this.lnkDisableForProvider.Appearance.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(131)))), ((int)(((byte)(133)))), ((int)(((byte)(235)))));
            this.lnkDisableForProvider.Appearance.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.lnkDisableForProvider.AutoSizeMode = DevExpress.ZenmeRix.Controls.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.lnkDisableForProvider.Dock = System.Windows.Forms.DockStyle.Left;
            this.lnkDisableForProvider.ImageAlignToText = DevExpress.ZenmeRix.Controls.XtraEditors.ImageAlignToText.LeftTop;
            this.lnkDisableForProvider.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(131)))), ((int)(((byte)(133)))), ((int)(((byte)(235)))));
            this.lnkDisableForProvider.Location = new System.Drawing.Point(4, 0);
            this.lnkDisableForProvider.Margin = new System.Windows.Forms.Padding(4, 0, 0, 0);
            this.lnkDisableForProvider.Name = "lnkDisableForProvider";
            this.lnkDisableForProvider.Padding = new System.Windows.Forms.Padding(0, 0, 0, 1);
            this.lnkDisableForProvider.Selected = false;
            this.lnkDisableForProvider.SelectedForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(55)))), ((int)(((byte)(241)))));
            this.lnkDisableForProvider.Size = new System.Drawing.Size(43, 16);
            this.lnkDisableForProvider.TabIndex = 23;
            this.lnkDisableForProvider.Text = "Disable";
            this.lnkDisableForProvider.ToolTip = "Don\'t show for active refactoring";
            this.lnkDisableForProvider.Click += new System.EventHandler(this.lnkDisableForProvider_Click);
            // 
            // lblFor
            // 
            this.lblFor.AutoSize = true;
            this.lblFor.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblFor.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblFor.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.lblFor.Location = new System.Drawing.Point(47, 0);
            this.lblFor.Margin = new System.Windows.Forms.Padding(0);
            this.lblFor.Name = "lblFor";
            this.lblFor.Size = new System.Drawing.Size(21, 16);
            this.lblFor.TabIndex = 22;
            this.lblFor.Text = "for";
            // 
            // lblProviderName
            // 
            this.lblProviderName.AutoSize = true;
            this.lblProviderName.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblProviderName.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblProviderName.ForeColor = System.Drawing.Color.Black;
            this.lblProviderName.Location = new System.Drawing.Point(68, 0);
            this.lblProviderName.Margin = new System.Windows.Forms.Padding(0);
            this.lblProviderName.Name = "lblProviderName";
            this.lblProviderName.Size = new System.Drawing.Size(103, 16);
            this.lblProviderName.TabIndex = 24;
            this.lblProviderName.Text = "\"Provider Name\"";
            // 
            // lbFileExtension
            // 
            this.lbFileExtension.AutoSize = true;
            this.lbFileExtension.Dock = System.Windows.Forms.DockStyle.Left;
            this.lbFileExtension.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lbFileExtension.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.lbFileExtension.Location = new System.Drawing.Point(171, 0);
            this.lbFileExtension.Margin = new System.Windows.Forms.Padding(0);
            this.lbFileExtension.Name = "lbFileExtension";
            this.lbFileExtension.Size = new System.Drawing.Size(70, 16);
            this.lbFileExtension.TabIndex = 25;
            this.lbFileExtension.Text = "in *.cs files.";
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel1.AutoSize = true;
            this.flowLayoutPanel1.Controls.Add(this.pressEnter);
            this.flowLayoutPanel1.Controls.Add(this.doubleLineLink1);
            this.flowLayoutPanel1.Controls.Add(this.label3);
            this.flowLayoutPanel1.Controls.Add(this.doubleLineLink2);
            this.flowLayoutPanel1.Controls.Add(this.label4);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(614, 16);
            this.flowLayoutPanel1.TabIndex = 26;
            // 
            // pressEnter
            // 
            this.pressEnter.Appearance.Font = new System.Drawing.Font("Arial", 9F);
            this.pressEnter.Appearance.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.pressEnter.Dock = System.Windows.Forms.DockStyle.Left;
            this.pressEnter.Location = new System.Drawing.Point(4, 0);
            this.pressEnter.Margin = new System.Windows.Forms.Padding(4, 0, 0, 0);
            this.pressEnter.Name = "pressEnter";
            this.pressEnter.Size = new System.Drawing.Size(110, 15);
            this.pressEnter.TabIndex = 18;
            this.pressEnter.Text = "Press \"Enter\" key to ";
            // 
            // doubleLineLink1
            // 
            this.doubleLineLink1.Appearance.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.doubleLineLink1.Appearance.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(131)))), ((int)(((byte)(133)))), ((int)(((byte)(235)))));
            this.doubleLineLink1.Appearance.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.doubleLineLink1.AutoSizeMode = DevExpress.ZenmeRix.Controls.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.doubleLineLink1.Dock = System.Windows.Forms.DockStyle.Left;
            this.doubleLineLink1.ImageAlignToText = DevExpress.ZenmeRix.Controls.XtraEditors.ImageAlignToText.LeftTop;
            this.doubleLineLink1.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(131)))), ((int)(((byte)(133)))), ((int)(((byte)(235)))));
            this.doubleLineLink1.Location = new System.Drawing.Point(114, 0);
            this.doubleLineLink1.Margin = new System.Windows.Forms.Padding(0);
            this.doubleLineLink1.Name = "doubleLineLink1";
            this.doubleLineLink1.Padding = new System.Windows.Forms.Padding(0, 0, 0, 1);
            this.doubleLineLink1.Selected = false;
            this.doubleLineLink1.SelectedForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(55)))), ((int)(((byte)(241)))));
            this.doubleLineLink1.Size = new System.Drawing.Size(45, 16);
            this.doubleLineLink1.TabIndex = 20;
            this.doubleLineLink1.Text = "Commit";
            this.doubleLineLink1.ToolTip = "Commit changes";
            this.doubleLineLink1.Click += new System.EventHandler(this.btnApply_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Dock = System.Windows.Forms.DockStyle.Left;
            this.label3.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label3.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.label3.Location = new System.Drawing.Point(159, 0);
            this.label3.Margin = new System.Windows.Forms.Padding(0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(114, 16);
            this.label3.TabIndex = 18;
            this.label3.Text = "changes or \"Esc\" to";
            // 
            // doubleLineLink2
            // 
            this.doubleLineLink2.Appearance.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.doubleLineLink2.Appearance.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(131)))), ((int)(((byte)(133)))), ((int)(((byte)(235)))));
            this.doubleLineLink2.Appearance.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.doubleLineLink2.AutoSizeMode = DevExpress.ZenmeRix.Controls.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.doubleLineLink2.Dock = System.Windows.Forms.DockStyle.Left;
            this.doubleLineLink2.ImageAlignToText = DevExpress.ZenmeRix.Controls.XtraEditors.ImageAlignToText.LeftTop;
            this.doubleLineLink2.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(131)))), ((int)(((byte)(133)))), ((int)(((byte)(235)))));
            this.doubleLineLink2.Location = new System.Drawing.Point(273, 0);
            this.doubleLineLink2.Margin = new System.Windows.Forms.Padding(0);
            this.doubleLineLink2.Name = "doubleLineLink2";
            this.doubleLineLink2.Padding = new System.Windows.Forms.Padding(0, 0, 0, 1);
            this.doubleLineLink2.Selected = false;
            this.doubleLineLink2.SelectedForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(55)))), ((int)(((byte)(241)))));
            this.doubleLineLink2.Size = new System.Drawing.Size(39, 16);
            this.doubleLineLink2.TabIndex = 21;
            this.doubleLineLink2.Text = "Cancel";
            this.doubleLineLink2.ToolTip = "Cancel changes";
            this.doubleLineLink2.Click += new System.EventHandler(this.btnCancel_Click);
            //
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Dock = System.Windows.Forms.DockStyle.Left;
            this.label4.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label4.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.label4.Location = new System.Drawing.Point(312, 0);
            this.label4.Margin = new System.Windows.Forms.Padding(0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(38, 16);
            this.label4.TabIndex = 19;
            this.label4.Text = "them.";
            // 
            // ConfirmChangesWindow
            // 
            this.Controls.Add(this.replacementsTree);
            this.Controls.Add(this.panel2);
            this.MinimumSize = new System.Drawing.Size(INT_DefaultWidth, 0);
            this.Name = "ConfirmChangesWindow";
            this.Size = new System.Drawing.Size(614, 369);
            this.WindowHide += new System.EventHandler(this.ehWindowHide);
            this.WindowShow += new System.EventHandler(this.ehWindowShow);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.trlChanges_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.events)).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.flowLayoutPanel2.ResumeLayout(false);
            this.flowLayoutPanel2.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public static void ShowWindow()
        {
             DevExpress.CodeRush.Core.CodeRush.ToolWindows.Show(typeof(CybeNia.ConfirmChangesWindow).GUID);
        }
        /// <summary>
        ///  Hides window
        /// </summary>
        /// <returns>The window frame.</returns>
        public static EnvDTE.Window HideWindow()
        {
            return DevExpress.CodeRush.Core.CodeRush.ToolWindows.Hide(typeof(CybeNia.ConfirmChangesWindow).GUID);
        }
    }
}
