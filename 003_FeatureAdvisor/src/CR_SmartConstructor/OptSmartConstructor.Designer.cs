using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace CR_SmartConstructor
{
	public partial class OptSmartConstructor
	{
		SpinEdit sedFieldsCount;
		CheckEdit chkUseSerialization;
		Label label1;
		CheckEdit chkAlwaysSelect;
		CheckEdit chkSelectWhenGrater;
		CheckEdit chkNeverSelect;
		CheckEdit chkGenerateProperties;
		CheckEdit chkGenerateXmlComments;
		Label label2;
		CheckEdit chkNameSort;
		CheckEdit chkTypeSort;
		CheckEdit chkDeclarationSort;
		TextEdit edDefaultSummary;
		System.Windows.Forms.ContextMenu cmEditor;
		System.Windows.Forms.MenuItem miEditorUndo;
		System.Windows.Forms.MenuItem menuItem1;
		System.Windows.Forms.MenuItem miInsertCommand;
		System.Windows.Forms.MenuItem miInsertStringProvider;
		System.Windows.Forms.MenuItem menuItem4;
		System.Windows.Forms.MenuItem miEditorCut;
		System.Windows.Forms.MenuItem miEditorCopy;
		System.Windows.Forms.MenuItem miEditorPaste;
		System.Windows.Forms.MenuItem miEditorDelete;
		System.Windows.Forms.MenuItem menuItem3;
		System.Windows.Forms.MenuItem miEditorSelectAll;
		Label lblDefaultSummaryDescription;
		CheckEdit chkGenerateBaseFields;
		CheckEdit chkInitializeUnselectedFields;

		private System.ComponentModel.Container components = null;

		private void InitializeComponent()
		{
			this.sedFieldsCount = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
			this.chkAlwaysSelect = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkSelectWhenGrater = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkNeverSelect = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkUseSerialization = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.label1 = new System.Windows.Forms.Label();
			this.chkGenerateProperties = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkGenerateXmlComments = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.label2 = new System.Windows.Forms.Label();
			this.chkNameSort = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkTypeSort = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkDeclarationSort = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.lblDefaultSummaryDescription = new System.Windows.Forms.Label();
			this.edDefaultSummary = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			this.cmEditor = new System.Windows.Forms.ContextMenu();
			this.miEditorUndo = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.miInsertCommand = new System.Windows.Forms.MenuItem();
			this.miInsertStringProvider = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.miEditorCut = new System.Windows.Forms.MenuItem();
			this.miEditorCopy = new System.Windows.Forms.MenuItem();
			this.miEditorPaste = new System.Windows.Forms.MenuItem();
			this.miEditorDelete = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.miEditorSelectAll = new System.Windows.Forms.MenuItem();
			this.chkGenerateBaseFields = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkInitializeUnselectedFields = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			((System.ComponentModel.ISupportInitialize)(this.sedFieldsCount.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkAlwaysSelect.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkSelectWhenGrater.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkNeverSelect.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkUseSerialization.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkGenerateProperties.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkGenerateXmlComments.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkNameSort.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkTypeSort.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkDeclarationSort.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edDefaultSummary.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkGenerateBaseFields.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkInitializeUnselectedFields.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// sedFieldsCount
			// 
			this.sedFieldsCount.EditValue = new decimal(new int[] {
			0,
			0,
			0,
			0});
			this.sedFieldsCount.Location = new System.Drawing.Point(227, 56);
			this.sedFieldsCount.Name = "sedFieldsCount";
			this.sedFieldsCount.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
			new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
			this.sedFieldsCount.Properties.Mask.EditMask = "n0";
			this.sedFieldsCount.Size = new System.Drawing.Size(56, 20);
			this.sedFieldsCount.TabIndex = 1;
			// 
			// chkAlwaysSelect
			// 
			this.chkAlwaysSelect.EditValue = true;
			this.chkAlwaysSelect.Location = new System.Drawing.Point(16, 32);
			this.chkAlwaysSelect.Name = "chkAlwaysSelect";
			this.chkAlwaysSelect.Properties.Caption = "Always";
			this.chkAlwaysSelect.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.chkAlwaysSelect.Properties.RadioGroupIndex = 0;
			this.chkAlwaysSelect.Size = new System.Drawing.Size(304, 18);
			this.chkAlwaysSelect.TabIndex = 2;
			// 
			// chkSelectWhenGrater
			// 
			this.chkSelectWhenGrater.Location = new System.Drawing.Point(16, 56);
			this.chkSelectWhenGrater.Name = "chkSelectWhenGrater";
			this.chkSelectWhenGrater.Properties.Caption = "When field count is greater than:";
			this.chkSelectWhenGrater.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.chkSelectWhenGrater.Properties.RadioGroupIndex = 0;
			this.chkSelectWhenGrater.Size = new System.Drawing.Size(304, 18);
			this.chkSelectWhenGrater.TabIndex = 3;
			this.chkSelectWhenGrater.TabStop = false;
			this.chkSelectWhenGrater.CheckedChanged += new System.EventHandler(this.chkFiedlsCount_CheckedChanged);
			// 
			// chkNeverSelect
			// 
			this.chkNeverSelect.Location = new System.Drawing.Point(16, 80);
			this.chkNeverSelect.Name = "chkNeverSelect";
			this.chkNeverSelect.Properties.Caption = "Never (automatically pass and initialize all fields in the constructor)";
			this.chkNeverSelect.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.chkNeverSelect.Properties.RadioGroupIndex = 0;
			this.chkNeverSelect.Size = new System.Drawing.Size(456, 18);
			this.chkNeverSelect.TabIndex = 4;
			this.chkNeverSelect.TabStop = false;
			this.chkNeverSelect.CheckedChanged += new System.EventHandler(this.chkNeverSelect_CheckedChanged);
			// 
			// chkUseSerialization
			// 
			this.chkUseSerialization.EditValue = true;
			this.chkUseSerialization.Location = new System.Drawing.Point(8, 295);
			this.chkUseSerialization.Name = "chkUseSerialization";
			this.chkUseSerialization.Properties.Caption = "Generate default constructor for serializable classes";
			this.chkUseSerialization.Size = new System.Drawing.Size(440, 18);
			this.chkUseSerialization.TabIndex = 5;
			this.chkUseSerialization.TabStop = false;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(284, 13);
			this.label1.TabIndex = 6;
			this.label1.Text = "Allow me to select which fields to pass to this constructor:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// chkGenerateProperties
			// 
			this.chkGenerateProperties.Location = new System.Drawing.Point(8, 319);
			this.chkGenerateProperties.Name = "chkGenerateProperties";
			this.chkGenerateProperties.Properties.Caption = "Generate read-only properties for selected fields";
			this.chkGenerateProperties.Size = new System.Drawing.Size(440, 18);
			this.chkGenerateProperties.TabIndex = 7;
			this.chkGenerateProperties.TabStop = false;
			// 
			// chkGenerateXmlComments
			// 
			this.chkGenerateXmlComments.EditValue = true;
			this.chkGenerateXmlComments.Location = new System.Drawing.Point(8, 247);
			this.chkGenerateXmlComments.Name = "chkGenerateXmlComments";
			this.chkGenerateXmlComments.Properties.Caption = "Generate  XML documentation stubs";
			this.chkGenerateXmlComments.Size = new System.Drawing.Size(440, 18);
			this.chkGenerateXmlComments.TabIndex = 8;
			this.chkGenerateXmlComments.TabStop = false;
			this.chkGenerateXmlComments.CheckedChanged += new System.EventHandler(this.chkGenerateXmlComments_CheckedChanged);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(8, 135);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(155, 13);
			this.label2.TabIndex = 9;
			this.label2.Text = "Sort mode in the fields selector";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// chkNameSort
			// 
			this.chkNameSort.Location = new System.Drawing.Point(16, 183);
			this.chkNameSort.Name = "chkNameSort";
			this.chkNameSort.Properties.Caption = "By name";
			this.chkNameSort.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.chkNameSort.Properties.RadioGroupIndex = 1;
			this.chkNameSort.Size = new System.Drawing.Size(304, 18);
			this.chkNameSort.TabIndex = 10;
			this.chkNameSort.TabStop = false;
			// 
			// chkTypeSort
			// 
			this.chkTypeSort.Location = new System.Drawing.Point(16, 207);
			this.chkTypeSort.Name = "chkTypeSort";
			this.chkTypeSort.Properties.Caption = "By type";
			this.chkTypeSort.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.chkTypeSort.Properties.RadioGroupIndex = 1;
			this.chkTypeSort.Size = new System.Drawing.Size(304, 18);
			this.chkTypeSort.TabIndex = 11;
			this.chkTypeSort.TabStop = false;
			// 
			// chkDeclarationSort
			// 
			this.chkDeclarationSort.EditValue = true;
			this.chkDeclarationSort.Location = new System.Drawing.Point(16, 159);
			this.chkDeclarationSort.Name = "chkDeclarationSort";
			this.chkDeclarationSort.Properties.Caption = "By declaration position";
			this.chkDeclarationSort.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.chkDeclarationSort.Properties.RadioGroupIndex = 1;
			this.chkDeclarationSort.Size = new System.Drawing.Size(304, 18);
			this.chkDeclarationSort.TabIndex = 12;
			// 
			// lblDefaultSummaryDescription
			// 
			this.lblDefaultSummaryDescription.AutoSize = true;
			this.lblDefaultSummaryDescription.Location = new System.Drawing.Point(32, 270);
			this.lblDefaultSummaryDescription.Name = "lblDefaultSummaryDescription";
			this.lblDefaultSummaryDescription.Size = new System.Drawing.Size(147, 13);
			this.lblDefaultSummaryDescription.TabIndex = 13;
			this.lblDefaultSummaryDescription.Text = "Default summary description:";
			this.lblDefaultSummaryDescription.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// edDefaultSummary
			// 
			this.edDefaultSummary.EditValue = "Creates a new instance of";
			this.edDefaultSummary.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right));
			this.edDefaultSummary.Location = new System.Drawing.Point(185, 268);
			this.edDefaultSummary.Name = "edDefaultSummary";
			this.edDefaultSummary.Properties.ContextMenu = this.cmEditor;
			this.edDefaultSummary.Size = new System.Drawing.Size(340, 20);
			this.edDefaultSummary.TabIndex = 14;
			// 
			// cmEditor
			// 
			this.cmEditor.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.miEditorUndo,
			this.menuItem1,
			this.miInsertCommand,
			this.miInsertStringProvider,
			this.menuItem4,
			this.miEditorCut,
			this.miEditorCopy,
			this.miEditorPaste,
			this.miEditorDelete,
			this.menuItem3,
			this.miEditorSelectAll});
			this.cmEditor.Popup += new System.EventHandler(this.cmEditor_Popup);
			// 
			// miEditorUndo
			// 
			this.miEditorUndo.Index = 0;
			this.miEditorUndo.Text = "Undo";
			this.miEditorUndo.Click += new System.EventHandler(this.miEditorUndo_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 1;
			this.menuItem1.Text = "-";
			// 
			// miInsertCommand
			// 
			this.miInsertCommand.Index = 2;
			this.miInsertCommand.Text = "Insert Comand";
			// 
			// miInsertStringProvider
			// 
			this.miInsertStringProvider.Index = 3;
			this.miInsertStringProvider.Text = "Insert StringProvider";
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 4;
			this.menuItem4.Text = "-";
			// 
			// miEditorCut
			// 
			this.miEditorCut.Index = 5;
			this.miEditorCut.Text = "Cut";
			this.miEditorCut.Click += new System.EventHandler(this.miEditorCut_Click);
			// 
			// miEditorCopy
			// 
			this.miEditorCopy.Index = 6;
			this.miEditorCopy.Text = "Copy";
			this.miEditorCopy.Click += new System.EventHandler(this.miEditorCopy_Click);
			// 
			// miEditorPaste
			// 
			this.miEditorPaste.Index = 7;
			this.miEditorPaste.Text = "Paste";
			this.miEditorPaste.Click += new System.EventHandler(this.miEditorPaste_Click);
			// 
			// miEditorDelete
			// 
			this.miEditorDelete.Index = 8;
			this.miEditorDelete.Text = "Delete";
			this.miEditorDelete.Click += new System.EventHandler(this.miEditorDelete_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 9;
			this.menuItem3.Text = "-";
			// 
			// miEditorSelectAll
			// 
			this.miEditorSelectAll.Index = 10;
			this.miEditorSelectAll.Text = "Select All";
			this.miEditorSelectAll.Click += new System.EventHandler(this.miEditorSelectAll_Click);
			// 
			// chkGenerateBaseFields
			// 
			this.chkGenerateBaseFields.Location = new System.Drawing.Point(8, 344);
			this.chkGenerateBaseFields.Name = "chkGenerateBaseFields";
			this.chkGenerateBaseFields.Properties.Caption = "Generate public field initializers from the base type";
			this.chkGenerateBaseFields.Size = new System.Drawing.Size(440, 18);
			this.chkGenerateBaseFields.TabIndex = 15;
			this.chkGenerateBaseFields.TabStop = false;
			// 
			// chkInitializeUnselectedFields
			// 
			this.chkInitializeUnselectedFields.EditValue = true;
			this.chkInitializeUnselectedFields.Location = new System.Drawing.Point(32, 103);
			this.chkInitializeUnselectedFields.Name = "chkInitializeUnselectedFields";
			this.chkInitializeUnselectedFields.Properties.Caption = "Initialize unselected fields and properties";
			this.chkInitializeUnselectedFields.Size = new System.Drawing.Size(440, 18);
			this.chkInitializeUnselectedFields.TabIndex = 16;
			this.chkInitializeUnselectedFields.TabStop = false;
			// 
			// OptSmartConstructor
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.chkInitializeUnselectedFields);
			this.Controls.Add(this.chkGenerateBaseFields);
			this.Controls.Add(this.edDefaultSummary);
			this.Controls.Add(this.lblDefaultSummaryDescription);
			this.Controls.Add(this.chkDeclarationSort);
			this.Controls.Add(this.chkNameSort);
			this.Controls.Add(this.chkTypeSort);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.chkGenerateXmlComments);
			this.Controls.Add(this.chkGenerateProperties);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.chkUseSerialization);
			this.Controls.Add(this.chkNeverSelect);
			this.Controls.Add(this.chkAlwaysSelect);
			this.Controls.Add(this.sedFieldsCount);
			this.Controls.Add(this.chkSelectWhenGrater);
			this.Name = "OptSmartConstructor";
			this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptSmartConstructor_CommitChanges);
			this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptSmartConstructor_PreparePage);
			this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptSmartConstructor_RestoreDefaults);
			((System.ComponentModel.ISupportInitialize)(this.sedFieldsCount.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkAlwaysSelect.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkSelectWhenGrater.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkNeverSelect.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkUseSerialization.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkGenerateProperties.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkGenerateXmlComments.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkNameSort.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkTypeSort.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkDeclarationSort.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edDefaultSummary.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkGenerateBaseFields.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkInitializeUnselectedFields.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
#region Dispose
		protected override void Dispose(bool disposing )
		{
			if (disposing )
			{
				if ( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}
#endregion
	}
}
