/*
 * Provides the Confirm Changes options page: a check box for the global ShowDialog setting and a
 * tree list of per-feature modes for the current language. Reload runs on PreparePage and on
 * options-changed notifications; it reads ReplacementOptions into the check box and rebuilds
 * FeatureLanguages, which refills the tree. Clicking a node's state image cycles the Mode of the
 * FeatureSettings held in that node's Tag. CommitChanges clears the page storage and writes both
 * the options and the feature settings, while RestoreDefaults resets only the check box and leaves
 * feature modes as they are.
 */
using System.Windows.Forms;
using System.Collections.Generic;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using System.ComponentModel;

namespace CybeNia
{
    #region OptReplacement

    public class OptReplacement : OptionsPage
    {
        #region Members

        /// <summary>
        /// Null until the FeatureLanguages property or a Reload creates it; while it is null
        /// UpdateTreeList does nothing.
        /// </summary>
        private FeatureLanguages _FeatureLanguages;
        #endregion

        #region Construction
        private TableLayoutPanel tableLayoutPanel1;
        private TreeList tlFeatures;
        private TreeListColumn tlcName;
        private TreeListColumn tlcDecription;
        private DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl flowLayoutPanel1;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl5;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl6;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl7;
        private Panel panel1;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkEditShowConfiermWindow;

        public OptReplacement(IContainer container)
        {
            container.Add(this);
            InitializeComponent();
        }

        public OptReplacement()
        {
            InitializeComponent();
        }
        #endregion Construction

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private FeatureLanguages FeatureLanguages
        {
            get
            {
                if (_FeatureLanguages == null)
                    LoadFeatureSettings();
                return _FeatureLanguages;
            }
        }

        /// <summary>
        /// Each call replaces the previous collection, so modes changed by clicks on the old
        /// FeatureSettings objects and not yet committed are dropped, then the tree is rebuilt from
        /// the new collection.
        /// </summary>
        private void LoadFeatureSettings()
        {
            _FeatureLanguages = new FeatureLanguages();
            UpdateTreeList();
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tlFeatures = new DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList();
            this.tlcName = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            this.tlcDecription = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            this.flowLayoutPanel1 = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
            this.labelControl5 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.labelControl6 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.labelControl7 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.panel1 = new System.Windows.Forms.Panel();
            this.chkEditShowConfiermWindow = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tlFeatures)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.flowLayoutPanel1)).BeginInit();
            this.flowLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkEditShowConfiermWindow.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();

            //
            // tableLayoutPanel1
            //
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.tlFeatures, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel1, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 26);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(3, 3, 6, 6);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(812, 665);
            this.tableLayoutPanel1.TabIndex = 15;
            //
            // tlFeatures
            //
            this.tlFeatures.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                            | System.Windows.Forms.AnchorStyles.Left)
                            | System.Windows.Forms.AnchorStyles.Right));

            this.tlFeatures.Columns.AddRange(new TreeListColumn[] {
            this.tlcName,
            this.tlcDecription});
            this.tlFeatures.Location = new System.Drawing.Point(0, 0);
            this.tlFeatures.Margin = new System.Windows.Forms.Padding(0);
            this.tlFeatures.Name = "tlFeatures";
            this.tlFeatures.OptionsBehavior.Editable = false;
            this.tlFeatures.OptionsBehavior.ImmediateEditor = false;
            this.tlFeatures.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.tlFeatures.OptionsSelection.EnableAppearanceFocusedRow = false;
            this.tlFeatures.OptionsSelection.UseIndicatorForSelection = true;
            this.tlFeatures.OptionsView.AutoCalcPreviewLineCount = true;
            this.tlFeatures.OptionsView.ShowHorzLines = false;
            this.tlFeatures.OptionsView.ShowIndicator = false;
            this.tlFeatures.OptionsView.ShowPreview = true;
            this.tlFeatures.OptionsView.ShowVertLines = false;
            this.tlFeatures.Size = new System.Drawing.Size(812, 637);
            this.tlFeatures.StateImageList = this.Images16x16;
            this.tlFeatures.TabIndex = 1;
            this.tlFeatures.GetStateImage += new DevExpress.ZenmeRix.Controls.XtraTreeList.GetStateImageEventHandler(this.tlProviders_GetStateImage);
            this.tlFeatures.StateImageClick += new DevExpress.ZenmeRix.Controls.XtraTreeList.NodeClickEventHandler(this.tlProviders_StateImageClick);
            // 
            // tlcName
            // 
            this.tlcName.Caption = "Name";
            this.tlcName.FieldName = "Name";
            this.tlcName.MinWidth = 33;
            this.tlcName.Name = "tlcName";
            this.tlcName.Visible = true;
            this.tlcName.VisibleIndex = 0;
            // 
            // tlcDecription
            // 
            this.tlcDecription.Caption = "Description";
            this.tlcDecription.FieldName = "Description";
            this.tlcDecription.Name = "tlcDecription";
            this.tlcDecription.Visible = true;
            this.tlcDecription.VisibleIndex = 1;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.flowLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel1.Controls.Add(this.labelControl5);
            this.flowLayoutPanel1.Controls.Add(this.labelControl6);
            this.flowLayoutPanel1.Controls.Add(this.labelControl7);
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 637);
            this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(812, 28);
            this.flowLayoutPanel1.TabIndex = 2;
            // 
            // labelControl5
            // 
            this.labelControl5.Appearance.ImageIndex = 166;
            this.labelControl5.Appearance.ImageList = this.Images16x16;
            this.labelControl5.ImageAlignToText = DevExpress.ZenmeRix.Controls.XtraEditors.ImageAlignToText.RightTop;
            this.labelControl5.Location = new System.Drawing.Point(10, 3);
            this.labelControl5.Margin = new System.Windows.Forms.Padding(10, 3, 0, 3);
            this.labelControl5.Name = "labelControl5";
            this.labelControl5.Size = new System.Drawing.Size(121, 20);
            this.labelControl5.TabIndex = 2;
            this.labelControl5.Text = "Use default behavior";
            // 
            // labelControl6
            // 
            this.labelControl6.Appearance.ImageIndex = 165;
            this.labelControl6.Appearance.ImageList = this.Images16x16;
            this.labelControl6.ImageAlignToText = DevExpress.ZenmeRix.Controls.XtraEditors.ImageAlignToText.RightTop;
            this.labelControl6.Location = new System.Drawing.Point(141, 3);
            this.labelControl6.Margin = new System.Windows.Forms.Padding(10, 3, 0, 3);
            this.labelControl6.Name = "labelControl6";
            this.labelControl6.Size = new System.Drawing.Size(171, 20);
            this.labelControl6.TabIndex = 3;
            this.labelControl6.Text = "Show Confirm Changes window";
            // 
            // labelControl7
            // 
            this.labelControl7.Appearance.ImageIndex = 167;
            this.labelControl7.Appearance.ImageList = this.Images16x16;
            this.labelControl7.ImageAlignToText = DevExpress.ZenmeRix.Controls.XtraEditors.ImageAlignToText.RightTop;
            this.labelControl7.Location = new System.Drawing.Point(322, 3);
            this.labelControl7.Margin = new System.Windows.Forms.Padding(10, 3, 0, 3);
            this.labelControl7.Name = "labelControl7";
            this.labelControl7.Size = new System.Drawing.Size(189, 20);
            this.labelControl7.TabIndex = 4;
            this.labelControl7.Text = "Suppress Confirm Changes window";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.chkEditShowConfiermWindow);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(812, 26);
            this.panel1.TabIndex = 0;
            // 
            // chkEditShowConfiermWindow
            // 
            this.chkEditShowConfiermWindow.EditValue = true;
            this.chkEditShowConfiermWindow.Location = new System.Drawing.Point(3, 3);
            this.chkEditShowConfiermWindow.Name = "chkEditShowConfiermWindow";
            this.chkEditShowConfiermWindow.Properties.Caption = "Show \"Confirm Changes\" window when changes that need to be confirmed exist. (Use " +
                "the options below to override this option.)";
            this.chkEditShowConfiermWindow.Size = new System.Drawing.Size(806, 18);
            this.chkEditShowConfiermWindow.TabIndex = 0;
            // 
            // OptReplacement
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.panel1);
            this.Name = "OptReplacement";
            this.Size = new System.Drawing.Size(812, 691);
            this.Title = "Confirm Changes";
            this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptReplacement_CommitChanges);
            this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptReplacement_PreparePage);
            this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptReplacement_RestoreDefaults);
            this.LanguageChange += new DevExpress.CodeRush.Core.OptionsPage.LanguageChangeEventHandler(this.OptReplacement_LanguageChange);
            this.tableLayoutPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.tlFeatures)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.flowLayoutPanel1)).EndInit();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.chkEditShowConfiermWindow.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion Component Designer generated code

        /// <summary>
        /// Options are read and shown before the feature collection is rebuilt. The using block
        /// disposes the storage it was handed as soon as the options are loaded, so the caller must
        /// not use that object afterwards.
        /// </summary>
        private void Reload(DecoupledStorage decoupledStorage)
        {
            ReplacementOptions options = new ReplacementOptions();
            using (DecoupledStorage storage = decoupledStorage)
            {
                options.Load(storage);
            }
            TransferToControls(options);

            LoadFeatureSettings();
        }

        /// <summary>
        /// Settings changed elsewhere reload the page exactly as PreparePage does.
        /// </summary>
        protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
        {
            this.Reload(ea.Storage);
        }

        
        private void TransferToControls(ReplacementOptions options)
        {

            chkEditShowConfiermWindow.Checked = options.ShowDialog;
        }

        /// <summary>
        /// Only ShowDialog is taken from the controls; every other ReplacementOptions member keeps
        /// whatever the parameterless constructor gives it.
        /// </summary>
        private ReplacementOptions GetFromControls()
        {
            ReplacementOptions options = new ReplacementOptions();
            options.ShowDialog = chkEditShowConfiermWindow.Checked;
            return options;
        }

        private void UpdateTreeList()
        {
            if (_FeatureLanguages == null)
                return;

            // The tree is cleared before the unbound load starts, so a language with no features
            // leaves it empty.
            tlFeatures.ClearNodes();
            tlFeatures.BeginUnboundLoad();
            try
            {

                // A missing or empty entry for the current LanguageID returns from inside try, and
                // finally still ends the unbound load and applies the sort.
                FeaturesByLanguage langFeatures = _FeatureLanguages[LanguageID];
                if (langFeatures == null || langFeatures.Count == 0)
                    return;

                foreach (var featureParam in langFeatures.Values)
                {
                    // Values that are not FeatureSettings are skipped. Each kept node stores its
                    // settings object in Tag so the image and click handlers can reach its Mode.
                    FeatureSettings featureColl = featureParam as FeatureSettings;
                    if (featureColl != null)
                    {
                        TreeListNode node = tlFeatures.AppendNode(new object[] { featureColl.Name, featureColl.Description }, null);
                        node.Tag = featureColl;
                    }
                }

                
            }
            finally
            {
                tlFeatures.EndUnboundLoad();
                tlFeatures.ExpandAll();
                tlFeatures.BestFitColumns();
                // Sorting by name after loading makes node order independent of the collection's
                // enumeration order.
                tlcName.SortOrder = SortOrder.Ascending;
            }
        }

        #region Static

        public static DecoupledStorage Storage
        {
            get
            {
                // Every access calls GetStorage for the Editor\Code Modification category and the
                // page name; the caller owns the result and disposes it, as CommitChanges does
                // with using.
                return CodeRush.Options.GetStorage(GetCategory() + "\\Code Modification", GetPageName());
            }
        }

        public static string GetCategory()
        {
            return "Editor";
        }

        public override string Category
        {
            get
            {
                return GetCategory();
            }
        }

        public static string GetPageName()
        {
            return "Confirm Changes";
        }

        public override string PageName
        {
            get
            {
                return GetPageName();
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// A node without FeatureSettings in its Tag shows the UseDefault image.
        /// </summary>
        private void tlProviders_GetStateImage(object sender, GetStateImageEventArgs e)
        {
            FeatureSettings f = e.Node.Tag as FeatureSettings;
            if(f != null)
                e.NodeImageIndex = GetStateImageIndex(f.Mode);
            else
                e.NodeImageIndex = GetStateImageIndex(ConfirmChangesMode.UseDefault);
        }

        /// <summary>
        /// Maps a mode to the Images16x16 indices that the three legend labels also use: UseDefault
        /// 166, ShowCodePreview 165, DontShowCodePreview 167, and any other value 166.
        /// </summary>
        private int GetStateImageIndex(ConfirmChangesMode mode)
        {
            int returnValue = 166;
            switch (mode)
            {

                case ConfirmChangesMode.UseDefault:
                    returnValue = 166;
                    break;
                case ConfirmChangesMode.ShowCodePreview:
                    returnValue = 165;
                    break;
                case ConfirmChangesMode.DontShowCodePreview:
                    returnValue = 167;
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// Only nodes with child nodes change; their state image index steps through 0 to 2 and
        /// wraps, so 1 becomes 2 and 2 becomes 0.
        /// </summary>
        private void ChangeStateForNodes(TreeListNode node)
        {
            if (node == null)
                return;

            if (node.Nodes == null)
                return;

            if (node.Nodes.Count == 0)
                return;

            int stateImage = node.StateImageIndex;

            stateImage++;
            if (stateImage >= 3)
                stateImage = 0;

            node.StateImageIndex = stateImage;
        }

        /// <summary>
        /// Reads the same 0 to 2 range that ChangeStateForNodes cycles through.
        /// </summary>
        private ConfirmChangesMode GetModeByImageIndex(int index)
        {
            switch (index)
            {
                case 1:
                    return ConfirmChangesMode.ShowCodePreview;
                case 2:
                    return ConfirmChangesMode.DontShowCodePreview;
                default:
                    return ConfirmChangesMode.UseDefault;
            }
        }

        private void tlProviders_StateImageClick(object sender, NodeClickEventArgs e)
        {

            FeatureSettings feature = e.Node.Tag as FeatureSettings;
            if (feature == null)
            {
                ChangeStateForNodes(e.Node);
                return;
            }

            // Each click cycles UseDefault, ShowCodePreview, DontShowCodePreview and back to
            // UseDefault. The new mode exists only on the Tag object until CommitChanges saves it.
            if (feature.Mode == ConfirmChangesMode.UseDefault)
                feature.Mode = ConfirmChangesMode.ShowCodePreview;
            else if (feature.Mode == ConfirmChangesMode.ShowCodePreview)
                feature.Mode = ConfirmChangesMode.DontShowCodePreview;
            else
                feature.Mode = ConfirmChangesMode.UseDefault;
            e.Node.StateImageIndex = GetStateImageIndex(feature.Mode);
        }

        #endregion


        #region Changed Handlers

        private void OptReplacement_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {

            this.Reload(ea.Storage);

        }

        private void OptReplacement_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            TransferToControls(ReplacementOptions.Default);
        }

        private void OptReplacement_CommitChanges(object sender, CommitChangesEventArgs ea)
        {
            using (DecoupledStorage storage = OptReplacement.Storage)
            {
                // Clearing first removes keys that are no longer written, then the options and the
                // feature settings go into the same storage.
                storage.Clear();
                ReplacementOptions options = GetFromControls();

                options.Save(storage);
                // Uses the lazy property, so the collection and tree are built here if no Reload
                // has created them yet.
                FeatureLanguages.Save(storage);
            }
        }

        private void OptReplacement_LanguageChange(object sender, LanguageChangedEventArgs ea)
        {
            // Rebuilds the tree for the new language from the same collection, so modes clicked
            // under another language are kept until commit.
            UpdateTreeList();
        }
        #endregion Changed Handlers




    }

    #endregion

}
