using DevExpress.CodeRush.Core;

namespace FeatureAdvisor {
	partial class FeatureAdvisorHistoryWindow {
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
		}

		#region Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FeatureAdvisorHistoryWindow));
            this.events = new DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents(this.components);
            this.historyCtrl = new AdviceHistoryControl();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.gotoCodeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dontShowThisTipToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiOptions = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.markAllAsViewedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.clearHistoryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.events)).BeginInit();
            this.contextMenuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // historyCtrl
            // 
            this.historyCtrl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.historyCtrl.BackColor = System.Drawing.SystemColors.Info;
            this.historyCtrl.Location = new System.Drawing.Point(0, 0);
            this.historyCtrl.Name = "historyCtrl";
            this.historyCtrl.SelectedIndex = -1;
            this.historyCtrl.Size = new System.Drawing.Size(254, 335);
            this.historyCtrl.TabIndex = 0;
            this.historyCtrl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.historyCtrl_MouseDown);
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.gotoCodeToolStripMenuItem,
            this.dontShowThisTipToolStripMenuItem,
            this.tsmiOptions,
            this.toolStripMenuItem1,
            this.markAllAsViewedToolStripMenuItem,
            this.clearHistoryToolStripMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new System.Drawing.Size(174, 120);
            // 
            // gotoCodeToolStripMenuItem
            // 
            this.gotoCodeToolStripMenuItem.Name = "gotoCodeToolStripMenuItem";
            this.gotoCodeToolStripMenuItem.Size = new System.Drawing.Size(173, 22);
            this.gotoCodeToolStripMenuItem.Text = "Goto Code";
            // 
            // dontShowThisTipToolStripMenuItem
            // 
            this.dontShowThisTipToolStripMenuItem.Name = "dontShowThisTipToolStripMenuItem";
            this.dontShowThisTipToolStripMenuItem.Size = new System.Drawing.Size(173, 22);
            this.dontShowThisTipToolStripMenuItem.Text = "Don\'t show this tip";
            this.dontShowThisTipToolStripMenuItem.Click += new System.EventHandler(this.dontShowThisTipToolStripMenuItem_Click);
            // 
            // tsmiOptions
            // 
            this.tsmiOptions.Name = "tsmiOptions";
            this.tsmiOptions.Size = new System.Drawing.Size(173, 22);
            this.tsmiOptions.Text = "Options....";
            this.tsmiOptions.Click += new System.EventHandler(this.tsmiOptions_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(170, 6);
            // 
            // markAllAsViewedToolStripMenuItem
            // 
            this.markAllAsViewedToolStripMenuItem.Name = "markAllAsViewedToolStripMenuItem";
            this.markAllAsViewedToolStripMenuItem.Size = new System.Drawing.Size(173, 22);
            this.markAllAsViewedToolStripMenuItem.Text = "Mark all as viewed";
            this.markAllAsViewedToolStripMenuItem.Click += new System.EventHandler(this.markAllAsViewedToolStripMenuItem_Click);
            // 
            // clearHistoryToolStripMenuItem
            // 
            this.clearHistoryToolStripMenuItem.Name = "clearHistoryToolStripMenuItem";
            this.clearHistoryToolStripMenuItem.Size = new System.Drawing.Size(173, 22);
            this.clearHistoryToolStripMenuItem.Text = "Clear history";
            this.clearHistoryToolStripMenuItem.Click += new System.EventHandler(this.clearHistoryToolStripMenuItem_Click);
            // 
            // Appearance
            // 
            this.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.Appearance.Options.UseBackColor = true;
            this.Controls.Add(this.historyCtrl);
            this.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(239)))), ((int)(((byte)(239)))), ((int)(((byte)(242)))));
            this.ImageIndex = ((DevExpress.CodeRush.Core.IntSerializedObject)(resources.GetObject("$this.ImageIndex")));
            this.Name = "FeatureAdvisorHistoryWindow";
            this.Size = new System.Drawing.Size(254, 335);
            this.WindowHide += new System.EventHandler(this.FeatureAdvisorHistoryWindow_WindowHide);
            this.WindowShow += new System.EventHandler(this.FeatureAdvisorHistoryWindow_WindowShow);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.events)).EndInit();
            this.contextMenuStrip.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        private DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents events;
        private AdviceHistoryControl historyCtrl;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem markAllAsViewedToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem clearHistoryToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem gotoCodeToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem tsmiOptions;
        private System.Windows.Forms.ToolStripMenuItem dontShowThisTipToolStripMenuItem;

        #region CR PlugIn Commands 
        public static EnvDTE.Window ShowWindow(){
            return CodeRush.ToolWindows.Show(typeof(FeatureAdvisorHistoryWindow).GUID);
        }

        public static EnvDTE.Window HideWindow(){
            return CodeRush.ToolWindows.Hide(typeof(FeatureAdvisorHistoryWindow).GUID);
        }
        #endregion
    }
}
