/*
 * Presents an options page that edits two sets of settings. One is a FeatureEngineOptions model
 * bound to radio buttons and a checkbox. The other is a per-feature table shown as a tree grouped
 * by scope. The constructor loads both, and PreparePage and HandleOptionsChanged reload them
 * through Reload. CommitChanges copies the controls back into the model and saves the model and
 * the feature table to the page's storage. Clicking a state image cycles one feature, or every
 * feature under a scope node, through None, Enabled and Disabled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.UserControls;

using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;

namespace ObmeLin
{
    /// <summary>
    /// Options page whose category, page name, storage and dialog path all come from GetCategory
    /// and GetPageName, so changing either changes where its settings are stored.
    /// </summary>
    [UserLevel(UserLevel.NewUser)]
    public class OptFeatureEngine : OptionsPage
    {
        /// <summary>
        /// Model for the conflict-shortcut mode, feature execution mode and popup flag; loaded in
        /// the constructor, refreshed by Reload and written by CommitChanges.
        /// </summary>
        private FeatureEngineOptions _Options;
        /// <summary>
        /// Per-feature settings; leaf nodes hold these same objects in Tag, so state clicks edit
        /// this table directly and CommitChanges saves those edits. Each LoadFeaturesSettings call
        /// replaces it with a new table.
        /// </summary>
        private FeatureSettingsTable _FeaturesSettings;

        protected override void Initialize()
        {
            base.Initialize();
        }

        public static string GetCategory()
        {
            return "Core";
        }

        public static string GetPageName()
        {
            return "Features";
        }

        public static DecoupledStorage Storage
        {
            // A storage object is requested from CodeRush.Options on every access rather than
            // cached.
            get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); }
        }

        public override string Category
        {
            get { return GetCategory(); }
        }

        public override string PageName
        {
            get { return GetPageName(); }
        }

        public static string FullPath
        {
            // Backslash-joined path, Core\Features, which Show passes to the Options command to
            // open this page.
            get { return GetCategory() + @"\" + GetPageName(); }
        }

        #region ShowOptions
        public static void Show()
        {
            CodeRush.Command.Execute("Options", FullPath);
        }
        #endregion

        #region Methods: Controls Interaction
        /// <summary>
        /// Save appropriate values to options model
        /// </summary>
        private void SetOptions(FeatureEngineOptions options)
        {
            // A null model gets nothing written; if neither radio of a pair is checked, that mode
            // keeps its previous value.
            if (options == null)
            {
                return;
            }
            if (this.rbtnVSShortcut.Checked)
            {
                options.ConflictShortcutMode = ConflictShortcutsMode.VSShortcuts;
            }
            else if (this.rbtnDXShortcut.Checked)
            {
                options.ConflictShortcutMode = ConflictShortcutsMode.DXShortcuts;
            }
            if (this.rbtnTemplatesApply.Checked)
            {
                options.FeaturesMode = FeaturesMode.AllowExecuting;
            }
            else if (this.rbtnTemplatesNotApply.Checked)
            {
                options.FeaturesMode = FeaturesMode.PreventExecuting;
            }

            options.ShowWindow = this.cbShowWindow.Checked;
        }

        /// <summary>
        /// Apply options from model to conrtrols
        /// </summary>
        private void SetControls(FeatureEngineOptions options)
        {
            if (options == null)
            {
                return;
            }

            // Each radio is set from an equality test, so a mode matching neither value leaves
            // both radios of that pair unchecked.
            this.rbtnVSShortcut.Checked = options.ConflictShortcutMode == ConflictShortcutsMode.VSShortcuts;
            this.rbtnDXShortcut.Checked = options.ConflictShortcutMode == ConflictShortcutsMode.DXShortcuts;

            this.rbtnTemplatesApply.Checked = options.FeaturesMode == FeaturesMode.AllowExecuting;
            this.rbtnTemplatesNotApply.Checked = options.FeaturesMode == FeaturesMode.PreventExecuting;

            this.cbShowWindow.Checked = options.ShowWindow;
        }

        private void LoadFeaturesSettings()
        {
            // A fresh table is read from the static Storage, dropping any unsaved state clicks
            // made on the previous table.
            _FeaturesSettings = new FeatureSettingsTable();
            _FeaturesSettings.Load(Storage);

            this.tlFeatures.ClearNodes();

            // Maps each FeatureScope to its top-level node so all features of one scope share one
            // parent; the scope node is created the first time that scope appears.
            Dictionary<string, TreeListNode> dictFeatureScopes = new Dictionary<string, TreeListNode>();

            // Tree updates are batched; EndUnboundLoad sits in finally so the tree leaves batch
            // mode even if loading throws.
            this.tlFeatures.BeginUnboundLoad();
            try
            {
                foreach (FeatureSettings fs in _FeaturesSettings.Values)
                {
                    FeatureSettings item = fs as FeatureSettings;
                    // Features not meant for this page get no node, so they are saved unchanged
                    // but never edited here.
                    if (item == null || !item.ShowInFeatureOptions)
                    {
                        continue;
                    }

                    string itemScope = item.FeatureScope;
                    TreeListNode scopeNode = null;
                    if (!dictFeatureScopes.ContainsKey(itemScope))
                    {
                        scopeNode = this.tlFeatures.AppendNode(new object[] { itemScope }, null);
                        dictFeatureScopes.Add(itemScope, scopeNode);
                    }
                    else
                    {
                        scopeNode = dictFeatureScopes[itemScope];
                    }
                    // The Tag links a leaf to its settings; GetStateImage and StateImageClick tell
                    // leaves from scope nodes by whether Tag is a FeatureSettings.
                    this.tlFeatures.AppendNode(new object[] { item.Name, item.Description }, scopeNode).Tag = item;
                }
            }
            finally
            {
                this.tlFeatures.EndUnboundLoad();
                this.tlFeatures.ExpandAll();
                this.tlFeatures.BestFitColumns();
                this.tlcName.SortOrder = System.Windows.Forms.SortOrder.Ascending;
            }
        }

        private FeatureSettingsTable FeaturesSettings
        {
            get
            {
                // The constructor normally fills the field already, so this loads only when it is
                // still null.
                if (_FeaturesSettings == null)
                {
                    LoadFeaturesSettings();
                }
                return _FeaturesSettings;
            }
        }

        /// <summary>
        /// Get imge index for given feaure status (for tlFeatures.StateImage)
        /// </summary>
        private int GetStateImageIndex(FeatureSettings settings)
        {
            // 166 is the icon the legend labels as showing the Feature window and applying the
            // default action; it is returned for null settings and any state other than Enabled
            // (165) or Disabled (167).
            int index = 166;
            if (settings == null)
            {
                return index;
            }

            switch (settings.State)
            {
                case FeatureState.Enabled:
                    index = 165;
                    break;
                case FeatureState.Disabled:
                    index = 167;
                    break;
            }

            return index;
        }

        private int GetStateImageIndex(TreeListNode node)
        {
            // Scope-node icon summarised from the children: -1 when there are none; children whose
            // Tag is not FeatureSettings are skipped.
            int index = -1;
            if (node == null || node.Nodes == null || node.Nodes.Count == 0)
            {
                return index;
            }

            bool hasDefault = false;
            bool hasDisabled = false;
            bool hasNone = false;
            foreach (TreeListNode innerNode in node.Nodes)
            {
                FeatureSettings fs = innerNode.Tag as FeatureSettings;
                if (fs == null)
                {
                    continue;
                }

                if (fs.State == FeatureState.Disabled)
                {
                    hasDisabled = true;
                }
                else if (fs.State == FeatureState.Enabled)
                {
                    hasDefault = true;
                }
                else if (fs.State == FeatureState.None)
                {
                    hasNone = true;
                }

                // Once all three states are seen the result can only be mixed, so the scan stops
                // early.
                if (hasDefault & hasDisabled & hasNone)
                {
                    break;
                }
            }

            // Any two distinct states give 168, the legend's mixed icon; for example children
            // Enabled, Enabled, None set hasDefault and hasNone, giving 168. A single state gives
            // 165 for Enabled, 167 for Disabled, otherwise 166, also when no child carried
            // settings.
            if ((hasDefault & hasDisabled) || (hasDefault & hasNone) || (hasDisabled & hasNone))
            {
                return 168;
            }
            if (hasDefault)
            {
                return 165;
            }
            if (hasDisabled)
            {
                return 167;
            }

            return 166;
        }

        private void ChangeStateForNodes(TreeListNode node)
        {
            if (node == null || node.Nodes == null || node.Nodes.Count == 0)
            {
                return;
            }

            // Steps the scope node's index from 0 to 1 to 2 and back to 0, with 3 also going to 0;
            // GetStateByImageIndex then maps 1 to Enabled, 2 to Disabled and 0 to None.
            int curIndex = node.StateImageIndex;
            switch (curIndex)
            {
                case 3:
                case 2:
                    curIndex = 0;
                    break;
                default:
                    curIndex++;
                    break;
            }
            node.StateImageIndex = curIndex;

            FeatureState curState = GetStateByImageIndex(curIndex);
            // Every child with settings gets the same state and index, so one click on a scope
            // node overwrites differing child states.
            foreach (TreeListNode innerNode in node.Nodes)
            {
                FeatureSettings fs = innerNode.Tag as FeatureSettings;
                if (fs == null)
                {
                    continue;
                }
                fs.State = curState;
                innerNode.StateImageIndex = curIndex;
            }
        }

        /// <summary>
        /// Used by ChangeStateForNodes; any index other than 1 or 2 means None.
        /// </summary>
        private FeatureState GetStateByImageIndex(int index)
        {
            switch (index)
            {
                case 1:
                    return FeatureState.Enabled;
                case 2:
                    return FeatureState.Disabled;
                default:
                    return FeatureState.None;
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Reload visual components from options
        /// </summary>
        /// <param name="storage">Storage from which options should be loaded</param>
        private void Reload(DecoupledStorage storage)
        {
            // Options come from the supplied storage, while LoadFeaturesSettings always reads the
            // page's own Storage.
            _Options.Load(storage);
            SetControls(_Options);
            this.LoadFeaturesSettings();
        }

        protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
        {
            Reload(ea.Storage);
        }

        private void OptFeatureEngine_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            Reload(ea.Storage);
        }

        private void OptFeatureEngine_CommitChanges(object sender, CommitChangesEventArgs ea)
        {
            // Controls are copied into the model first, so the save holds the current radio and
            // checkbox state.
            SetOptions(_Options);
            _Options.Save(Storage);

            // Going through the property loads the table first if the field is still null.
            FeaturesSettings.Save(Storage);
        }

        private void OptFeatureEngine_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            // Only the model and its controls are reset; feature states in the tree keep their
            // current values.
            _Options.SetDefault();
            SetControls(_Options);
        }

        private void cbShowWindow_CheckedChanged(object sender, EventArgs e)
        {
        }
        #endregion

        #region TreeList Event Handlers
        private void tlFeatures_GetStateImage(object sender, GetStateImageEventArgs e)
        {
            // Leaf nodes take their icon from their own state; scope nodes take the summary of
            // their children.
            FeatureSettings fs = e.Node.Tag as FeatureSettings;
            if (fs != null)
            {
                e.NodeImageIndex = GetStateImageIndex(fs);
            }
            else
            {
                e.NodeImageIndex = GetStateImageIndex(e.Node);
            }
        }

        private void tlFeatures_StateImageClick(object sender, NodeClickEventArgs e)
        {
            FeatureSettings fs = e.Node.Tag as FeatureSettings;
            if (fs == null)
            {
                this.ChangeStateForNodes(e.Node);
                return;
            }

            // Cycles None, Enabled, Disabled and back to None; any other state value also goes to
            // None.
            if (fs.State == FeatureState.None)
            {
                fs.State = FeatureState.Enabled;
            }
            else if (fs.State == FeatureState.Enabled)
            {
                fs.State = FeatureState.Disabled;
            }
            else
            {
                fs.State = FeatureState.None;
            }

            e.Node.StateImageIndex = GetStateImageIndex(fs);
        }

        private void tlFeatures_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
        {
            // Only a scope node's Name cell gets a horizontal gradient from the tree's selection
            // color to the cell's back color; other cells set Handled to false so the tree paints
            // them.
            if (!(e.Node.Tag is FeatureSettings) && e.Column == tlcName)
            {
                using (LinearGradientBrush brush = new LinearGradientBrush(e.Bounds, TreeListNodeUtils.GetSelectionColor(tlFeatures),
                    e.Appearance.BackColor, 0f))
                {
                    e.Graphics.FillRectangle(brush, e.Bounds);
                }
            }
            else
            {
                e.Handled = false;
            }
        }
        #endregion

        #region Designer Stuff
        public OptFeatureEngine()
        {
            // Controls must exist before LoadFeaturesSettings fills tlFeatures.
            InitializeComponent();
            _Options = FeatureEngineOptions.Load();
            this.LoadFeaturesSettings();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each pair of radio-style check edits shares a RadioGroupIndex, 1 for shortcuts and 2 for
        /// features, so only one of a pair is checked. The tree takes its state images from
        /// Images16x16 and wires the three tree handlers. The legend labels show images 166, 165,
        /// 167 and 168 beside their meanings.
        /// </summary>
        private void InitializeComponent()
        {
            this.rbtnVSShortcut = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.label1 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.rbtnDXShortcut = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.rbtnTemplatesNotApply = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.label2 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.rbtnTemplatesApply = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.cbShowWindow = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.tlFeatures = new DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList();
            this.tlcName = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            this.tlcDecription = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            this.legendPanel = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
            this.labelControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.labelControl2 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.labelControl3 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.labelControl4 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbtnVSShortcut.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbtnDXShortcut.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbtnTemplatesNotApply.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbtnTemplatesApply.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbShowWindow.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tlFeatures)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.legendPanel)).BeginInit();
            this.legendPanel.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // rbtnVSShortcut
            // 
            this.rbtnVSShortcut.Location = new System.Drawing.Point(11, 63);
            this.rbtnVSShortcut.Margin = new System.Windows.Forms.Padding(11, 3, 3, 3);
            this.rbtnVSShortcut.Name = "rbtnVSShortcut";
            this.rbtnVSShortcut.Properties.Caption = "Default to Visual Studio shortcuts";
            this.rbtnVSShortcut.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.rbtnVSShortcut.Properties.RadioGroupIndex = 1;
            this.rbtnVSShortcut.Size = new System.Drawing.Size(181, 18);
            this.rbtnVSShortcut.TabIndex = 1;
            this.rbtnVSShortcut.TabStop = false;
            // 
            // label1
            // 
            this.label1.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label1.Location = new System.Drawing.Point(3, 23);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(186, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "When conflicting shortcuts exist:";
            // 
            // rbtnDXShortcut
            // 
            this.rbtnDXShortcut.Location = new System.Drawing.Point(11, 39);
            this.rbtnDXShortcut.Margin = new System.Windows.Forms.Padding(11, 3, 3, 3);
            this.rbtnDXShortcut.Name = "rbtnDXShortcut";
            this.rbtnDXShortcut.Properties.Caption = "Default to ZenmeRix shortcuts";
            this.rbtnDXShortcut.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.rbtnDXShortcut.Properties.RadioGroupIndex = 1;
            this.rbtnDXShortcut.Size = new System.Drawing.Size(157, 18);
            this.rbtnDXShortcut.TabIndex = 0;
            this.rbtnDXShortcut.TabStop = false;
            // 
            // rbtnTemplatesNotApply
            // 
            this.rbtnTemplatesNotApply.Location = new System.Drawing.Point(11, 128);
            this.rbtnTemplatesNotApply.Margin = new System.Windows.Forms.Padding(11, 3, 3, 3);
            this.rbtnTemplatesNotApply.Name = "rbtnTemplatesNotApply";
            this.rbtnTemplatesNotApply.Properties.Caption = "Prevent execution";
            this.rbtnTemplatesNotApply.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.rbtnTemplatesNotApply.Properties.RadioGroupIndex = 2;
            this.rbtnTemplatesNotApply.Size = new System.Drawing.Size(111, 18);
            this.rbtnTemplatesNotApply.TabIndex = 5;
            this.rbtnTemplatesNotApply.TabStop = false;
            // 
            // label2
            // 
            this.label2.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label2.Location = new System.Drawing.Point(3, 88);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(185, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "When feature is being executed:";
            // 
            // rbtnTemplatesApply
            // 
            this.rbtnTemplatesApply.Location = new System.Drawing.Point(11, 104);
            this.rbtnTemplatesApply.Margin = new System.Windows.Forms.Padding(11, 3, 3, 3);
            this.rbtnTemplatesApply.Name = "rbtnTemplatesApply";
            this.rbtnTemplatesApply.Properties.Caption = "Allow execution";
            this.rbtnTemplatesApply.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.rbtnTemplatesApply.Properties.RadioGroupIndex = 2;
            this.rbtnTemplatesApply.Size = new System.Drawing.Size(99, 18);
            this.rbtnTemplatesApply.TabIndex = 4;
            this.rbtnTemplatesApply.TabStop = false;
            // 
            // cbShowWindow
            // 
            this.cbShowWindow.Location = new System.Drawing.Point(1, 3);
            this.cbShowWindow.Name = "cbShowWindow";
            this.cbShowWindow.Properties.Caption = "Enable \'What happened\' popup";
            this.cbShowWindow.Size = new System.Drawing.Size(210, 18);
            this.cbShowWindow.TabIndex = 0;
            this.cbShowWindow.CheckedChanged += new System.EventHandler(this.cbShowWindow_CheckedChanged);
            // 
            // tlFeatures
            // 
            this.tlFeatures.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tlFeatures.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] {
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
            this.tlFeatures.Size = new System.Drawing.Size(694, 477);
            this.tlFeatures.StateImageList = this.Images16x16;
            this.tlFeatures.TabIndex = 5;
            this.tlFeatures.GetStateImage += new DevExpress.ZenmeRix.Controls.XtraTreeList.GetStateImageEventHandler(this.tlFeatures_GetStateImage);
            this.tlFeatures.StateImageClick += new DevExpress.ZenmeRix.Controls.XtraTreeList.NodeClickEventHandler(this.tlFeatures_StateImageClick);
            this.tlFeatures.CustomDrawNodeCell += new DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeCellEventHandler(this.tlFeatures_CustomDrawNodeCell);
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
            // legendPanel
            // 
            this.legendPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.legendPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.legendPanel.Controls.Add(this.labelControl1);
            this.legendPanel.Controls.Add(this.labelControl2);
            this.legendPanel.Controls.Add(this.labelControl3);
            this.legendPanel.Controls.Add(this.labelControl4);
            this.legendPanel.Location = new System.Drawing.Point(0, 477);
            this.legendPanel.Margin = new System.Windows.Forms.Padding(0);
            this.legendPanel.Name = "legendPanel";
            this.legendPanel.Size = new System.Drawing.Size(694, 26);
            this.legendPanel.TabIndex = 6;
            // 
            // labelControl1
            // 
            this.labelControl1.Appearance.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelControl1.Appearance.ImageIndex = 166;
            this.labelControl1.Appearance.ImageList = this.Images16x16;
            this.labelControl1.ImageAlignToText = DevExpress.ZenmeRix.Controls.XtraEditors.ImageAlignToText.LeftCenter;
            this.labelControl1.Location = new System.Drawing.Point(10, 3);
            this.labelControl1.Margin = new System.Windows.Forms.Padding(10, 3, 0, 3);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(246, 20);
            this.labelControl1.TabIndex = 0;
            this.labelControl1.Text = "Show Feature window and apply default action";
            // 
            // labelControl2
            // 
            this.labelControl2.Appearance.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelControl2.Appearance.ImageIndex = 165;
            this.labelControl2.Appearance.ImageList = this.Images16x16;
            this.labelControl2.ImageAlignToText = DevExpress.ZenmeRix.Controls.XtraEditors.ImageAlignToText.LeftCenter;
            this.labelControl2.Location = new System.Drawing.Point(266, 3);
            this.labelControl2.Margin = new System.Windows.Forms.Padding(10, 3, 0, 3);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(94, 20);
            this.labelControl2.TabIndex = 1;
            this.labelControl2.Text = "Enable Feature";
            // 
            // labelControl3
            // 
            this.labelControl3.Appearance.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelControl3.Appearance.ImageIndex = 167;
            this.labelControl3.Appearance.ImageList = this.Images16x16;
            this.labelControl3.ImageAlignToText = DevExpress.ZenmeRix.Controls.XtraEditors.ImageAlignToText.LeftCenter;
            this.labelControl3.Location = new System.Drawing.Point(370, 3);
            this.labelControl3.Margin = new System.Windows.Forms.Padding(10, 3, 0, 3);
            this.labelControl3.Name = "labelControl3";
            this.labelControl3.Size = new System.Drawing.Size(96, 20);
            this.labelControl3.TabIndex = 2;
            this.labelControl3.Text = "Disable Feature";
            // 
            // labelControl4
            // 
            this.labelControl4.Appearance.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelControl4.Appearance.ImageIndex = 168;
            this.labelControl4.Appearance.ImageList = this.Images16x16;
            this.labelControl4.ImageAlignToText = DevExpress.ZenmeRix.Controls.XtraEditors.ImageAlignToText.LeftCenter;
            this.labelControl4.Location = new System.Drawing.Point(476, 3);
            this.labelControl4.Margin = new System.Windows.Forms.Padding(10, 3, 0, 3);
            this.labelControl4.Name = "labelControl4";
            this.labelControl4.Size = new System.Drawing.Size(133, 20);
            this.labelControl4.TabIndex = 3;
            this.labelControl4.Text = "Mixed (only for groups)";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.legendPanel, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.tlFeatures, 0, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(6, 156);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(3, 3, 6, 6);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(694, 503);
            this.tableLayoutPanel1.TabIndex = 7;
            // 
            // OptFeatureEngine
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.Controls.Add(this.rbtnTemplatesApply);
            this.Controls.Add(this.rbtnVSShortcut);
            this.Controls.Add(this.rbtnTemplatesNotApply);
            this.Controls.Add(this.rbtnDXShortcut);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.cbShowWindow);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "OptFeatureEngine";
            this.Size = new System.Drawing.Size(706, 665);
            this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptFeatureEngine_CommitChanges);
            this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptFeatureEngine_PreparePage);
            this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptFeatureEngine_RestoreDefaults);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbtnVSShortcut.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbtnDXShortcut.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbtnTemplatesNotApply.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbtnTemplatesApply.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbShowWindow.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tlFeatures)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.legendPanel)).EndInit();
            this.legendPanel.ResumeLayout(false);
            this.legendPanel.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private IContainer components;
        private CheckEdit rbtnVSShortcut;
        private LabelControl label1;
        private CheckEdit rbtnDXShortcut;
        private CheckEdit rbtnTemplatesNotApply;
        private LabelControl label2;
        private CheckEdit rbtnTemplatesApply;
        private CheckEdit cbShowWindow;
        private TreeList tlFeatures;
        private TreeListColumn tlcName;
        private TreeListColumn tlcDecription;
        private PanelControl legendPanel;
        private LabelControl labelControl1;
        private LabelControl labelControl2;
        private LabelControl labelControl3;
        private LabelControl labelControl4;
        private TableLayoutPanel tableLayoutPanel1;
        #endregion
    }
}
