namespace CR_ClipboardHistory
{
	partial class OptClipboardHistory
	{
		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.ckbPersistHistory = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.label1 = new System.Windows.Forms.Label();
			this.clrSelector = new DevExpress.CodeRush.UserControls.ColorSwatch();
			this.pnlPreview = new System.Windows.Forms.Panel();
			this.trkColumnCount = new DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl();
			this.trkRowCount = new DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.lblDimensions = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.ckbPersistHistory.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.clrSelector.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trkColumnCount)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trkColumnCount.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trkRowCount)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trkRowCount.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// ckbPersistHistory
			// 
			this.ckbPersistHistory.Location = new System.Drawing.Point(15, 16);
			this.ckbPersistHistory.Name = "ckbPersistHistory";
			this.ckbPersistHistory.Properties.Caption = "Persist clipboard history across Visual Studio sessions";
			this.ckbPersistHistory.Size = new System.Drawing.Size(277, 18);
			this.ckbPersistHistory.TabIndex = 0;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(14, 47);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(78, 13);
			this.label1.TabIndex = 1;
			this.label1.Text = "Selector Color:";
			// 
			// clrSelector
			// 
			this.clrSelector.Color = System.Drawing.Color.Red;
			this.clrSelector.Cursor = System.Windows.Forms.Cursors.Hand;
			this.clrSelector.DropDownOnMouseHover = false;
			this.clrSelector.InternalCloseOnLostFocus = true;
			this.clrSelector.InternalCloseOnOuterMouseClick = true;
			this.clrSelector.Location = new System.Drawing.Point(96, 44);
			this.clrSelector.Name = "clrSelector";
			this.clrSelector.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.clrSelector.Properties.PopupSizeable = false;
			this.clrSelector.Properties.ShowPopupCloseButton = false;
			this.clrSelector.ShowColorName = false;
			this.clrSelector.Size = new System.Drawing.Size(152, 20);
			this.clrSelector.TabIndex = 2;
			this.clrSelector.ToolTip = null;
			this.clrSelector.ColorChange += new System.EventHandler(this.clrSelector_ColorChange);
			// 
			// pnlPreview
			// 
			this.pnlPreview.Location = new System.Drawing.Point(98, 154);
			this.pnlPreview.Name = "pnlPreview";
			this.pnlPreview.Size = new System.Drawing.Size(357, 273);
			this.pnlPreview.TabIndex = 3;
			this.pnlPreview.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlPreview_Paint);
			// 
			// trkColumnCount
			// 
			this.trkColumnCount.EditValue = 3;
			this.trkColumnCount.Location = new System.Drawing.Point(96, 109);
			this.trkColumnCount.Name = "trkColumnCount";
			this.trkColumnCount.Properties.Maximum = 8;
			this.trkColumnCount.Properties.Minimum = 1;
			this.trkColumnCount.Size = new System.Drawing.Size(357, 45);
			this.trkColumnCount.TabIndex = 4;
			this.trkColumnCount.Value = 3;
			this.trkColumnCount.ValueChanged += new System.EventHandler(this.DimensionsChanged);
			// 
			// trkRowCount
			// 
			this.trkRowCount.EditValue = 3;
			this.trkRowCount.Location = new System.Drawing.Point(53, 154);
			this.trkRowCount.Name = "trkRowCount";
			this.trkRowCount.Properties.Maximum = 8;
			this.trkRowCount.Properties.Minimum = 1;
			this.trkRowCount.Properties.Orientation = System.Windows.Forms.Orientation.Vertical;
			this.trkRowCount.Size = new System.Drawing.Size(45, 273);
			this.trkRowCount.TabIndex = 5;
			this.trkRowCount.Value = 3;
			this.trkRowCount.ValueChanged += new System.EventHandler(this.DimensionsChanged);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(251, 93);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(47, 13);
			this.label2.TabIndex = 6;
			this.label2.Text = "Columns";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(14, 283);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(33, 13);
			this.label3.TabIndex = 7;
			this.label3.Text = "Rows";
			// 
			// lblDimensions
			// 
			this.lblDimensions.AutoSize = true;
			this.lblDimensions.Location = new System.Drawing.Point(264, 430);
			this.lblDimensions.Name = "lblDimensions";
			this.lblDimensions.Size = new System.Drawing.Size(25, 13);
			this.lblDimensions.TabIndex = 8;
			this.lblDimensions.Text = "3x3";
			// 
			// OptClipboardHistory
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.lblDimensions);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.trkRowCount);
			this.Controls.Add(this.trkColumnCount);
			this.Controls.Add(this.pnlPreview);
			this.Controls.Add(this.clrSelector);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.ckbPersistHistory);
			this.Name = "OptClipboardHistory";
			this.Size = new System.Drawing.Size(533, 480);
			this.Title = "Clipboard History";
			this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptClipboardHistory_PreparePage);
			this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptClipboardHistory_RestoreDefaults);
			this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptClipboardHistory_CommitChanges);
			((System.ComponentModel.ISupportInitialize)(this.ckbPersistHistory.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.clrSelector.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trkColumnCount.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trkColumnCount)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trkRowCount.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trkRowCount)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
