namespace CR_DuplicateCodeUI {
    partial class DuplicateCodeToolWindow {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuplicateCodeToolWindow));
            this.events = new DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents(this.components);
            this.duplicateCodeUIControl1 = new CR_DuplicateCodeUI.DuplicateCodeUIControl();
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.events)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // duplicateCodeUIControl1
            // 
            this.duplicateCodeUIControl1.DrawLinks = false;
            this.duplicateCodeUIControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.duplicateCodeUIControl1.Location = new System.Drawing.Point(0, 0);
            this.duplicateCodeUIControl1.Name = "duplicateCodeUIControl1";
            this.duplicateCodeUIControl1.ShowMenuBar = false;
            this.duplicateCodeUIControl1.Size = new System.Drawing.Size(424, 338);
            this.duplicateCodeUIControl1.TabIndex = 0;
            this.Controls.Add(this.duplicateCodeUIControl1);
            this.ImageIndex = ((DevExpress.CodeRush.Core.IntSerializedObject)(resources.GetObject("$this.ImageIndex")));
            this.Name = "DuplicateCodeToolWindow";
            this.Size = new System.Drawing.Size(424, 338);
            this.ProcessArgs += new DevExpress.CodeRush.Core.ProcessArgsHandler(this.DuplicateCodeToolWindow_ProcessArgs);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.events)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents events;
        private DuplicateCodeUIControl duplicateCodeUIControl1;
    }
}
