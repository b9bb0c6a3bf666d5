namespace CR_DuplicateCodeUI.Consolidation
{
    partial class WizardForm
    {
        /// <summary>
        /// Required designer variable.
        /// 
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl pnlMainOptions;
        private DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl pnlPreview;
        private DevExpress.ZenmeRix.Controls.XtraEditors.RadioGroup rgPositions;
        private DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl pnlButtons;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnCancel;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnApply;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList treeList;
        private DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl pnlConsolidationPositions;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn treeListColumn1;
        private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit txtFilter;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblConsolidateTo;
        private DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl pnlBorderLeft;
        private DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl pnlBorderTop;
        private DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl pnlBorderRight;
        private DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl pnlBorderBottom;

        /// <summary>
        /// Clean up any resources being used.
        /// 
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// 
        /// </summary>
        private void InitializeComponent()
        {
            pnlMainOptions = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
            treeList = new DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList();
            treeListColumn1 = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            pnlConsolidationPositions = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
            txtFilter = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
            lblConsolidateTo = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            rgPositions = new DevExpress.ZenmeRix.Controls.XtraEditors.RadioGroup();
            pnlPreview = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
            pnlButtons = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
            btnCancel = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            btnApply = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            pnlBorderLeft = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
            pnlBorderTop = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
            pnlBorderRight = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
            pnlBorderBottom = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
            ((System.ComponentModel.ISupportInitialize)Images16x16).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pnlMainOptions).BeginInit();
            pnlMainOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)treeList).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pnlConsolidationPositions).BeginInit();
            pnlConsolidationPositions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)txtFilter.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)rgPositions.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pnlPreview).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pnlButtons).BeginInit();
            pnlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pnlBorderLeft).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pnlBorderTop).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pnlBorderRight).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pnlBorderBottom).BeginInit();
            SuspendLayout();
            // 
            // pnlMainOptions
            // 
            pnlMainOptions.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            pnlMainOptions.Controls.Add(treeList);
            pnlMainOptions.Controls.Add(pnlConsolidationPositions);
            pnlMainOptions.Dock = System.Windows.Forms.DockStyle.Fill;
            pnlMainOptions.Location = new System.Drawing.Point(7, 6);
            pnlMainOptions.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            pnlMainOptions.MinimumSize = new System.Drawing.Size(430, 275);
            pnlMainOptions.Name = "pnlMainOptions";
            pnlMainOptions.Size = new System.Drawing.Size(435, 275);
            pnlMainOptions.TabIndex = 0;
            // 
            // treeList
            // 
            treeList.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] { treeListColumn1 });
            treeList.Dock = System.Windows.Forms.DockStyle.Fill;
            treeList.Location = new System.Drawing.Point(0, 106);
            treeList.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            treeList.Name = "treeList";
            treeList.OptionsBehavior.AutoMoveRowFocus = true;
            treeList.OptionsBehavior.EnableFiltering = true;
            treeList.OptionsMenu.EnableColumnMenu = false;
            treeList.OptionsSelection.MultiSelect = true;
            treeList.OptionsView.ShowIndicator = false;
            treeList.Size = new System.Drawing.Size(435, 169);
            treeList.StateImageList = Images16x16;
            treeList.TabIndex = 2;
            treeList.FocusedNodeChanged += treeList_FocusedNodeChanged;
            treeList.CustomDrawNodeCell += treeList_CustomDrawNodeCell;
            treeList.FilterNode += treeList_FilterNode;
            treeList.DoubleClick += treeList_DoubleClick;
            treeList.KeyDown += treeList_KeyDown;
            treeList.KeyPress += treeList_KeyPress;
            // 
            // treeListColumn1
            // 
            treeListColumn1.Caption = "Position";
            treeListColumn1.FieldName = "Position";
            treeListColumn1.MinWidth = 33;
            treeListColumn1.Name = "treeListColumn1";
            treeListColumn1.OptionsColumn.AllowEdit = false;
            treeListColumn1.OptionsColumn.AllowMove = false;
            treeListColumn1.OptionsColumn.AllowSize = false;
            treeListColumn1.OptionsColumn.AllowSort = false;
            treeListColumn1.OptionsColumn.FixedWidth = true;
            treeListColumn1.OptionsColumn.ReadOnly = true;
            treeListColumn1.Visible = true;
            treeListColumn1.VisibleIndex = 0;
            // 
            // pnlConsolidationPositions
            // 
            pnlConsolidationPositions.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            pnlConsolidationPositions.Controls.Add(txtFilter);
            pnlConsolidationPositions.Controls.Add(lblConsolidateTo);
            pnlConsolidationPositions.Controls.Add(rgPositions);
            pnlConsolidationPositions.Dock = System.Windows.Forms.DockStyle.Top;
            pnlConsolidationPositions.Location = new System.Drawing.Point(0, 0);
            pnlConsolidationPositions.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            pnlConsolidationPositions.Name = "pnlConsolidationPositions";
            pnlConsolidationPositions.Size = new System.Drawing.Size(435, 106);
            pnlConsolidationPositions.TabIndex = 3;
            // 
            // txtFilter
            // 
            txtFilter.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            txtFilter.EditValue = STR_Filter;
            txtFilter.Location = new System.Drawing.Point(268, 82);
            txtFilter.Name = "txtFilter";
            txtFilter.Properties.Appearance.ForeColor = System.Drawing.SystemColors.ControlLight;
            txtFilter.Properties.Appearance.Options.UseForeColor = true;
            txtFilter.Size = new System.Drawing.Size(167, 20);
            txtFilter.TabIndex = 1;
            txtFilter.TextChanged += cmbFilter_TextChanged;
            txtFilter.Enter += txtFilter_Enter;
            txtFilter.Leave += txtFilter_Leave;
            // 
            // lblConsolidateTo
            // 
            lblConsolidateTo.Location = new System.Drawing.Point(2, 8);
            lblConsolidateTo.Name = "lblConsolidateTo";
            lblConsolidateTo.Size = new System.Drawing.Size(145, 13);
            lblConsolidateTo.TabIndex = 5;
            lblConsolidateTo.Text = "Consolidate duplicate code to:";
            // 
            // rgPositions
            // 
            rgPositions.Location = new System.Drawing.Point(15, 25);
            rgPositions.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            rgPositions.Name = "rgPositions";
            rgPositions.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            rgPositions.Properties.Appearance.Options.UseBackColor = true;
            rgPositions.Properties.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            rgPositions.Properties.Items.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem[] { new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem(null, "to Base class"), new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem(null, "to Helper class") });
            rgPositions.Size = new System.Drawing.Size(399, 52);
            rgPositions.TabIndex = 0;
            rgPositions.Tag = "";
            rgPositions.SelectedIndexChanged += rgPositions_SelectedIndexChanged;
            rgPositions.KeyPress += treeList_KeyPress;
            // 
            // pnlPreview
            // 
            pnlPreview.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            pnlPreview.Dock = System.Windows.Forms.DockStyle.Bottom;
            pnlPreview.Location = new System.Drawing.Point(7, 281);
            pnlPreview.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            pnlPreview.Name = "pnlPreview";
            pnlPreview.Size = new System.Drawing.Size(435, 107);
            pnlPreview.TabIndex = 2;
            // 
            // pnlButtons
            // 
            pnlButtons.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            pnlButtons.Controls.Add(btnCancel);
            pnlButtons.Controls.Add(btnApply);
            pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            pnlButtons.Location = new System.Drawing.Point(7, 388);
            pnlButtons.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            pnlButtons.Name = "pnlButtons";
            pnlButtons.Size = new System.Drawing.Size(435, 30);
            pnlButtons.TabIndex = 3;
            // 
            // btnCancel
            // 
            btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btnCancel.Location = new System.Drawing.Point(346, 7);
            btnCancel.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(76, 23);
            btnCancel.TabIndex = 4;
            btnCancel.Text = "Cancel";
            // 
            // btnApply
            // 
            btnApply.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            btnApply.DialogResult = System.Windows.Forms.DialogResult.OK;
            btnApply.Location = new System.Drawing.Point(266, 7);
            btnApply.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            btnApply.Name = "btnApply";
            btnApply.Size = new System.Drawing.Size(76, 23);
            btnApply.TabIndex = 3;
            btnApply.Text = "Apply";
            // 
            // pnlBorderLeft
            // 
            pnlBorderLeft.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            pnlBorderLeft.Dock = System.Windows.Forms.DockStyle.Left;
            pnlBorderLeft.Location = new System.Drawing.Point(0, 6);
            pnlBorderLeft.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            pnlBorderLeft.Name = "pnlBorderLeft";
            pnlBorderLeft.Size = new System.Drawing.Size(7, 412);
            pnlBorderLeft.TabIndex = 4;
            // 
            // pnlBorderTop
            // 
            pnlBorderTop.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            pnlBorderTop.Dock = System.Windows.Forms.DockStyle.Top;
            pnlBorderTop.Location = new System.Drawing.Point(0, 0);
            pnlBorderTop.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            pnlBorderTop.Name = "pnlBorderTop";
            pnlBorderTop.Size = new System.Drawing.Size(449, 6);
            pnlBorderTop.TabIndex = 5;
            // 
            // pnlBorderRight
            // 
            pnlBorderRight.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            pnlBorderRight.Dock = System.Windows.Forms.DockStyle.Right;
            pnlBorderRight.Location = new System.Drawing.Point(442, 6);
            pnlBorderRight.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            pnlBorderRight.Name = "pnlBorderRight";
            pnlBorderRight.Size = new System.Drawing.Size(7, 412);
            pnlBorderRight.TabIndex = 6;
            // 
            // pnlBorderBottom
            // 
            pnlBorderBottom.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            pnlBorderBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            pnlBorderBottom.Location = new System.Drawing.Point(0, 418);
            pnlBorderBottom.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            pnlBorderBottom.Name = "pnlBorderBottom";
            pnlBorderBottom.Size = new System.Drawing.Size(449, 6);
            pnlBorderBottom.TabIndex = 6;
            // 
            // WizardForm
            // 
            AcceptButton = btnApply;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(449, 424);
            Controls.Add(pnlMainOptions);
            Controls.Add(pnlPreview);
            Controls.Add(pnlButtons);
            Controls.Add(pnlBorderLeft);
            Controls.Add(pnlBorderRight);
            Controls.Add(pnlBorderBottom);
            Controls.Add(pnlBorderTop);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            KeyPreview = true;
            Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            Name = "WizardForm";
            ShowInTaskbar = false;
            Text = "Code Consolidation wizard";
            ((System.ComponentModel.ISupportInitialize)Images16x16).EndInit();
            ((System.ComponentModel.ISupportInitialize)pnlMainOptions).EndInit();
            pnlMainOptions.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)treeList).EndInit();
            ((System.ComponentModel.ISupportInitialize)pnlConsolidationPositions).EndInit();
            pnlConsolidationPositions.ResumeLayout(false);
            pnlConsolidationPositions.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)txtFilter.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)rgPositions.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)pnlPreview).EndInit();
            ((System.ComponentModel.ISupportInitialize)pnlButtons).EndInit();
            pnlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)pnlBorderLeft).EndInit();
            ((System.ComponentModel.ISupportInitialize)pnlBorderTop).EndInit();
            ((System.ComponentModel.ISupportInitialize)pnlBorderRight).EndInit();
            ((System.ComponentModel.ISupportInitialize)pnlBorderBottom).EndInit();
            ResumeLayout(false);
        }

        #endregion
    }
}
