using DevExpress.CodeRush.PlugInCore;

namespace CR_DebuggerVisualizer
{
    partial class AddDynamicExpression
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.memoEdit1 = new DevExpress.ZenmeRix.Controls.XtraEditors.MemoEdit();
            this.btnAddNew = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.btnCancel = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.lblType = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.bhCustomExpression = new DevExpress.CodeRush.PlugInCore.BigHint(this.components);
            this.btnReplace = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.btnExpression = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.btnOriginal = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.btnThis = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoEdit1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bhCustomExpression)).BeginInit();
            this.SuspendLayout();
            // 
            // memoEdit1
            // 
            this.memoEdit1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.memoEdit1.EditValue = "";
            this.memoEdit1.Location = new System.Drawing.Point(10, 30);
            this.memoEdit1.Name = "memoEdit1";
            this.memoEdit1.Size = new System.Drawing.Size(416, 130);
            this.memoEdit1.TabIndex = 0;
            this.memoEdit1.EditValueChanged += new System.EventHandler(this.memoEdit1_EditValueChanged);
            this.memoEdit1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.memoEdit1_KeyDown);
            this.memoEdit1.KeyUp += new System.Windows.Forms.KeyEventHandler(this.memoEdit1_KeyUp);
            this.memoEdit1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.memoEdit1_MouseDown);
            this.memoEdit1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.memoEdit1_MouseUp);
            // 
            // btnAddNew
            // 
            this.btnAddNew.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAddNew.Location = new System.Drawing.Point(266, 169);
            this.btnAddNew.Name = "btnAddNew";
            this.btnAddNew.Size = new System.Drawing.Size(75, 23);
            this.btnAddNew.TabIndex = 1;
            this.btnAddNew.Text = "&Add";
            this.btnAddNew.Click += new System.EventHandler(this.btnAddNew_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(347, 169);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "&Cancel";
            // 
            // lblType
            // 
            this.lblType.Location = new System.Drawing.Point(12, 12);
            this.lblType.Name = "lblType";
            this.lblType.Size = new System.Drawing.Size(127, 13);
            this.lblType.TabIndex = 3;
            this.lblType.Text = "(full type name goes here)";
            // 
            // bhCustomExpression
            // 
            this.bhCustomExpression.Color = System.Drawing.Color.DarkGray;
            this.bhCustomExpression.Feature = "Debug Visualizer";
            this.bhCustomExpression.IsSingleton = false;
            this.bhCustomExpression.OptionsPath = "";
            this.bhCustomExpression.ResetDisplayCountOnStartup = false;
            this.bhCustomExpression.Text = "This dialog lets you define custom expression used to visualize instances of {0}." +
                " You can use similar syntax as in DebuggerDisplayAttribute.";
            this.bhCustomExpression.Title = "Custom expression";
            this.bhCustomExpression.UserGuidePage = "";
            // 
            // btnReplace
            // 
            this.btnReplace.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnReplace.Location = new System.Drawing.Point(185, 169);
            this.btnReplace.Name = "btnReplace";
            this.btnReplace.Size = new System.Drawing.Size(75, 23);
            this.btnReplace.TabIndex = 4;
            this.btnReplace.Text = "&Replace";
            this.btnReplace.Click += new System.EventHandler(this.btnReplace_Click);
            // 
            // btnExpression
            // 
            this.btnExpression.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnExpression.Location = new System.Drawing.Point(10, 169);
            this.btnExpression.Name = "btnExpression";
            this.btnExpression.Size = new System.Drawing.Size(23, 23);
            this.btnExpression.TabIndex = 5;
            this.btnExpression.Text = "{ }";
            this.btnExpression.ToolTip = "Insert new expression";
            this.btnExpression.Click += new System.EventHandler(this.btnExpression_Click);
            // 
            // btnOriginal
            // 
            this.btnOriginal.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnOriginal.Location = new System.Drawing.Point(39, 169);
            this.btnOriginal.Name = "btnOriginal";
            this.btnOriginal.Size = new System.Drawing.Size(23, 23);
            this.btnOriginal.TabIndex = 6;
            this.btnOriginal.Text = "{ o}";
            this.btnOriginal.ToolTip = "Insert original text evaluated by VS debugger";
            this.btnOriginal.Click += new System.EventHandler(this.btnOriginal_Click);
            // 
            // btnThis
            // 
            this.btnThis.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnThis.Location = new System.Drawing.Point(68, 169);
            this.btnThis.Name = "btnThis";
            this.btnThis.Size = new System.Drawing.Size(23, 23);
            this.btnThis.TabIndex = 7;
            this.btnThis.Text = "{t}";
            this.btnThis.ToolTip = "Insert explicit \'this\' reference";
            this.btnThis.Click += new System.EventHandler(this.btnThis_Click);
            // 
            // AddDynamicExpression
            // 
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(434, 200);
            this.Controls.Add(this.btnThis);
            this.Controls.Add(this.btnOriginal);
            this.Controls.Add(this.btnExpression);
            this.Controls.Add(this.btnReplace);
            this.Controls.Add(this.lblType);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnAddNew);
            this.Controls.Add(this.memoEdit1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(450, 234);
            this.Name = "AddDynamicExpression";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Custom expression";
            this.Activated += new System.EventHandler(this.AddDynamicExpression_Activated);
            this.Deactivate += new System.EventHandler(this.AddDynamicExpression_Deactivate);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoEdit1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bhCustomExpression)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private DevExpress.ZenmeRix.Controls.XtraEditors.MemoEdit memoEdit1;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnAddNew;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnCancel;
        private BigHint bhCustomExpression;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblType;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnReplace;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnExpression;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnOriginal;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnThis;

        #endregion
    }
}
