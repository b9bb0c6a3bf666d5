namespace FeatureAdvisor {
    partial class AdviceHistoryControl {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.itemsContainer = new DevExpress.ZenmeRix.Controls.XtraEditors.XtraScrollableControl();
            this.noAdviceLayout = new System.Windows.Forms.TableLayoutPanel();
            this.lb_StartTyping = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.lb_NoAdvice = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.itemsContainer.SuspendLayout();
            this.noAdviceLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // itemsContainer
            // 
            this.itemsContainer.Appearance.Options.UseBackColor = true;
            this.itemsContainer.Controls.Add(this.noAdviceLayout);
            this.itemsContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.itemsContainer.Location = new System.Drawing.Point(0, 0);
            this.itemsContainer.Name = "itemsContainer";
            this.itemsContainer.Padding = new System.Windows.Forms.Padding(3);
            this.itemsContainer.Size = new System.Drawing.Size(259, 301);
            this.itemsContainer.TabIndex = 0;
            this.itemsContainer.MouseDown += new System.Windows.Forms.MouseEventHandler(this.itemsContainer_MouseDown);
            // 
            // noAdviceLayout
            // 
            this.noAdviceLayout.ColumnCount = 1;
            this.noAdviceLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.noAdviceLayout.Controls.Add(this.lb_StartTyping, 0, 1);
            this.noAdviceLayout.Controls.Add(this.lb_NoAdvice, 0, 0);
            this.noAdviceLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.noAdviceLayout.Location = new System.Drawing.Point(3, 3);
            this.noAdviceLayout.Name = "noAdviceLayout";
            this.noAdviceLayout.Padding = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this.noAdviceLayout.RowCount = 2;
            this.noAdviceLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 38F));
            this.noAdviceLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 62F));
            this.noAdviceLayout.Size = new System.Drawing.Size(253, 295);
            this.noAdviceLayout.TabIndex = 0;
            // 
            // lb_StartTyping
            // 
            this.lb_StartTyping.AllowHtmlString = true;
            this.lb_StartTyping.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.lb_StartTyping.Appearance.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lb_StartTyping.Appearance.ForeColor = System.Drawing.Color.Gray;
            this.lb_StartTyping.Appearance.TextOptions.HAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Center;
            this.lb_StartTyping.Appearance.TextOptions.VAlignment = DevExpress.ZenmeRix.Controls.Utils.VertAlignment.Center;
            this.lb_StartTyping.Appearance.TextOptions.WordWrap = DevExpress.ZenmeRix.Controls.Utils.WordWrap.Wrap;
            this.lb_StartTyping.Location = new System.Drawing.Point(13, 118);
            this.lb_StartTyping.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
            this.lb_StartTyping.Name = "lb_StartTyping";
            this.lb_StartTyping.Size = new System.Drawing.Size(226, 32);
            this.lb_StartTyping.TabIndex = 1;
            this.lb_StartTyping.Text = "Start coding to see template-driven tips and advice for using CodeRush.";
            this.lb_StartTyping.Click += new System.EventHandler(this.lb_StartTyping_Click);
            // 
            // lb_NoAdvice
            // 
            this.lb_NoAdvice.AllowHtmlString = true;
            this.lb_NoAdvice.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.lb_NoAdvice.Appearance.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lb_NoAdvice.Appearance.ForeColor = System.Drawing.Color.Gray;
            this.lb_NoAdvice.Appearance.TextOptions.HAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Center;
            this.lb_NoAdvice.Appearance.TextOptions.VAlignment = DevExpress.ZenmeRix.Controls.Utils.VertAlignment.Center;
            this.lb_NoAdvice.Appearance.TextOptions.WordWrap = DevExpress.ZenmeRix.Controls.Utils.WordWrap.Wrap;
            this.lb_NoAdvice.Location = new System.Drawing.Point(41, 86);
            this.lb_NoAdvice.Name = "lb_NoAdvice";
            this.lb_NoAdvice.Size = new System.Drawing.Size(170, 19);
            this.lb_NoAdvice.TabIndex = 0;
            this.lb_NoAdvice.Text = "<b>No suggestions yet…</b>\r\n\r\n";
            // 
            // AdviceHistoryControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.itemsContainer);
            this.Name = "AdviceHistoryControl";
            this.Size = new System.Drawing.Size(259, 301);
            this.itemsContainer.ResumeLayout(false);
            this.noAdviceLayout.ResumeLayout(false);
            this.noAdviceLayout.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.ZenmeRix.Controls.XtraEditors.XtraScrollableControl itemsContainer;
        private System.Windows.Forms.TableLayoutPanel noAdviceLayout;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lb_NoAdvice;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lb_StartTyping;
    }
}
