/*
 * Modal dialog that asks the user which result to assume for an unavailable context, and whether
 * to remember that answer. GetContext creates the form, shows the context with its parameters,
 * reads the chosen radio button and the remember check box, and then disposes the form. The two
 * picture boxes serve as extra click targets for the radio buttons beside them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace DX_ContextResolver
{public class FrmContextUnavailable : ZenmeRixForm
{
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label label3;
    private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnOK;
    private System.Windows.Forms.Label lblContextName;
    private PictureBox pbxAffirmativeContext;
    private PictureBox pbxNegativeContext;
    /// <summary>
    /// Both radio editors share RadioGroupIndex 0, so checking one clears the other.
    /// </summary>
    private CheckEdit rbnAffirmative;
    private CheckEdit rbnNegative;
    private CheckEdit chkRememberThisAnswer;
    private System.ComponentModel.Container components = null;

    public FrmContextUnavailable()
    {
        // ZenmeRix-generated code...
        InitializeComponent();
        pbxAffirmativeContext.Image = SharedImages.Images16x16.Images[165];
        pbxNegativeContext.Image = SharedImages.Images16x16.Images[167];
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (components != null)
            {
                components.Dispose();
            }
        }
        base.Dispose(disposing);
    }

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.label1 = new System.Windows.Forms.Label();
        this.label2 = new System.Windows.Forms.Label();
        this.rbnAffirmative = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
        this.rbnNegative = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
        this.label3 = new System.Windows.Forms.Label();
        this.btnOK = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
        this.lblContextName = new System.Windows.Forms.Label();
        this.pbxAffirmativeContext = new System.Windows.Forms.PictureBox();
        this.pbxNegativeContext = new System.Windows.Forms.PictureBox();
        this.chkRememberThisAnswer = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
        ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.rbnAffirmative.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.rbnNegative.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.pbxAffirmativeContext)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.pbxNegativeContext)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.chkRememberThisAnswer.Properties)).BeginInit();
        this.SuspendLayout();
        // 
        // label1
        // 
        this.label1.AutoSize = true;
        this.label1.Location = new System.Drawing.Point(9, 14);
        this.label1.Name = "label1";
        this.label1.Size = new System.Drawing.Size(342, 13);
        this.label1.TabIndex = 0;
        this.label1.Text = "The following context was not found among currently loaded plug-ins:";
        // 
        // label2
        // 
        this.label2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.label2.Location = new System.Drawing.Point(9, 76);
        this.label2.Name = "label2";
        this.label2.Size = new System.Drawing.Size(432, 44);
        this.label2.TabIndex = 2;
        this.label2.Text = "In the absence of this context, you may specify a default value to use in this an" +
    "d future requests.";
        // 
        // rbnAffirmative
        // 
        this.rbnAffirmative.Location = new System.Drawing.Point(52, 152);
        this.rbnAffirmative.Name = "rbnAffirmative";
        this.rbnAffirmative.Properties.Caption = "Yes / True";
        this.rbnAffirmative.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style4 | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style5)));
        this.rbnAffirmative.Properties.RadioGroupIndex = 0;
        this.rbnAffirmative.Size = new System.Drawing.Size(75, 18);
        this.rbnAffirmative.TabIndex = 4;
        this.rbnAffirmative.TabStop = false;
        // 
        // rbnNegative
        // 
        this.rbnNegative.EditValue = true;
        this.rbnNegative.Location = new System.Drawing.Point(51, 184);
        this.rbnNegative.Name = "rbnNegative";
        this.rbnNegative.Properties.Caption = "No / False";
        this.rbnNegative.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style4 | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style5)));
        this.rbnNegative.Properties.RadioGroupIndex = 0;
        this.rbnNegative.Size = new System.Drawing.Size(75, 18);
        this.rbnNegative.TabIndex = 5;
        // 
        // label3
        // 
        this.label3.AutoSize = true;
        this.label3.Location = new System.Drawing.Point(9, 120);
        this.label3.Name = "label3";
        this.label3.Size = new System.Drawing.Size(75, 13);
        this.label3.TabIndex = 3;
        this.label3.Text = "Default value:";
        // 
        // btnOK
        // 
        this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.btnOK.Location = new System.Drawing.Point(362, 212);
        this.btnOK.Name = "btnOK";
        this.btnOK.Size = new System.Drawing.Size(75, 24);
        this.btnOK.TabIndex = 7;
        this.btnOK.Text = "OK";
        // 
        // lblContextName
        // 
        this.lblContextName.AutoSize = true;
        this.lblContextName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.lblContextName.Location = new System.Drawing.Point(24, 45);
        this.lblContextName.Name = "lblContextName";
        this.lblContextName.Size = new System.Drawing.Size(95, 13);
        this.lblContextName.TabIndex = 1;
        this.lblContextName.Text = "lblContextName";
        // 
        // pbxAffirmativeContext
        // 
        this.pbxAffirmativeContext.Location = new System.Drawing.Point(21, 148);
        this.pbxAffirmativeContext.Name = "pbxAffirmativeContext";
        this.pbxAffirmativeContext.Size = new System.Drawing.Size(24, 25);
        this.pbxAffirmativeContext.TabIndex = 8;
        this.pbxAffirmativeContext.TabStop = false;
        this.pbxAffirmativeContext.Click += new System.EventHandler(this.pbxAffirmativeContext_Click);
        // 
        // pbxNegativeContext
        // 
        this.pbxNegativeContext.Location = new System.Drawing.Point(21, 180);
        this.pbxNegativeContext.Name = "pbxNegativeContext";
        this.pbxNegativeContext.Size = new System.Drawing.Size(24, 26);
        this.pbxNegativeContext.TabIndex = 9;
        this.pbxNegativeContext.TabStop = false;
        this.pbxNegativeContext.Click += new System.EventHandler(this.pbxNegativeContext_Click);
        // 
        // chkRememberThisAnswer
        // 
        this.chkRememberThisAnswer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
        this.chkRememberThisAnswer.EditValue = true;
        this.chkRememberThisAnswer.Location = new System.Drawing.Point(8, 215);
        this.chkRememberThisAnswer.Name = "chkRememberThisAnswer";
        this.chkRememberThisAnswer.Properties.Caption = "Remember this response.";
        this.chkRememberThisAnswer.Size = new System.Drawing.Size(301, 18);
        this.chkRememberThisAnswer.TabIndex = 6;
        // 
        // FrmContextUnavailable
        // 
        this.AcceptButton = this.btnOK;
        this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
        this.ClientSize = new System.Drawing.Size(444, 244);
        this.Controls.Add(this.chkRememberThisAnswer);
        this.Controls.Add(this.pbxNegativeContext);
        this.Controls.Add(this.pbxAffirmativeContext);
        this.Controls.Add(this.btnOK);
        this.Controls.Add(this.label3);
        this.Controls.Add(this.lblContextName);
        this.Controls.Add(this.label1);
        this.Controls.Add(this.rbnNegative);
        this.Controls.Add(this.rbnAffirmative);
        this.Controls.Add(this.label2);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "FrmContextUnavailable";
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = "Context Unavailable";
        ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.rbnAffirmative.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.rbnNegative.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.pbxAffirmativeContext)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.pbxNegativeContext)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.chkRememberThisAnswer.Properties)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();

    }
    #endregion

    private void pbxAffirmativeContext_Click(object sender, EventArgs e){
        rbnAffirmative.Checked = true;
    }

    private void pbxNegativeContext_Click(object sender, EventArgs e){
        rbnNegative.Checked = true;
    }

    public static ContextResult GetContext(string context, string parameters, out bool shouldSave)
    {
        FrmContextUnavailable frm = new FrmContextUnavailable();
        string contextName;
        // The label reads X(a) when parameters are given, and just X when they are null or empty.
        if ((parameters != null) && (parameters.Length > 0))
            contextName = String.Format("{0}({1})", context, parameters);
        else
            contextName = context;
        frm.lblContextName.Text = contextName;
        // The dialog result is not examined, so closing the window by any means still reads the
        // current choices. With the designer defaults, No and Remember are preset, which gives
        // Unavailable with shouldSave true.
        frm.ShowDialog(CodeRush.IDE);
        ContextResult result;
        if (frm.rbnAffirmative.Checked)
            result = ContextResult.Available;
        else
            result = ContextResult.Unavailable;
        // Both values are read before Dispose, because the controls are released together with the
        // form.
        shouldSave = frm.chkRememberThisAnswer.Checked;
        frm.Dispose();
        return result;
    }
}
}
