using System;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraTreeList;

namespace CR_TrainingWindow
{
    partial class OptTemplateCategories
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
		{
            if (disposing)
            {                
			    if(components != null)components.Dispose();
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptTemplateCategories));
            this.TemplateItemsGroup = new DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl();
            this.templatesList = new DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList();
            this.templateColumn = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            this.SelectImages = new System.Windows.Forms.ImageList(this.components);
            this.panelControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
            this.labelControl2 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.labelControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.templateDescription = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
            this.templateName = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
            this.groupControl3 = new DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl();
            this.labelControl3 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.GroupName = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
            this.groupControl4 = new DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl();
            this.previewBrowser = new CRWindowBrowser();
            this.groupControl5 = new DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl();
            this.splitContainer1 = new DevExpress.ZenmeRix.Controls.XtraEditors.SplitContainerControl();
            this.templateGroups = new DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList();
            this.firstColumn = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.btnAddGroup = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.btnAddItem = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.btnRemoveGroup = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.btnUp = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.btnDown = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.TemplatesCategoriesGroup = new DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl();
            ((System.ComponentModel.ISupportInitialize)(this.TemplateItemsGroup)).BeginInit();
            this.TemplateItemsGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.templatesList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.templateDescription.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.templateName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl3)).BeginInit();
            this.groupControl3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.GroupName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl4)).BeginInit();
            this.groupControl4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl5)).BeginInit();
            this.groupControl5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.templateGroups)).BeginInit();
            this.flowLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TemplatesCategoriesGroup)).BeginInit();
            this.TemplatesCategoriesGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // TemplateItemsGroup
            // 
            this.TemplateItemsGroup.Controls.Add(this.templatesList);
            this.TemplateItemsGroup.Controls.Add(this.panelControl1);
            this.TemplateItemsGroup.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TemplateItemsGroup.Location = new System.Drawing.Point(0, 0);
            this.TemplateItemsGroup.Name = "TemplateItemsGroup";
            this.TemplateItemsGroup.Size = new System.Drawing.Size(403, 574);
            this.TemplateItemsGroup.TabIndex = 1;
            this.TemplateItemsGroup.Text = "Item:";
            // 
            // templatesList
            // 
            this.templatesList.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] {
            this.templateColumn});
            this.templatesList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.templatesList.Location = new System.Drawing.Point(4, 94);
            this.templatesList.Name = "templatesList";
            this.templatesList.OptionsBehavior.AllowExpandOnDblClick = false;
            this.templatesList.OptionsBehavior.AllowRecursiveNodeChecking = true;
            this.templatesList.OptionsBehavior.AutoNodeHeight = false;
            this.templatesList.OptionsBehavior.Editable = false;
            this.templatesList.OptionsBehavior.KeepSelectedOnClick = false;
            this.templatesList.OptionsBehavior.ShowToolTips = false;
            this.templatesList.OptionsBehavior.SmartMouseHover = false;
            this.templatesList.OptionsPrint.UsePrintStyles = true;
            this.templatesList.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.templatesList.OptionsSelection.EnableAppearanceFocusedRow = false;
            this.templatesList.OptionsView.ShowButtons = false;
            this.templatesList.OptionsView.ShowCheckBoxes = true;
            this.templatesList.OptionsView.ShowColumns = false;
            this.templatesList.OptionsView.ShowHorzLines = false;
            this.templatesList.OptionsView.ShowIndicator = false;
            this.templatesList.OptionsView.ShowRoot = false;
            this.templatesList.OptionsView.ShowVertLines = false;
            this.templatesList.SelectImageList = this.SelectImages;
            this.templatesList.Size = new System.Drawing.Size(395, 475);
            this.templatesList.TabIndex = 0;
            this.templatesList.SelectImageClick += new DevExpress.ZenmeRix.Controls.XtraTreeList.NodeClickEventHandler(this.templatesList_SelectImageClick);
            this.templatesList.BeforeExpand += new DevExpress.ZenmeRix.Controls.XtraTreeList.BeforeExpandEventHandler(this.templatesList_BeforeExpand);
            this.templatesList.BeforeCollapse += new DevExpress.ZenmeRix.Controls.XtraTreeList.BeforeCollapseEventHandler(this.templatesList_BeforeCollapse);
            this.templatesList.AfterCheckNode += new DevExpress.ZenmeRix.Controls.XtraTreeList.NodeEventHandler(this.templatesList_AfterCheckNode);
            this.templatesList.DoubleClick += new System.EventHandler(this.templatesList_DoubleClick);
            this.templatesList.MouseLeave += new System.EventHandler(this.templatesList_MouseLeave);
            this.templatesList.MouseMove += new System.Windows.Forms.MouseEventHandler(this.templatesList_MouseMove);
            // 
            // templateColumn
            // 
            this.templateColumn.Caption = "templateColumn";
            this.templateColumn.FieldName = "templateColumn";
            this.templateColumn.MinWidth = 50;
            this.templateColumn.Name = "templateColumn";
            this.templateColumn.OptionsColumn.ReadOnly = true;
            this.templateColumn.Visible = true;
            this.templateColumn.VisibleIndex = 0;
            this.templateColumn.Width = 92;
            // 
            // SelectImages
            // 
            this.SelectImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("SelectImages.ImageStream")));
            this.SelectImages.TransparentColor = System.Drawing.Color.Lime;
            this.SelectImages.Images.SetKeyName(0, "");
            this.SelectImages.Images.SetKeyName(1, "");
            this.SelectImages.Images.SetKeyName(2, "");
            this.SelectImages.Images.SetKeyName(3, "");
            this.SelectImages.Images.SetKeyName(4, "");
            this.SelectImages.Images.SetKeyName(5, "");
            this.SelectImages.Images.SetKeyName(6, "");
            this.SelectImages.Images.SetKeyName(7, "");
            // 
            // panelControl1
            // 
            this.panelControl1.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControl1.Controls.Add(this.labelControl2);
            this.panelControl1.Controls.Add(this.labelControl1);
            this.panelControl1.Controls.Add(this.templateDescription);
            this.panelControl1.Controls.Add(this.templateName);
            this.panelControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControl1.Location = new System.Drawing.Point(4, 22);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Size = new System.Drawing.Size(395, 72);
            this.panelControl1.TabIndex = 1;
            // 
            // labelControl2
            // 
            this.labelControl2.Location = new System.Drawing.Point(151, 15);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(68, 16);
            this.labelControl2.TabIndex = 3;
            this.labelControl2.Text = "Description:";
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new System.Drawing.Point(7, 15);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(38, 16);
            this.labelControl1.TabIndex = 2;
            this.labelControl1.Text = "Name:";
            // 
            // templateDescription
            // 
            this.templateDescription.EditValue = "";
            this.templateDescription.Location = new System.Drawing.Point(151, 37);
            this.templateDescription.Name = "templateDescription";
            this.templateDescription.Size = new System.Drawing.Size(238, 22);
            this.templateDescription.TabIndex = 1;
            this.templateDescription.EditValueChanged += new System.EventHandler(this.templateDescription_EditValueChanged);
            // 
            // templateName
            // 
            this.templateName.EditValue = "";
            this.templateName.Location = new System.Drawing.Point(7, 37);
            this.templateName.Name = "templateName";
            this.templateName.Size = new System.Drawing.Size(134, 22);
            this.templateName.TabIndex = 0;
            this.templateName.EditValueChanged += new System.EventHandler(this.EditValueChanged);
            // 
            // groupControl3
            // 
            this.groupControl3.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            this.groupControl3.Controls.Add(this.labelControl3);
            this.groupControl3.Controls.Add(this.GroupName);
            this.groupControl3.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupControl3.Location = new System.Drawing.Point(4, 22);
            this.groupControl3.Name = "groupControl3";
            this.groupControl3.Size = new System.Drawing.Size(395, 72);
            this.groupControl3.TabIndex = 5;
            // 
            // labelControl3
            // 
            this.labelControl3.AutoSizeMode = DevExpress.ZenmeRix.Controls.XtraEditors.LabelAutoSizeMode.None;
            this.labelControl3.Location = new System.Drawing.Point(9, 7);
            this.labelControl3.Name = "labelControl3";
            this.labelControl3.Size = new System.Drawing.Size(103, 16);
            this.labelControl3.TabIndex = 4;
            this.labelControl3.Text = "Description:";
            // 
            // GroupName
            // 
            this.GroupName.EditValue = "";
            this.GroupName.Location = new System.Drawing.Point(9, 29);
            this.GroupName.Name = "GroupName";
            this.GroupName.Size = new System.Drawing.Size(379, 22);
            this.GroupName.TabIndex = 3;
            this.GroupName.EditValueChanged += new System.EventHandler(this.EditValueChanged);
            // 
            // groupControl4
            // 
            this.groupControl4.AlwaysScrollActiveControlIntoView = false;
            this.groupControl4.Controls.Add(this.previewBrowser);
            this.groupControl4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupControl4.Location = new System.Drawing.Point(4, 94);
            this.groupControl4.Name = "groupControl4";
            this.groupControl4.Size = new System.Drawing.Size(395, 475);
            this.groupControl4.TabIndex = 14;
            this.groupControl4.Text = "Sample preview:";
            // 
            // previewBrowser
            // 
            this.previewBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.previewBrowser.Location = new System.Drawing.Point(4, 22);
            this.previewBrowser.Margin = new System.Windows.Forms.Padding(2);
            this.previewBrowser.MinimumSize = new System.Drawing.Size(17, 20);
            this.previewBrowser.Name = "previewBrowser";
            this.previewBrowser.Size = new System.Drawing.Size(387, 448);
            this.previewBrowser.TabIndex = 4;
            // 
            // groupControl5
            // 
            this.groupControl5.Controls.Add(this.splitContainer1);
            this.groupControl5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupControl5.Location = new System.Drawing.Point(0, 0);
            this.groupControl5.Name = "groupControl5";
            this.groupControl5.ShowCaption = false;
            this.groupControl5.Size = new System.Drawing.Size(618, 591);
            this.groupControl5.TabIndex = 126;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(4, 4);
            this.splitContainer1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.templateGroups);
            this.splitContainer1.Panel1.Controls.Add(this.flowLayoutPanel1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.TemplateItemsGroup);
            this.splitContainer1.Panel2.Controls.Add(this.TemplatesCategoriesGroup);
            this.splitContainer1.Size = new System.Drawing.Size(610, 582);
            this.splitContainer1.SplitterPosition = 195;
            this.splitContainer1.TabIndex = 120;
            // 
            // templateGroups
            // 
            this.templateGroups.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] {
            this.firstColumn});
            this.templateGroups.Dock = System.Windows.Forms.DockStyle.Fill;
            this.templateGroups.Location = new System.Drawing.Point(0, 37);
            this.templateGroups.Name = "templateGroups";
            this.templateGroups.OptionsBehavior.AllowExpandOnDblClick = false;
            this.templateGroups.OptionsBehavior.AutoNodeHeight = false;
            this.templateGroups.OptionsBehavior.Editable = false;
            this.templateGroups.OptionsBehavior.ShowToolTips = false;
            this.templateGroups.OptionsBehavior.SmartMouseHover = false;
            this.templateGroups.OptionsPrint.UsePrintStyles = true;
            this.templateGroups.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.templateGroups.OptionsSelection.EnableAppearanceFocusedRow = false;
            this.templateGroups.OptionsView.ShowButtons = false;
            this.templateGroups.OptionsView.ShowColumns = false;
            this.templateGroups.OptionsView.ShowHorzLines = false;
            this.templateGroups.OptionsView.ShowIndicator = false;
            this.templateGroups.OptionsView.ShowRoot = false;
            this.templateGroups.OptionsView.ShowVertLines = false;
            this.templateGroups.Size = new System.Drawing.Size(191, 537);
            this.templateGroups.TabIndex = 1;
            this.templateGroups.FocusedNodeChanged += new DevExpress.ZenmeRix.Controls.XtraTreeList.FocusedNodeChangedEventHandler(this.templateGroups_FocusedNodeChanged);
            this.templateGroups.CustomDrawNodeCell += new DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeCellEventHandler(this.templateGroups_CustomDrawNodeCell);
            // 
            // firstColumn
            // 
            this.firstColumn.Caption = "firstColumn";
            this.firstColumn.FieldName = "firstColumn";
            this.firstColumn.MinWidth = 33;
            this.firstColumn.Name = "firstColumn";
            this.firstColumn.Visible = true;
            this.firstColumn.VisibleIndex = 0;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.btnAddGroup);
            this.flowLayoutPanel1.Controls.Add(this.btnAddItem);
            this.flowLayoutPanel1.Controls.Add(this.btnRemoveGroup);
            this.flowLayoutPanel1.Controls.Add(this.btnUp);
            this.flowLayoutPanel1.Controls.Add(this.btnDown);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(191, 37);
            this.flowLayoutPanel1.TabIndex = 0;
            // 
            // btnAddGroup
            // 
            this.btnAddGroup.AllowFocus = false;
            this.btnAddGroup.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.btnAddGroup.Appearance.Options.UseBackColor = true;
            this.btnAddGroup.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.btnAddGroup.ImageIndex = 140;
            this.btnAddGroup.ImageList = this.Images16x16;
            this.btnAddGroup.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter;
            this.btnAddGroup.Location = new System.Drawing.Point(3, 4);
            this.btnAddGroup.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btnAddGroup.Name = "btnAddGroup";
            this.btnAddGroup.Size = new System.Drawing.Size(28, 30);
            this.btnAddGroup.TabIndex = 103;
            this.btnAddGroup.ToolTip = "Add New Group";
            this.btnAddGroup.Click += new System.EventHandler(this.btnAddGroup_Click);
            // 
            // btnAddItem
            // 
            this.btnAddItem.AllowFocus = false;
            this.btnAddItem.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.btnAddItem.Appearance.Options.UseBackColor = true;
            this.btnAddItem.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.btnAddItem.ImageIndex = 146;
            this.btnAddItem.ImageList = this.Images16x16;
            this.btnAddItem.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter;
            this.btnAddItem.Location = new System.Drawing.Point(37, 4);
            this.btnAddItem.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btnAddItem.Name = "btnAddItem";
            this.btnAddItem.Size = new System.Drawing.Size(28, 30);
            this.btnAddItem.TabIndex = 104;
            this.btnAddItem.ToolTip = "Add Item";
            this.btnAddItem.Click += new System.EventHandler(this.btnAddItem_Click);
            // 
            // btnRemoveGroup
            // 
            this.btnRemoveGroup.AllowFocus = false;
            this.btnRemoveGroup.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.btnRemoveGroup.Appearance.Options.UseBackColor = true;
            this.btnRemoveGroup.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.btnRemoveGroup.ImageIndex = 242;
            this.btnRemoveGroup.ImageList = this.Images16x16;
            this.btnRemoveGroup.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter;
            this.btnRemoveGroup.Location = new System.Drawing.Point(71, 4);
            this.btnRemoveGroup.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btnRemoveGroup.Name = "btnRemoveGroup";
            this.btnRemoveGroup.Size = new System.Drawing.Size(28, 30);
            this.btnRemoveGroup.TabIndex = 102;
            this.btnRemoveGroup.ToolTip = "Remove focused Item or Action Group";
            this.btnRemoveGroup.Click += new System.EventHandler(this.btnRemoveGroup_Click);
            // 
            // btnUp
            // 
            this.btnUp.AllowFocus = false;
            this.btnUp.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.btnUp.Appearance.Options.UseBackColor = true;
            this.btnUp.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.btnUp.ImageIndex = 13;
            this.btnUp.ImageList = this.Images16x16;
            this.btnUp.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter;
            this.btnUp.Location = new System.Drawing.Point(105, 4);
            this.btnUp.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btnUp.Name = "btnUp";
            this.btnUp.Size = new System.Drawing.Size(28, 30);
            this.btnUp.TabIndex = 100;
            this.btnUp.ToolTip = "Move Up";
            this.btnUp.Click += new System.EventHandler(this.btnUp_Click);
            // 
            // btnDown
            // 
            this.btnDown.AllowFocus = false;
            this.btnDown.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.btnDown.Appearance.Options.UseBackColor = true;
            this.btnDown.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.btnDown.ImageIndex = 14;
            this.btnDown.ImageList = this.Images16x16;
            this.btnDown.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter;
            this.btnDown.Location = new System.Drawing.Point(139, 4);
            this.btnDown.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btnDown.Name = "btnDown";
            this.btnDown.Size = new System.Drawing.Size(28, 30);
            this.btnDown.TabIndex = 101;
            this.btnDown.ToolTip = "Move Down";
            this.btnDown.Click += new System.EventHandler(this.btnDown_Click);
            // 
            // TemplatesCategoriesGroup
            // 
            this.TemplatesCategoriesGroup.Controls.Add(this.groupControl4);
            this.TemplatesCategoriesGroup.Controls.Add(this.groupControl3);
            this.TemplatesCategoriesGroup.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TemplatesCategoriesGroup.Location = new System.Drawing.Point(0, 0);
            this.TemplatesCategoriesGroup.Name = "TemplatesCategoriesGroup";
            this.TemplatesCategoriesGroup.Size = new System.Drawing.Size(403, 574);
            this.TemplatesCategoriesGroup.TabIndex = 0;
            this.TemplatesCategoriesGroup.Text = "Gategory:";
            // 
            // OptTemplateCategories
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.Controls.Add(this.groupControl5);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "OptTemplateCategories";
            this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptTemplateCategories_CommitChanges);
            this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptTemplateCategories_PreparePage);
            this.CancelChanges += new DevExpress.CodeRush.Core.OptionsPage.CancelChangesEventHandler(this.OptTemplateCategories_CancelChanges);
            this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptTemplateCategories_RestoreDefaults);
            this.LanguageChange += new DevExpress.CodeRush.Core.OptionsPage.LanguageChangeEventHandler(this.OptTemplateCategories_LanguageChange);
            ((System.ComponentModel.ISupportInitialize)(this.TemplateItemsGroup)).EndInit();
            this.TemplateItemsGroup.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.templatesList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            this.panelControl1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.templateDescription.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.templateName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl3)).EndInit();
            this.groupControl3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.GroupName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl4)).EndInit();
            this.groupControl4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.groupControl5)).EndInit();
            this.groupControl5.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.templateGroups)).EndInit();
            this.flowLayoutPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TemplatesCategoriesGroup)).EndInit();
            this.TemplatesCategoriesGroup.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

		}

        #endregion
        public static DevExpress.CodeRush.Core.DecoupledStorage Storage
        {
            get
            {
                return DevExpress.CodeRush.Core.CodeRush.Options.GetStorage(GetCategory(), GetPageName());
            }
        }

        public override String Category
        {
            get
            {
                return GetCategory();
            }
        }

        public override String PageName
        {
            get
            {
                return GetPageName();
            }
        }

        public static String FullPath
        {
            get
            {
                return GetCategory() + @"\" + GetPageName();
            }
        }

        public static void Show()
        {
            DevExpress.CodeRush.Core.CodeRush.Command.Execute("Options", FullPath);
        }

        private GroupControl TemplateItemsGroup;
        private CRWindowBrowser previewBrowser;
        private GroupControl groupControl5;
        private SplitContainerControl splitContainer1;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private SimpleButton btnAddGroup;
        private SimpleButton btnAddItem;
        private SimpleButton btnRemoveGroup;
        private SimpleButton btnUp;
        private SimpleButton btnDown;
        private GroupControl TemplatesCategoriesGroup;
        private TreeList templateGroups;        
        private GroupControl groupControl4;
        private PanelControl panelControl1;
        private TextEdit templateName;
        private TreeList templatesList;
        private TextEdit templateDescription;
        private LabelControl labelControl2;
        private LabelControl labelControl1;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn templateColumn;
        private System.Windows.Forms.ImageList SelectImages;

        private LabelControl labelControl3;
        private TextEdit GroupName;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn firstColumn;
        private GroupControl groupControl3;
    }
}
