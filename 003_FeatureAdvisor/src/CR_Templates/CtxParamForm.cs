/*
 * Shows a small fixed dialog that asks for one line of text and returns it only when the dialog
 * closes with OK. AskFor builds the form, sets whether empty text may be accepted, fills the text
 * box and the title, and then shows the form modally. The text-changed handler recomputes whether
 * OK is enabled from that setting on every edit, and AskFor also runs it once by hand.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace CR_Templates
{
	internal sealed class CtxParamForm : ZenmeRixForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private Container components = null;
		new private SimpleButton btnOK;
		private SimpleButton btnCancel;
		private Label lblCategoryName;
		private TextEdit txtCategoryName;
	    /// <summary>
	    /// Defaults to true, so a form made without AskFor lets OK stay enabled on an empty box.
	    /// </summary>
	    private bool _AllowEmpty = true;

		public CtxParamForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool aDisposing )
		{
			if( aDisposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( aDisposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.lblCategoryName = new System.Windows.Forms.Label();
            this.txtCategoryName = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
            this.btnOK = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.btnCancel = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.txtCategoryName.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // lblCategoryName
            // 
            this.lblCategoryName.AutoSize = true;
            this.lblCategoryName.Location = new System.Drawing.Point(12, 13);
            this.lblCategoryName.Name = "lblCategoryName";
            this.lblCategoryName.Size = new System.Drawing.Size(85, 13);
            this.lblCategoryName.TabIndex = 0;
            this.lblCategoryName.Text = "Category name:";
            // 
            // txtCategoryName
            // 
            this.txtCategoryName.EditValue = "";
            this.txtCategoryName.Location = new System.Drawing.Point(100, 11);
            this.txtCategoryName.Name = "txtCategoryName";
            this.txtCategoryName.Size = new System.Drawing.Size(140, 20);
            this.txtCategoryName.TabIndex = 1;
            this.txtCategoryName.TextChanged += new System.EventHandler(this.txtCategoryName_TextChanged);
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Enabled = false;
            this.btnOK.Location = new System.Drawing.Point(85, 43);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 25);
            this.btnOK.TabIndex = 4;
            this.btnOK.Text = "&OK";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(165, 43);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 25);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "&Cancel";
            // 
            // CtxParamForm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(250, 73);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.txtCategoryName);
            this.Controls.Add(this.lblCategoryName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CtxParamForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "New category";
            ((System.ComponentModel.ISupportInitialize)(this.txtCategoryName.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

        /// <summary>
        /// Returns true and overwrites aResult with the box text only on OK; on Cancel or close,
        /// aResult keeps the value the caller passed. The title is "New {aItem} - {aCategory}", so
        /// item "template" and category "Loops" give "New template - Loops"; a null or empty
        /// category leaves out the dash part.
        /// </summary>
        public static bool AskFor(string aItem, string aCategory, ref string aResult, bool allowEmpty)
        {
            CtxParamForm lForm = new CtxParamForm();

            // The TextChanged handler reads _AllowEmpty to enable OK. It is run once the text is set,
            // as a text equal to the box's empty start raises no TextChanged.
            lForm._AllowEmpty = allowEmpty;

            lForm.txtCategoryName.Text = aResult;
            lForm.txtCategoryName_TextChanged(lForm, EventArgs.Empty);

            if (aCategory != null && aCategory != "")
                lForm.Text = string.Format("New {0} - {1}", aItem, aCategory);
            else
                lForm.Text = string.Format("New {0}", aItem);

            if (lForm.ShowDialog() == DialogResult.OK)
            {
                aResult = lForm.txtCategoryName.Text;
                return true;
            }
            else
            {
                return false;
            }
        }

		private void txtCategoryName_TextChanged(object aSender, EventArgs ea)
		{
			// With _AllowEmpty false, OK stays disabled while the box holds no text; with it true,
			// OK is always enabled.
			btnOK.Enabled = _AllowEmpty || txtCategoryName.Text != "";
		}
	}
}
