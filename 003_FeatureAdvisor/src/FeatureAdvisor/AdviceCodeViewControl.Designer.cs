namespace FeatureAdvisor
{
    partial class AdviceCodeViewControl
    {
        private System.ComponentModel.IContainer components = null;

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
            this.codeView = new DevExpress.CodeRush.UserControls.CodeView();
            ((System.ComponentModel.ISupportInitialize)(this.codeView)).BeginInit();
            this.SuspendLayout();
            // 
            // codeView
            // 
            this.codeView.BorderColor = System.Drawing.Color.Empty;
            this.codeView.Dock = System.Windows.Forms.DockStyle.Top;
            this.codeView.LanguageID = null;
            this.codeView.LeftPixel = 0;
            this.codeView.Location = new System.Drawing.Point(3, 3);
            this.codeView.Name = "codeView";
            this.codeView.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.codeView.Size = new System.Drawing.Size(213, 20);
            this.codeView.TabIndex = 0;
            this.codeView.TextChangeEffect = default(DevExpress.CodeRush.UserControls.TextChangeEffect);
            this.codeView.TopLine = 0;
            this.codeView.TransitionTime = 900;
            this.codeView.MouseClick += new System.Windows.Forms.MouseEventHandler(this.codeView_MouseClick);
            // 
            // AdviceCodeViewControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.codeView);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "AdviceCodeViewControl";
            this.Padding = new System.Windows.Forms.Padding(3);
            this.Size = new System.Drawing.Size(219, 118);
            this.SizeChanged += new System.EventHandler(this.AdviceCodeViewControl_SizeChanged);
            ((System.ComponentModel.ISupportInitialize)(this.codeView)).EndInit();
            this.ResumeLayout(false);
        }

        private DevExpress.CodeRush.UserControls.CodeView codeView;
    }
}
