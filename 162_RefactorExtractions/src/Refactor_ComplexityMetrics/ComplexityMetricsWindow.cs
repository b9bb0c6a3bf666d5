/*
 * Shows a tool window that, for the active document, lists namespaces and types as a tree on the
 * left with a type metric per node, and the members of the focused type on the right, each with a
 * metric value and a painted bar. Editor events, the Refresh button and window display lead to
 * LoadFromDocument, which rebuilds the tree through SetRootTreeNode and the recursive
 * FindComplexElements and then focuses a type node. Focusing a node runs AfterFocusNode, which
 * goes through SetMembers and CheckMember to AddMember and then LoadListBoxCore;
 * lstComplMembers_DrawItem paints each row. The check buttons, bound spin edits and metric combos
 * feed shared state: the two filter lists, the bounds and the selected metric providers, whose
 * indexes are stored in DecoupledStorage. The flags _IsLoadingMetrics, _IsLoadListBox, _OnLoad,
 * _OnActivated and _Enabled stop loads from nesting and hold refreshes back until the window is
 * shown or a caret move follows document activation.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.PlugInCore;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo;

namespace Refactor_ComplexityMetrics
{
    /// <summary>
    /// ShowWindow and HideWindow pass this Guid to CodeRush.ToolWindows through typeof(...).GUID,
    /// so changing it changes which registered window those calls open or close.
    /// </summary>
    [Guid("68f184c9-78e5-4752-b815-44ebecfd847f")]
    [Title("Metrics")]
    public class ComplexityMetricsWindow : ComplexityMetricsWindowBase
    {
        /// <summary>
        /// Value names inside the ComplexityMetricWindowPage storage section. SaveMemberMetric and
        /// SaveTypeMetric write the selected combo indexes under them, and LoadMetricIndexes reads
        /// them back.
        /// </summary>
        const string STR_MemberMetricIndex = "MemberMetricIndex";
        const string STR_TypeMetricIndex = "TypeMetricIndex";
        const string STR_ComplexityMetricWindowPage = "ComplexityMetricWindowPage";

        /// <summary>
        /// Created on first use by GetMetricStorage and reused after that.
        /// </summary>
        DecoupledStorage _ComplexityMetricWindowPage;

        /// <summary>
        /// Raises the editor notifications wired in InitializeComponent (document activation,
        /// extension change, parse completion and caret movement), which drive the tree and list
        /// refreshes.
        /// </summary>
        protected DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents events;
        protected System.Windows.Forms.Panel pnlToolbar;
        protected DevExpress.ZenmeRix.Controls.XtraEditors.CheckButton rbnSortByComplexity;
        protected DevExpress.ZenmeRix.Controls.XtraEditors.CheckButton rbnSortByName;
        protected DevExpress.ZenmeRix.Controls.XtraEditors.CheckButton rbnSortByLineNumber;
        protected System.Windows.Forms.Label label1;
        protected System.Windows.Forms.Label label2;
        private System.ComponentModel.IContainer components;
        protected CheckButton chkShowProperties;
        protected System.Windows.Forms.Label lblFilterMembers;
        protected CheckButton chkShowMethods;
        protected CheckButton chkShowEvents;
        protected System.Windows.Forms.Label lblFilterTypes;
        protected CheckButton chkShowClasses;
        protected CheckButton chkShowStructs;
        protected System.Windows.Forms.Label label3;
        protected System.Windows.Forms.Label label4;
        protected System.Windows.Forms.ToolTip ListHints2;
        protected DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit BottomMembersBound;
        protected DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit TopMembersBound;
        /// <summary>
        /// When checked, MemberInBounds rejects members whose member metric falls outside
        /// BottomMembersBound..TopMembersBound.
        /// </summary>
        protected DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit ChMemberBounds;
        /// <summary>
        /// Each node's Tag holds the LanguageElement it represents. RefreshSelectNodeMembers,
        /// ReloadMembersInLastTreeNode and RefreshTreeListIfNeeded read it back.
        /// </summary>
        protected SourceTreeMetricList TreeList;
        protected System.Windows.Forms.Splitter splTop;
        protected CheckButton chkShowModules;
        /// <summary>
        /// When checked, AddTreeNode drops type nodes whose type metric falls outside
        /// BottomTypesBound..TopTypesBound.
        /// </summary>
        protected DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit ChTypeBounds;
        protected DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn MetricValue;
        protected PopupMetricEdit PopupMembersEdit;
        protected DevExpress.ZenmeRix.Controls.XtraEditors.PopupContainerControl _PopupControlMembersEdit;
        protected DevExpress.ZenmeRix.Controls.XtraEditors.PopupContainerControl _PopupControlTypesEdit;
        protected PopupMetricEdit _PopupTypesEdit;
        protected System.Windows.Forms.Label label7;
        protected DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit BottomTypesBound;
        protected System.Windows.Forms.Label label5;
        protected DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit TopTypesBound;
        protected System.Windows.Forms.Label label6;
        protected System.Windows.Forms.Panel pnlLeft;
        protected DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxControl lstComplexMembers;
        protected DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit cmbMemberMetric;
        protected DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit cmbTypesMetric;
        protected System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel pnlBottomPanel;
        private DevExpress.ZenmeRix.Controls.XtraEditors.ButtonEdit btnBottomPanelMoreLess;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnRefresh;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkAutoRefresh;
        protected System.Windows.Forms.ToolTip ListHints1;
        protected DevExpress.ZenmeRix.Controls.XtraEditors.ButtonEdit _TopPanelMoreLess;
        /// <summary>
        /// Set by events_TextDocumentActivated and cleared by the next events_CaretMoved, which
        /// rebuilds the tree at that point. SetFocusedNode also reads it to force a member reload
        /// on the root node.
        /// </summary>
        bool _OnActivated;

        public ComplexityMetricsWindow()
        {
            // Must run first, because the three calls after it configure controls that
            // InitializeComponent creates.
            InitializeComponent();
            InitializeFilterElements();
            InitializeTreeList();
            InitializePopupMemberEdit();            
        }

        void InitializePopupMemberEdit()
        {
        }

        /// <summary>
        /// Turns column headers back on, overriding the designer's ShowColumns = false. The first
        /// column, if present, is captioned and locked against sorting, editing and moving.
        /// </summary>
        void InitializeTreeList()
        {
            TreeList.OptionsView.ShowColumns = true;
            TreeListColumn Column1 = TreeList.Columns[0];
            if (Column1 != null)
            {
                Column1.Caption = "Code Tree";
                Column1.OptionsColumn.AllowSort = false;
                Column1.OptionsColumn.AllowEdit = false;
                Column1.OptionsColumn.AllowMove = false;
                Column1.OptionsColumn.AllowMoveToCustomizationForm = false;
                Column1.OptionsColumn.ReadOnly = true;
            }
        }

        /// <summary>
        /// Gives each filter button the element types it hides; ChangeFilterList later toggles
        /// exactly these types in a filter list. The Properties button also registers both accessor
        /// kinds, because CheckProperty puts accessors, not properties, into the member list, and
        /// lstComplMembers_DrawItem checks the accessor's own type against _MemberFilterList.
        /// </summary>
        void InitializeFilterElements()
        {
            chkShowMethods.AddNoSupportedElementType(LanguageElementType.Method);
            chkShowMethods.DisplayName = "Methods";
            chkShowProperties.AddNoSupportedElementType(LanguageElementType.Property);
            chkShowProperties.DisplayName = "Properties";
            chkShowProperties.AddNoSupportedElementType(LanguageElementType.PropertyAccessorGet);
            chkShowProperties.AddNoSupportedElementType(LanguageElementType.PropertyAccessorSet);
            chkShowEvents.DisplayName = "Events";
            chkShowEvents.AddNoSupportedElementType(LanguageElementType.Event);
            chkShowClasses.AddNoSupportedElementType(LanguageElementType.Class);
            chkShowClasses.DisplayName = "Classes";
            chkShowStructs.AddNoSupportedElementType(LanguageElementType.Struct);
            chkShowStructs.DisplayName = "Structs";
            chkShowModules.AddNoSupportedElementType(LanguageElementType.Module);
            chkShowModules.DisplayName = "Modules";
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        public static EnvDTE.Window ShowWindow()
        {
            // Returns the EnvDTE window that CodeRush.ToolWindows.Show reports for this window's
            // Guid.
            return CodeRush.ToolWindows.Show(typeof(ComplexityMetricsWindow).GUID);
        }

        public static EnvDTE.Window HideWindow()
        {
            return CodeRush.ToolWindows.Hide(typeof(ComplexityMetricsWindow).GUID);
        }
                
        #region GUI

        /// <summary>
        /// Builds the designer layout: the Begin/Suspend calls at the top pair with the
        /// EndInit/ResumeLayout calls at the end. All four bound spin edits start disabled at 0,
        /// with a maximum of 100000 and whole-number input, which matches the 0/0 "no filter" state
        /// in InBounds. Every filter and sort button starts checked or grouped, and the bottom
        /// refresh panel starts hidden and disabled.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ComplexityMetricsWindow));
            this.events = new DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents(this.components);
            this.pnlToolbar = new System.Windows.Forms.Panel();
            this._PopupControlTypesEdit = new DevExpress.ZenmeRix.Controls.XtraEditors.PopupContainerControl();
            this.cmbTypesMetric = new DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit();
            this.label7 = new System.Windows.Forms.Label();
            this.BottomTypesBound = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
            this.label5 = new System.Windows.Forms.Label();
            this.TopTypesBound = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
            this.label6 = new System.Windows.Forms.Label();
            this.ChTypeBounds = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkShowStructs = new CheckButton();
            this.chkShowModules = new CheckButton();
            this.chkShowClasses = new CheckButton();
            this.lblFilterTypes = new System.Windows.Forms.Label();
            this._PopupControlMembersEdit = new DevExpress.ZenmeRix.Controls.XtraEditors.PopupContainerControl();
            this.cmbMemberMetric = new DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit();
            this.lblFilterMembers = new System.Windows.Forms.Label();
            this.rbnSortByComplexity = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckButton();
            this.ChMemberBounds = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.label2 = new System.Windows.Forms.Label();
            this.rbnSortByName = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckButton();
            this.BottomMembersBound = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
            this.label4 = new System.Windows.Forms.Label();
            this.rbnSortByLineNumber = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckButton();
            this.TopMembersBound = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.chkShowProperties = new CheckButton();
            this.chkShowMethods = new CheckButton();
            this.chkShowEvents = new CheckButton();
            this.lstComplexMembers = new DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxControl();
            this.PopupMembersEdit = new PopupMetricEdit();
            this._PopupTypesEdit = new PopupMetricEdit();
            this.ListHints2 = new System.Windows.Forms.ToolTip(this.components);
            this.TreeList = new SourceTreeMetricList();
            this.MetricValue = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            this.splTop = new System.Windows.Forms.Splitter();
            this.pnlLeft = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this._TopPanelMoreLess = new DevExpress.ZenmeRix.Controls.XtraEditors.ButtonEdit();
            this.pnlBottomPanel = new System.Windows.Forms.Panel();
            this.chkAutoRefresh = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.btnRefresh = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.btnBottomPanelMoreLess = new DevExpress.ZenmeRix.Controls.XtraEditors.ButtonEdit();
            this.ListHints1 = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.events)).BeginInit();
            this.pnlToolbar.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._PopupControlTypesEdit)).BeginInit();
            this._PopupControlTypesEdit.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cmbTypesMetric.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.BottomTypesBound.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TopTypesBound.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ChTypeBounds.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._PopupControlMembersEdit)).BeginInit();
            this._PopupControlMembersEdit.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cmbMemberMetric.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ChMemberBounds.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.BottomMembersBound.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TopMembersBound.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lstComplexMembers)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PopupMembersEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._PopupTypesEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TreeList)).BeginInit();
            this.pnlLeft.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._TopPanelMoreLess.Properties)).BeginInit();
            this.pnlBottomPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkAutoRefresh.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnBottomPanelMoreLess.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // events
            // 
            this.events.DocumentActivated += new DevExpress.CodeRush.Core.DocumentEventHandler(this.events_DocumentActivated);
            this.events.TextDocumentActivated += new DevExpress.CodeRush.Core.TextDocumentEventHandler(this.events_TextDocumentActivated);
            this.events.DocumentExtensionChanged += new DevExpress.CodeRush.Core.DocumentExtensionChangedHandler(this.events_DocumentExtensionChanged);
            this.events.AfterParse += new DevExpress.CodeRush.Core.AfterParseEventHandler(this.events_AfterParse);
            this.events.CaretMoved += new DevExpress.CodeRush.Core.CaretMovedEventHandler(this.events_CaretMoved);
            // 
            // pnlToolbar
            // 
            this.pnlToolbar.Controls.Add(this._PopupControlTypesEdit);
            this.pnlToolbar.Controls.Add(this._PopupControlMembersEdit);
            this.pnlToolbar.Controls.Add(this.lstComplexMembers);
            this.pnlToolbar.Controls.Add(this.PopupMembersEdit);
            this.pnlToolbar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlToolbar.Location = new System.Drawing.Point(310, 12);
            this.pnlToolbar.Name = "pnlToolbar";
            this.pnlToolbar.Size = new System.Drawing.Size(501, 560);
            this.pnlToolbar.TabIndex = 4;
            // 
            // _PopupControlTypesEdit
            // 
            this._PopupControlTypesEdit.Appearance.BackColor = System.Drawing.Color.Transparent;
            this._PopupControlTypesEdit.Appearance.Options.UseBackColor = true;
            this._PopupControlTypesEdit.Controls.Add(this.cmbTypesMetric);
            this._PopupControlTypesEdit.Controls.Add(this.label7);
            this._PopupControlTypesEdit.Controls.Add(this.BottomTypesBound);
            this._PopupControlTypesEdit.Controls.Add(this.label5);
            this._PopupControlTypesEdit.Controls.Add(this.TopTypesBound);
            this._PopupControlTypesEdit.Controls.Add(this.label6);
            this._PopupControlTypesEdit.Controls.Add(this.ChTypeBounds);
            this._PopupControlTypesEdit.Controls.Add(this.chkShowStructs);
            this._PopupControlTypesEdit.Controls.Add(this.chkShowModules);
            this._PopupControlTypesEdit.Controls.Add(this.chkShowClasses);
            this._PopupControlTypesEdit.Controls.Add(this.lblFilterTypes);
            this._PopupControlTypesEdit.Location = new System.Drawing.Point(29, 355);
            this._PopupControlTypesEdit.Name = "_PopupControlTypesEdit";
            this._PopupControlTypesEdit.Size = new System.Drawing.Size(379, 135);
            this._PopupControlTypesEdit.TabIndex = 11;
            // 
            // cmbTypesMetric
            // 
            this.cmbTypesMetric.Location = new System.Drawing.Point(54, 15);
            this.cmbTypesMetric.Name = "cmbTypesMetric";
            this.cmbTypesMetric.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
                new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cmbTypesMetric.Properties.TextEditStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cmbTypesMetric.Size = new System.Drawing.Size(150, 20);
            this.cmbTypesMetric.TabIndex = 26;
            this.cmbTypesMetric.SelectedIndexChanged += new System.EventHandler(this.cmbTypesMetric_SelectedIndexChanged);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(9, 18);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(40, 13);
            this.label7.TabIndex = 24;
            this.label7.Text = "Metric:";
            // 
            // BottomTypesBound
            // 
            this.BottomTypesBound.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.BottomTypesBound.Enabled = false;
            this.BottomTypesBound.Location = new System.Drawing.Point(75, 76);
            this.BottomTypesBound.Name = "BottomTypesBound";
            this.BottomTypesBound.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
                new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.BottomTypesBound.Properties.IsFloatValue = false;
            this.BottomTypesBound.Properties.Mask.EditMask = "N00";
            this.BottomTypesBound.Properties.MaxValue = new decimal(new int[] { 100000, 0, 0, 0 });
            this.BottomTypesBound.Size = new System.Drawing.Size(129, 20);
            this.BottomTypesBound.TabIndex = 23;
            this.BottomTypesBound.ValueChanged += new System.EventHandler(this.BottomTypesBound_ValueChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(9, 78);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(56, 13);
            this.label5.TabIndex = 21;
            this.label5.Text = "Min Value:";
            // 
            // TopTypesBound
            // 
            this.TopTypesBound.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.TopTypesBound.Enabled = false;
            this.TopTypesBound.Location = new System.Drawing.Point(75, 47);
            this.TopTypesBound.Name = "TopTypesBound";
            this.TopTypesBound.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
                new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.TopTypesBound.Properties.IsFloatValue = false;
            this.TopTypesBound.Properties.Mask.EditMask = "N00";
            this.TopTypesBound.Properties.MaxValue = new decimal(new int[] { 100000, 0, 0, 0 });
            this.TopTypesBound.Size = new System.Drawing.Size(129, 20);
            this.TopTypesBound.TabIndex = 22;
            this.TopTypesBound.ValueChanged += new System.EventHandler(this.TopTypesBound_ValueChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(9, 49);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(60, 13);
            this.label6.TabIndex = 20;
            this.label6.Text = "Max Value:";
            // 
            // ChTypeBounds
            // 
            this.ChTypeBounds.Location = new System.Drawing.Point(12, 103);
            this.ChTypeBounds.Name = "ChTypeBounds";
            this.ChTypeBounds.Properties.Caption = "Filtering";
            this.ChTypeBounds.Size = new System.Drawing.Size(64, 18);
            this.ChTypeBounds.TabIndex = 19;
            this.ListHints1.SetToolTip(this.ChTypeBounds, "Apply filter");
            this.ChTypeBounds.CheckedChanged += new System.EventHandler(this.ChTypeBounds_CheckedChanged);
            // 
            // chkShowStructs
            // 
            this.chkShowStructs.AllowFocus = false;
            this.chkShowStructs.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.chkShowStructs.Appearance.Options.UseBackColor = true;
            this.chkShowStructs.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.chkShowStructs.Checked = true;
            this.chkShowStructs.DisplayName = "";
            this.chkShowStructs.ImageIndex = 84;
            this.chkShowStructs.ImageList = this.Images16x16;
            this.chkShowStructs.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter;
            this.chkShowStructs.Location = new System.Drawing.Point(308, 9);
            this.chkShowStructs.Name = "chkShowStructs";
            this.chkShowStructs.Size = new System.Drawing.Size(30, 30);
            this.chkShowStructs.TabIndex = 9;
            this.ListHints1.SetToolTip(this.chkShowStructs, "Structs");
            this.chkShowStructs.CheckedChanged += new System.EventHandler(this.CheckButtonChanged);
            // 
            // chkShowModules
            // 
            this.chkShowModules.AllowFocus = false;
            this.chkShowModules.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.chkShowModules.Appearance.Options.UseBackColor = true;
            this.chkShowModules.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.chkShowModules.Checked = true;
            this.chkShowModules.DisplayName = "";
            this.chkShowModules.ImageIndex = 57;
            this.chkShowModules.ImageList = this.Images16x16;
            this.chkShowModules.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter;
            this.chkShowModules.Location = new System.Drawing.Point(339, 9);
            this.chkShowModules.Name = "chkShowModules";
            this.chkShowModules.Size = new System.Drawing.Size(30, 30);
            this.chkShowModules.TabIndex = 18;
            this.ListHints1.SetToolTip(this.chkShowModules, "Modules (VB only)");
            this.chkShowModules.CheckedChanged += new System.EventHandler(this.CheckButtonChanged);
            // 
            // chkShowClasses
            // 
            this.chkShowClasses.AllowFocus = false;
            this.chkShowClasses.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.chkShowClasses.Appearance.Options.UseBackColor = true;
            this.chkShowClasses.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.chkShowClasses.Checked = true;
            this.chkShowClasses.DisplayName = "";
            this.chkShowClasses.ImageIndex = 57;
            this.chkShowClasses.ImageList = this.Images16x16;
            this.chkShowClasses.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter;
            this.chkShowClasses.Location = new System.Drawing.Point(277, 9);
            this.chkShowClasses.Name = "chkShowClasses";
            this.chkShowClasses.Size = new System.Drawing.Size(30, 30);
            this.chkShowClasses.TabIndex = 7;
            this.ListHints1.SetToolTip(this.chkShowClasses, "Classes");
            this.chkShowClasses.CheckedChanged += new System.EventHandler(this.CheckButtonChanged);
            // 
            // lblFilterTypes
            // 
            this.lblFilterTypes.AutoSize = true;
            this.lblFilterTypes.Location = new System.Drawing.Point(210, 18);
            this.lblFilterTypes.Name = "lblFilterTypes";
            this.lblFilterTypes.Size = new System.Drawing.Size(62, 13);
            this.lblFilterTypes.TabIndex = 6;
            this.lblFilterTypes.Text = "Type Filter:";
            this.lblFilterTypes.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _PopupControlMembersEdit
            // 
            this._PopupControlMembersEdit.Controls.Add(this.cmbMemberMetric);
            this._PopupControlMembersEdit.Controls.Add(this.lblFilterMembers);
            this._PopupControlMembersEdit.Controls.Add(this.rbnSortByComplexity);
            this._PopupControlMembersEdit.Controls.Add(this.ChMemberBounds);
            this._PopupControlMembersEdit.Controls.Add(this.label2);
            this._PopupControlMembersEdit.Controls.Add(this.rbnSortByName);
            this._PopupControlMembersEdit.Controls.Add(this.BottomMembersBound);
            this._PopupControlMembersEdit.Controls.Add(this.label4);
            this._PopupControlMembersEdit.Controls.Add(this.rbnSortByLineNumber);
            this._PopupControlMembersEdit.Controls.Add(this.TopMembersBound);
            this._PopupControlMembersEdit.Controls.Add(this.label1);
            this._PopupControlMembersEdit.Controls.Add(this.label3);
            this._PopupControlMembersEdit.Controls.Add(this.chkShowProperties);
            this._PopupControlMembersEdit.Controls.Add(this.chkShowMethods);
            this._PopupControlMembersEdit.Controls.Add(this.chkShowEvents);
            this._PopupControlMembersEdit.Location = new System.Drawing.Point(29, 199);
            this._PopupControlMembersEdit.Name = "_PopupControlMembersEdit";
            this._PopupControlMembersEdit.Size = new System.Drawing.Size(432, 135);
            this._PopupControlMembersEdit.TabIndex = 8;
            // 
            // cmbMemberMetric
            // 
            this.cmbMemberMetric.Location = new System.Drawing.Point(67, 15);
            this.cmbMemberMetric.Name = "cmbMemberMetric";
            this.cmbMemberMetric.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
                new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cmbMemberMetric.Properties.TextEditStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cmbMemberMetric.Size = new System.Drawing.Size(152, 20);
            this.cmbMemberMetric.TabIndex = 18;
            this.cmbMemberMetric.SelectedIndexChanged += new System.EventHandler(this.cmbMetric_SelectedIndexChanged);
            // 
            // lblFilterMembers
            // 
            this.lblFilterMembers.AutoSize = true;
            this.lblFilterMembers.Location = new System.Drawing.Point(234, 49);
            this.lblFilterMembers.Name = "lblFilterMembers";
            this.lblFilterMembers.Size = new System.Drawing.Size(81, 13);
            this.lblFilterMembers.TabIndex = 0;
            this.lblFilterMembers.Text = "Members Filter:";
            this.lblFilterMembers.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // rbnSortByComplexity
            // 
            this.rbnSortByComplexity.AllowFocus = false;
            this.rbnSortByComplexity.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.rbnSortByComplexity.Appearance.Options.UseBackColor = true;
            this.rbnSortByComplexity.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.rbnSortByComplexity.Checked = true;
            this.rbnSortByComplexity.GroupIndex = 1;
            this.rbnSortByComplexity.ImageIndex = 329;
            this.rbnSortByComplexity.ImageList = this.Images16x16;
            this.rbnSortByComplexity.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter;
            this.rbnSortByComplexity.Location = new System.Drawing.Point(328, 12);
            this.rbnSortByComplexity.Name = "rbnSortByComplexity";
            this.rbnSortByComplexity.Size = new System.Drawing.Size(30, 30);
            this.rbnSortByComplexity.TabIndex = 1;
            this.ListHints2.SetToolTip(this.rbnSortByComplexity, "Complexity");
            this.rbnSortByComplexity.CheckedChanged += new System.EventHandler(this.SortOptionChanged);
            // 
            // ChMemberBounds
            // 
            this.ChMemberBounds.Location = new System.Drawing.Point(16, 103);
            this.ChMemberBounds.Name = "ChMemberBounds";
            this.ChMemberBounds.Properties.Caption = "Filtering";
            this.ChMemberBounds.Size = new System.Drawing.Size(64, 18);
            this.ChMemberBounds.TabIndex = 17;
            this.ListHints2.SetToolTip(this.ChMemberBounds, "Apply filter");
            this.ChMemberBounds.CheckedChanged += new System.EventHandler(this.chBounds_CheckedChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(13, 17);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(40, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Metric:";
            // 
            // rbnSortByName
            // 
            this.rbnSortByName.AllowFocus = false;
            this.rbnSortByName.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.rbnSortByName.Appearance.Options.UseBackColor = true;
            this.rbnSortByName.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.rbnSortByName.GroupIndex = 1;
            this.rbnSortByName.ImageIndex = 268;
            this.rbnSortByName.ImageList = this.Images16x16;
            this.rbnSortByName.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter;
            this.rbnSortByName.Location = new System.Drawing.Point(359, 12);
            this.rbnSortByName.Name = "rbnSortByName";
            this.rbnSortByName.Size = new System.Drawing.Size(30, 30);
            this.rbnSortByName.TabIndex = 2;
            this.rbnSortByName.TabStop = false;
            this.ListHints2.SetToolTip(this.rbnSortByName, "Name");
            this.rbnSortByName.CheckedChanged += new System.EventHandler(this.SortOptionChanged);
            // 
            // BottomMembersBound
            // 
            this.BottomMembersBound.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.BottomMembersBound.Enabled = false;
            this.BottomMembersBound.Location = new System.Drawing.Point(79, 71);
            this.BottomMembersBound.Name = "BottomMembersBound";
            this.BottomMembersBound.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
                new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.BottomMembersBound.Properties.IsFloatValue = false;
            this.BottomMembersBound.Properties.Mask.EditMask = "N00";
            this.BottomMembersBound.Properties.MaxValue = new decimal(new int[] { 100000, 0, 0, 0 });
            this.BottomMembersBound.Size = new System.Drawing.Size(140, 20);
            this.BottomMembersBound.TabIndex = 16;
            this.BottomMembersBound.ValueChanged += new System.EventHandler(this.BottomMemberBound_ValueChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(13, 75);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(56, 13);
            this.label4.TabIndex = 14;
            this.label4.Text = "Min Value:";
            // 
            // rbnSortByLineNumber
            // 
            this.rbnSortByLineNumber.AllowFocus = false;
            this.rbnSortByLineNumber.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.rbnSortByLineNumber.Appearance.Options.UseBackColor = true;
            this.rbnSortByLineNumber.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.rbnSortByLineNumber.GroupIndex = 1;
            this.rbnSortByLineNumber.ImageIndex = 330;
            this.rbnSortByLineNumber.ImageList = this.Images16x16;
            this.rbnSortByLineNumber.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter;
            this.rbnSortByLineNumber.Location = new System.Drawing.Point(390, 12);
            this.rbnSortByLineNumber.Name = "rbnSortByLineNumber";
            this.rbnSortByLineNumber.Size = new System.Drawing.Size(30, 30);
            this.rbnSortByLineNumber.TabIndex = 3;
            this.rbnSortByLineNumber.TabStop = false;
            this.ListHints2.SetToolTip(this.rbnSortByLineNumber, "Line number");
            this.rbnSortByLineNumber.CheckedChanged += new System.EventHandler(this.SortOptionChanged);
            // 
            // TopMembersBound
            // 
            this.TopMembersBound.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.TopMembersBound.Enabled = false;
            this.TopMembersBound.Location = new System.Drawing.Point(79, 45);
            this.TopMembersBound.Name = "TopMembersBound";
            this.TopMembersBound.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
                new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.TopMembersBound.Properties.IsFloatValue = false;
            this.TopMembersBound.Properties.Mask.EditMask = "N00";
            this.TopMembersBound.Properties.MaxValue = new decimal(new int[] { 100000, 0, 0, 0 });
            this.TopMembersBound.Size = new System.Drawing.Size(140, 20);
            this.TopMembersBound.TabIndex = 15;
            this.TopMembersBound.ValueChanged += new System.EventHandler(this.TopMemberBound_ValueChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(234, 18);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(92, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Sort members by:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(13, 47);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(60, 13);
            this.label3.TabIndex = 13;
            this.label3.Text = "Max Value:";
            // 
            // chkShowProperties
            // 
            this.chkShowProperties.AllowFocus = false;
            this.chkShowProperties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.chkShowProperties.Appearance.Options.UseBackColor = true;
            this.chkShowProperties.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.chkShowProperties.Checked = true;
            this.chkShowProperties.DisplayName = "";
            this.chkShowProperties.ImageIndex = 357;
            this.chkShowProperties.ImageList = this.Images16x16;
            this.chkShowProperties.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter;
            this.chkShowProperties.Location = new System.Drawing.Point(359, 43);
            this.chkShowProperties.Name = "chkShowProperties";
            this.chkShowProperties.Size = new System.Drawing.Size(30, 30);
            this.chkShowProperties.TabIndex = 2;
            this.ListHints2.SetToolTip(this.chkShowProperties, "Properties");
            this.chkShowProperties.CheckedChanged += new System.EventHandler(this.CheckMemberFilterButtonChanged);
            // 
            // chkShowMethods
            // 
            this.chkShowMethods.AllowFocus = false;
            this.chkShowMethods.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.chkShowMethods.Appearance.Options.UseBackColor = true;
            this.chkShowMethods.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.chkShowMethods.Checked = true;
            this.chkShowMethods.DisplayName = "";
            this.chkShowMethods.ImageIndex = 138;
            this.chkShowMethods.ImageList = this.Images16x16;
            this.chkShowMethods.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter;
            this.chkShowMethods.Location = new System.Drawing.Point(328, 43);
            this.chkShowMethods.Name = "chkShowMethods";
            this.chkShowMethods.Size = new System.Drawing.Size(30, 30);
            this.chkShowMethods.TabIndex = 1;
            this.ListHints2.SetToolTip(this.chkShowMethods, "Methods");
            this.chkShowMethods.CheckedChanged += new System.EventHandler(this.CheckMemberFilterButtonChanged);
            // 
            // chkShowEvents
            // 
            this.chkShowEvents.AllowFocus = false;
            this.chkShowEvents.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.chkShowEvents.Appearance.Options.UseBackColor = true;
            this.chkShowEvents.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.chkShowEvents.Checked = true;
            this.chkShowEvents.DisplayName = "";
            this.chkShowEvents.ImageIndex = 325;
            this.chkShowEvents.ImageList = this.Images16x16;
            this.chkShowEvents.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter;
            this.chkShowEvents.Location = new System.Drawing.Point(390, 43);
            this.chkShowEvents.Name = "chkShowEvents";
            this.chkShowEvents.Size = new System.Drawing.Size(30, 30);
            this.chkShowEvents.TabIndex = 3;
            this.ListHints2.SetToolTip(this.chkShowEvents, "Events");
            this.chkShowEvents.CheckedChanged += new System.EventHandler(this.CheckMemberFilterButtonChanged);
            // 
            // lstComplexMembers
            // 
            this.lstComplexMembers.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstComplexMembers.ItemHeight = 14;
            this.lstComplexMembers.Location = new System.Drawing.Point(0, 52);
            this.lstComplexMembers.Name = "lstComplexMembers";
            this.lstComplexMembers.Size = new System.Drawing.Size(501, 508);
            this.lstComplexMembers.TabIndex = 10;
            this.lstComplexMembers.SelectedIndexChanged += new System.EventHandler(this.lstComplMembers_SelectedIndexChanged);
            this.lstComplexMembers.DrawItem += new DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxDrawItemEventHandler(this.lstComplMembers_DrawItem);
            this.lstComplexMembers.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lstComplexMembers_MouseDoubleClick);
            this.lstComplexMembers.Resize += new System.EventHandler(this.lstComplMembers_Resize);
            // 
            // PopupMembersEdit
            // 
            this.PopupMembersEdit.Dock = System.Windows.Forms.DockStyle.Top;
            this.PopupMembersEdit.Location = new System.Drawing.Point(0, 0);
            this.PopupMembersEdit.Name = "PopupMembersEdit";
            this.PopupMembersEdit.Properties.AutoHeight = false;
            this.PopupMembersEdit.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
                new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.PopupMembersEdit.Properties.CloseOnLostFocus = false;
            this.PopupMembersEdit.Properties.PopupControl = this._PopupControlMembersEdit;
            this.PopupMembersEdit.Properties.PopupSizeable = false;
            this.PopupMembersEdit.Properties.ShowPopupCloseButton = false;
            this.PopupMembersEdit.Size = new System.Drawing.Size(501, 52);
            this.PopupMembersEdit.TabIndex = 9;
            this.PopupMembersEdit.QueryCloseUp += new System.ComponentModel.CancelEventHandler(this.PopupMembersEdit_QueryCloseUp);
            this.PopupMembersEdit.Paint += new System.Windows.Forms.PaintEventHandler(this._PopupMembersEdit_Paint);
            // 
            // _PopupTypesEdit
            // 
            this._PopupTypesEdit.Dock = System.Windows.Forms.DockStyle.Top;
            this._PopupTypesEdit.Location = new System.Drawing.Point(0, 0);
            this._PopupTypesEdit.Name = "_PopupTypesEdit";
            this._PopupTypesEdit.Properties.AutoHeight = false;
            this._PopupTypesEdit.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
                new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this._PopupTypesEdit.Properties.CloseOnLostFocus = false;
            this._PopupTypesEdit.Properties.PopupControl = this._PopupControlTypesEdit;
            this._PopupTypesEdit.Properties.PopupSizeable = false;
            this._PopupTypesEdit.Properties.ShowPopupCloseButton = false;
            this._PopupTypesEdit.Size = new System.Drawing.Size(303, 52);
            this._PopupTypesEdit.TabIndex = 10;
            this._PopupTypesEdit.QueryCloseUp += new System.ComponentModel.CancelEventHandler(this._PopupTypesEdit_QueryCloseUp);
            this._PopupTypesEdit.Paint += new System.Windows.Forms.PaintEventHandler(this._PopupTypesEdit_Paint);
            // 
            // TreeList
            // 
            this.TreeList.AttributeBackgroundColor = System.Drawing.SystemColors.Window;
            this.TreeList.AttributeTextColor = System.Drawing.SystemColors.WindowText;
            this.TreeList.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] {
                this.MetricValue});
            this.TreeList.CommentBackgroundColor = System.Drawing.SystemColors.Window;
            this.TreeList.CommentTextColor = System.Drawing.SystemColors.WindowText;
            this.TreeList.DetailBackgroundColor = System.Drawing.SystemColors.Window;
            this.TreeList.DetailTextColor = System.Drawing.Color.Blue;
            this.TreeList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TreeList.Location = new System.Drawing.Point(0, 52);
            this.TreeList.Name = "TreeList";
            this.TreeList.OptionsBehavior.AllowExpandOnDblClick = false;
            this.TreeList.OptionsBehavior.AutoNodeHeight = false;
            this.TreeList.OptionsBehavior.AutoPopulateColumns = false;
            this.TreeList.OptionsBehavior.Editable = false;
            this.TreeList.OptionsBehavior.ImmediateEditor = false;
            this.TreeList.OptionsBehavior.ShowToolTips = false;
            this.TreeList.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.TreeList.OptionsView.ShowColumns = false;
            this.TreeList.OptionsView.ShowHorzLines = false;
            this.TreeList.OptionsView.ShowIndicator = false;
            this.TreeList.OptionsView.ShowVertLines = false;
            this.TreeList.PlainTextBackgroundColor = System.Drawing.SystemColors.Window;
            this.TreeList.PlainTextColor = System.Drawing.SystemColors.WindowText;
            this.TreeList.SelectCodeOnFocus = false;
            this.TreeList.ShowAttributes = true;
            this.TreeList.ShowComments = true;
            this.TreeList.ShowDetailNodes = true;
            this.TreeList.ShowXmlDocComments = true;
            this.TreeList.Size = new System.Drawing.Size(303, 508);
            this.TreeList.TabIndex = 3;
            this.TreeList.TrackActiveNode = false;
            this.TreeList.XmlDocCommentBackgroundColor = System.Drawing.SystemColors.Window;
            this.TreeList.XmlDocCommentTextColor = System.Drawing.SystemColors.WindowText;
            this.TreeList.AfterFocusNode += new DevExpress.ZenmeRix.Controls.XtraTreeList.NodeEventHandler(this.TreeList_AfterFocusNode);
            // 
            // MetricValue
            // 
            this.MetricValue.Caption = "Value";
            this.MetricValue.FieldName = "MetricValue";
            this.MetricValue.MinWidth = 40;
            this.MetricValue.Name = "MetricValue";
            this.MetricValue.OptionsColumn.AllowEdit = false;
            this.MetricValue.OptionsColumn.AllowMove = false;
            this.MetricValue.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.MetricValue.OptionsColumn.AllowSort = false;
            this.MetricValue.OptionsColumn.ReadOnly = true;
            this.MetricValue.Visible = true;
            this.MetricValue.VisibleIndex = 1;
            this.MetricValue.Width = 234;
            // 
            // splTop
            // 
            this.splTop.Location = new System.Drawing.Point(303, 12);
            this.splTop.Name = "splTop";
            this.splTop.Size = new System.Drawing.Size(7, 560);
            this.splTop.TabIndex = 2;
            this.splTop.TabStop = false;
            this.splTop.DoubleClick += new System.EventHandler(this.splitter1_DoubleClick);
            // 
            // pnlLeft
            // 
            this.pnlLeft.Controls.Add(this.TreeList);
            this.pnlLeft.Controls.Add(this._PopupTypesEdit);
            this.pnlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.pnlLeft.Location = new System.Drawing.Point(0, 12);
            this.pnlLeft.Name = "pnlLeft";
            this.pnlLeft.Size = new System.Drawing.Size(303, 560);
            this.pnlLeft.TabIndex = 5;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this._TopPanelMoreLess);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(811, 12);
            this.panel2.TabIndex = 6;
            // 
            // _TopPanelMoreLess
            // 
            this._TopPanelMoreLess.Dock = System.Windows.Forms.DockStyle.Fill;
            this._TopPanelMoreLess.Location = new System.Drawing.Point(0, 0);
            this._TopPanelMoreLess.Name = "_TopPanelMoreLess";
            this._TopPanelMoreLess.Properties.AutoHeight = false;
            this._TopPanelMoreLess.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
                new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Minus)});
            this._TopPanelMoreLess.Properties.TextEditStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this._TopPanelMoreLess.Size = new System.Drawing.Size(811, 12);
            this._TopPanelMoreLess.TabIndex = 0;
            this._TopPanelMoreLess.MouseClick += new System.Windows.Forms.MouseEventHandler(this.buttonEdit1_MouseClick);
            // 
            // pnlBottomPanel
            // 
            this.pnlBottomPanel.BackColor = System.Drawing.SystemColors.Control;
            this.pnlBottomPanel.Controls.Add(this.chkAutoRefresh);
            this.pnlBottomPanel.Controls.Add(this.btnRefresh);
            this.pnlBottomPanel.Controls.Add(this.btnBottomPanelMoreLess);
            this.pnlBottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBottomPanel.Enabled = false;
            this.pnlBottomPanel.Location = new System.Drawing.Point(0, 572);
            this.pnlBottomPanel.Name = "pnlBottomPanel";
            this.pnlBottomPanel.Size = new System.Drawing.Size(811, 45);
            this.pnlBottomPanel.TabIndex = 7;
            this.pnlBottomPanel.Visible = false;
            // 
            // chkAutoRefresh
            // 
            this.chkAutoRefresh.Location = new System.Drawing.Point(155, 20);
            this.chkAutoRefresh.Name = "chkAutoRefresh";
            this.chkAutoRefresh.Properties.Caption = "Auto refresh";
            this.chkAutoRefresh.Size = new System.Drawing.Size(81, 18);
            this.chkAutoRefresh.TabIndex = 2;
            this.chkAutoRefresh.CheckedChanged += new System.EventHandler(this.checkEdit1_CheckedChanged);
            // 
            // btnRefresh
            // 
            this.btnRefresh.Location = new System.Drawing.Point(20, 14);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(96, 28);
            this.btnRefresh.TabIndex = 1;
            this.btnRefresh.Text = "Refresh";
            this.btnRefresh.Click += new System.EventHandler(this.simpleButton1_Click);
            // 
            // btnBottomPanelMoreLess
            // 
            this.btnBottomPanelMoreLess.Dock = System.Windows.Forms.DockStyle.Top;
            this.btnBottomPanelMoreLess.Location = new System.Drawing.Point(0, 0);
            this.btnBottomPanelMoreLess.Name = "btnBottomPanelMoreLess";
            this.btnBottomPanelMoreLess.Properties.AutoHeight = false;
            this.btnBottomPanelMoreLess.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
                new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Plus)});
            this.btnBottomPanelMoreLess.Properties.TextEditStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.btnBottomPanelMoreLess.Size = new System.Drawing.Size(811, 12);
            this.btnBottomPanelMoreLess.TabIndex = 0;
            this.btnBottomPanelMoreLess.MouseClick += new System.Windows.Forms.MouseEventHandler(this.btnBottomPanelMoreLess_MouseClick);
            // 
            // ComplexityMetricsWindow
            // 
            this.Controls.Add(this.pnlToolbar);
            this.Controls.Add(this.splTop);
            this.Controls.Add(this.pnlLeft);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.pnlBottomPanel);
            this.ImageIndex = ((DevExpress.CodeRush.Core.IntSerializedObject)(resources.GetObject("$this.ImageIndex")));
            this.Name = "ComplexityMetricsWindow";
            this.Size = new System.Drawing.Size(811, 617);
            this.WindowHide += new System.EventHandler(this.ComplexityMetricsWindow_WindowHide);
            this.WindowShow += new System.EventHandler(this.ComplexityMetricsWindow_WindowShow);
            this.Load += new System.EventHandler(this.ComplexityMetricsWindow_Load);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.events)).EndInit();
            this.pnlToolbar.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._PopupControlTypesEdit)).EndInit();
            this._PopupControlTypesEdit.ResumeLayout(false);
            this._PopupControlTypesEdit.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cmbTypesMetric.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.BottomTypesBound.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TopTypesBound.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ChTypeBounds.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._PopupControlMembersEdit)).EndInit();
            this._PopupControlMembersEdit.ResumeLayout(false);
            this._PopupControlMembersEdit.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cmbMemberMetric.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ChMemberBounds.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.BottomMembersBound.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TopMembersBound.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lstComplexMembers)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PopupMembersEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._PopupTypesEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TreeList)).EndInit();
            this.pnlLeft.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._TopPanelMoreLess.Properties)).EndInit();
            this.pnlBottomPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.chkAutoRefresh.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnBottomPanelMoreLess.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Disposing components also disposes the events component and both tooltips, since they
        /// were constructed with that container.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
                
        #region TreeList Methods

        /// <summary>
        /// If the Filtering box is unchecked, every element passes. If it is checked, the element
        /// must satisfy InBounds using the member metric and the member spin edits.
        /// </summary>
        bool MemberInBounds(LanguageElement element)
        {
            if (ChMemberBounds.Checked && !InBounds(element, false))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Adds a method only if ElementIsSmall rejects it not and MemberInBounds accepts it.
        /// </summary>
        private void CheckCodeBlock(Method method)
        {
            if (ElementIsSmall(method) || !MemberInBounds(method)) return;
            AddMember(method);
        }

        /// <summary>
        /// The property is gated as a whole first, then the getter and setter are tested and added
        /// one by one. So one property adds zero, one or two list entries, and those entries are
        /// accessors.
        /// </summary>
        void CheckProperty(Property property)
        {
            if (ElementIsSmall(property)) return;
            LanguageElement element = property.Getter;
            if (!ElementIsSmall(element) && MemberInBounds(element))
                AddMember(element);
            element = property.Setter;
            if (!ElementIsSmall(element) && MemberInBounds(element))
                AddMember(element);
        }

        /// <summary>
        /// Works like CheckProperty for the adder, remover and raiser, so one event can add up to
        /// three accessor entries.
        /// </summary>
        void CheckEvent(Event aEvent)
        {
            if (ElementIsSmall(aEvent)) return;
            LanguageElement element = aEvent.Adder;
            if (!ElementIsSmall(element) && MemberInBounds(element))
                AddMember(element);
            element = aEvent.Remover;
            if (!ElementIsSmall(element) && MemberInBounds(element))
                AddMember(element);
            element = aEvent.Raise;
            if (!ElementIsSmall(element) && MemberInBounds(element))
                AddMember(element);
        }

        /// <summary>
        /// Returns false when the element is null or no metric of the requested kind is selected,
        /// or when either bound is negative. Example with bottom 5 and top 20: a value of 12
        /// passes, while 4 or 25 fails.
        /// </summary>
        bool InBounds(LanguageElement element, bool isType)
        {            
            if (element == null) return false;
            if (isType && _TypeMetric == null) return false;
            if (!isType && _Metric == null) return false;
            int upBound = 0;
            int downBound = 0;
            if (isType)
            {
                upBound = (int)TopTypesBound.Value;
                downBound = (int)BottomTypesBound.Value;
            }
            else
            {
                upBound = (int)TopMembersBound.Value;
                downBound = (int)BottomMembersBound.Value;
            }
            if (upBound < 0 || downBound < 0) return false;
            // Both bounds at 0 is the startup state that IsStartUpValues also detects, and it lets
            // every element through without computing its metric.
            if (upBound == 0 && downBound == 0) return true;
            int value = 0;
            if (isType)
            {
                value = GetTypeMetricValue(element);
            }
            else
            {
                value = GetMemberMetricValue(element);
            }
            // Values above 10000 or below 0 are rejected whatever the bounds are.
            int maxValue = 10000;
            if (value < 0 || value > maxValue || value < downBound || value > upBound) return false;
            return true;
        }

        /// <summary>
        /// The root node is appended through GetTreeNode directly, so it is never dropped by the
        /// type bounds and shows no metric. It is still registered in the types list so it can be
        /// focused like a type.
        /// </summary>
        TreeListNode SetRootTreeNode(LanguageElement element)
        {
            if (element == null || TreeList == null) return null;
            TreeListNode rootNode = GetTreeNode(element, null, false);            
            AddToTypesList(element, rootNode);
            return rootNode;
        }

        /// <summary>
        /// Appends a node with two cells, the element's text and its type metric. The metric cell
        /// stays empty when isMetricElement is false, as for the root and for namespaces. The
        /// element goes into Tag and its image index into StateImageIndex.
        /// </summary>
        TreeListNode GetTreeNode(LanguageElement element, TreeListNode parentNode, bool isMetricElement)
        {
            if (element == null) return null;
            string Complexity = string.Empty;
            string Name = element.ToString() ?? string.Empty;
            if (isMetricElement)
                Complexity = GetTypeMetricValue(element).ToString();
            TreeListNode node = TreeList.AppendNode(new object[] { Name, Complexity }, parentNode);
            node.Tag = element;
            node.StateImageIndex = element.GetImageIndex();            
            return node;
        }

        /// <summary>
        /// Returns null when there is no parent node, or when a metric element fails the type
        /// bounds while type filtering is on. A null result passed down as the parent makes every
        /// nested node beneath it return null too, so the whole subtree of a rejected type
        /// disappears.
        /// </summary>
        TreeListNode AddTreeNode(LanguageElement element, TreeListNode parentNode, bool isMetricElement)
        {
            if (element == null || parentNode == null) return null;
            if (isMetricElement && ChTypeBounds.Checked && !InBounds(element, true))
                return null;
            return GetTreeNode(element, parentNode, isMetricElement);
        }

        TreeListNode AddTreeNode(LanguageElement element, TreeListNode parentNode)
        {
            // Elements added through this overload are treated as metric elements, so they show a
            // type metric and are subject to type bounds.
            return AddTreeNode(element, parentNode, true);
        }

        /// <summary>
        /// Element kinds in _MemberFilterList are skipped. Of the rest, only methods, properties
        /// and events are passed on; every other child, such as a field, is ignored.
        /// </summary>
        void CheckMember(LanguageElement element)
        {
            if (element == null) return;
            LanguageElementType type = element.ElementType;            
            if (_MemberFilterList.Contains(type)) return;            
            
            switch (type)
            {
                case LanguageElementType.Method:                    
                    CheckCodeBlock(element as Method);
                    break;
                case LanguageElementType.Property:                                        
                    CheckProperty(element as Property);
                    break;
                case LanguageElementType.Event:
                    CheckEvent(element as Event);
                    break;
            }
        }

        /// <summary>
        /// Does nothing unless both the element and its root node exist.
        /// </summary>
        void BuidTree(LanguageElement parentElement, TreeListNode rootNode)
        {
            if (parentElement == null || rootNode == null) return;
            FindComplexElements(parentElement, rootNode);
        }

        /// <summary>
        /// Walks only the direct children of parentNode. Kinds in _FilterList are skipped, and so
        /// are their nested types, because the recursion never reaches them. Type kinds get metric
        /// nodes and are recursed into. Namespaces get plain nodes that bounds never filter, and
        /// are recursed into as well. Any other child is neither shown nor descended into.
        /// </summary>
        void FindComplexElements(LanguageElement parentNode, TreeListNode parentTreeNode)
        {
            if (parentNode == null) return;
            TreeListNode node = null;
            foreach (LanguageElement element in parentNode.Nodes)
            {
                LanguageElementType type = element.ElementType;
                if (_FilterList.Count != 0 && _FilterList.Contains(type)) continue;
                                
                switch (element.ElementType)
                {
                    case LanguageElementType.Class:
                    case LanguageElementType.Interface:
                    case LanguageElementType.Struct:
                    case LanguageElementType.Module:
                    case LanguageElementType.Enum:
                    case LanguageElementType.ManagedClass:
                    case LanguageElementType.ManagedStruct:
                        node = AddTreeNode(element, parentTreeNode);
                        AddToTypesList(element, node);
                        FindComplexElements(element, node);
                        break;
                    case LanguageElementType.Namespace:
                        node =
                            AddTreeNode(element, parentTreeNode, false);
                        FindComplexElements(element, node);
                        break;
                }
            }
        }

        void ClearTreeList()
        {
            // These resets happen even when the tree is already empty, so stale node references
            // from an earlier tree cannot be used for focusing or member reloads.
            _LastSelectedTreeNode = null;
            _TypesInTreeList.Clear();
            if (TreeList.Nodes == null || TreeList.Nodes.Count == 0) return;            
            TreeList.Nodes.Clear();
        }

        /// <summary>
        /// The _IsLoadListBox guard stops a nested reload, for example one caused by list events
        /// during the fill. _Members is sorted and then copied into the list box. The widest full
        /// member name is measured to set _LargestTextWidth, which lstComplMembers_DrawItem uses to
        /// place the metric number and the bar. The largest member metric is kept in
        /// _MaxComplexityWithinSet, starting from -1 so that a zero metric still counts.
        /// </summary>
        void LoadListBoxCore()
        {
            if (_IsLoadListBox) return;
            _IsLoadListBox = true;
            Sort();
            _LargestTextWidth = 0;
            _SizeTextWidth = 0;
            lstComplexMembers.Items.Clear();
            lstComplexMembers.BeginUpdate();
            // Cleared here and refilled by lstComplMembers_DrawItem as rows are painted, so old
            // row positions are not used for the active-member pointer.
            _MembersInListBox.Clear();
            _MaxComplexityWithinSet = -1;
            LanguageElement activeMember = GetActiveMember();            
            // Stays 0 when the active member is not in the list, so the first row is scrolled into
            // view.
            int activeMemberIndex = 0; 
            try
            {
                using (Graphics gr = lstComplexMembers.CreateGraphics())
                {
                    foreach (LanguageElement member in _Members)
                    {
                        int currentWidth = (int)Math.Ceiling(gr.MeasureString(GetFullElementName(member), lstComplexMembers.Font, lstComplexMembers.Width).Width);
                        if (currentWidth > _LargestTextWidth)
                        {
                            _LargestTextWidth = currentWidth;
                        }
                        lstComplexMembers.Items.Add(member);                        

                        if (member == activeMember)
                        {
                            activeMemberIndex = lstComplexMembers.Items.IndexOf(member);
                        }
                        int complexity = GetMemberMetricValue(member);
                        if (complexity > _MaxComplexityWithinSet)
                        {
                            _MaxComplexityWithinSet = complexity;
                        }
                    }
                    // Reserves room for the metric number using the width of a five-digit string,
                    // measured once even when the list is empty.
                    _SizeTextWidth = (int)Math.Ceiling(gr.MeasureString("00000", lstComplexMembers.Font, lstComplexMembers.Width).Width);
                }
                // Final row text width: longest name plus image, text border, number width and the
                // borders on both sides of the number. For a 120 px name this is 120 +
                // INT_ImageWidth + INT_TextRightBorder + _SizeTextWidth + INT_SizeTextLeftBorder +
                // INT_SizeTextRightBorder.
                _LargestTextWidth += INT_ImageWidth + INT_TextRightBorder + _SizeTextWidth + INT_SizeTextLeftBorder + INT_SizeTextRightBorder;
            }
            finally
            {                
                // Runs even if measuring throws, so every BeginUpdate gets its EndUpdate.
                lstComplexMembers.MakeItemVisible(activeMemberIndex);
                lstComplexMembers.EndUpdate();
                lstComplexMembers.Refresh();   
            }
            _IsLoadListBox = false;
        }

        /// <summary>
        /// After a rebuild, refocuses the type that was active before, if it is still in the tree.
        /// _ActiveType is cleared first because RefreshSelectNodeMembers skips reloading when the
        /// node's type equals _ActiveType. A false result tells the caller that it must load the
        /// list itself.
        /// </summary>
        bool IsSetActiveTreeNodeOnLoadDocument()
        {
            if (_ActiveType == null) return false;
            if (!_TypesInTreeList.Contains(_ActiveType)) return false;
            TreeListNode node = _TypesInTreeList[_ActiveType] as TreeListNode;
            if (node == null) return false;            
            _ActiveType = null;
            SetFocusedNode(node);
            return true;
        }

        /// <summary>
        /// When a document was just activated and both the target and the current focus are the
        /// root node, AfterFocusNode is called directly instead of reassigning FocusedNode, so the
        /// root's members are still reloaded.
        /// </summary>
        void SetFocusedNode(TreeListNode node)
        {
            if (node == null) return;
            TreeListNode focusedNode = TreeList.FocusedNode;
            TreeListNode rootNode = TreeList.Nodes.FirstNode;
            if (_OnActivated && node == rootNode && focusedNode == rootNode)
            {
                AfterFocusNode(node);
            }
            else
            {
                TreeList.FocusedNode = node;
            }          
        }

        /// <summary>
        /// Rebuilds the tree after a filter or bound change but keeps the type the user had focused
        /// instead of jumping to the caret's type. _IsLoadingMetrics is shared with
        /// LoadFromDocument, so focus events raised during the rebuild cannot start another load,
        /// and the finally block always clears it.
        /// </summary>
        void LoadFromDocumentForCheckedClick(TextDocument textDocument)
        {
            if (_IsLoadingMetrics) return;
            _IsLoadingMetrics = true;
            try
            {
                ClearMembers();
                if (textDocument != null)
                {
                    LanguageElement rootElement = GetRootElement(textDocument);
                    if (rootElement != null)
                    {
                        ClearTreeList();
                        TreeListNode rootNode = SetRootTreeNode(rootElement);
                        BuidTree(rootElement, rootNode);
                        if (!IsSetActiveTreeNodeOnLoadDocument())
                        {                            
                            LoadListBoxCore();                            
                        }
                    }
                }
                else
                {
                    LoadListBoxCore();
                }
            }
            finally
            {
                _IsLoadingMetrics = false;
            }
        }

        LanguageElement GetRootElement(TextDocument textDocument)
        {
            if (textDocument == null) return null;
            LanguageElement fileNode = textDocument.FileNode;
            // After a parse the tree is rooted at the file node. Otherwise it is rooted at that
            // file node's Solution.
            if (IsAfterParse) return fileNode;
            if (fileNode != null)
                fileNode = fileNode.Solution as LanguageElement;
            return fileNode;
        }

        /// <summary>
        /// Full rebuild driven by the editor: _ActiveType is cleared so the earlier selection is
        /// not restored, and the type at the caret is focused instead. With no active text
        /// document, only the list box is reloaded.
        /// </summary>
        void LoadFromDocument(TextDocument textDocument)
        {            
            if (_IsLoadingMetrics) return;
            _IsLoadingMetrics = true;
            try
            {
                ClearMembers();
                if (textDocument != null)
                {
                    LanguageElement rootElement = GetRootElement(textDocument);
                    if (rootElement != null)
                    {
                        ClearTreeList();
                        TreeListNode rootNode = SetRootTreeNode(rootElement);
                        BuidTree(rootElement, rootNode);
                        _ActiveType = null;
                        SetActiveTypeOnLoadDocument(rootElement);                        
                    }
                }
                else
                {
                    LoadListBoxCore();
                }
            }
            finally
            {
                _IsLoadingMetrics = false;
            }
        }

        private void SortOptionChanged(object sender, System.EventArgs e)
        {
            // The three sort buttons share GroupIndex 1, so whichever is checked decides the
            // order; if neither of the first two is checked, line-number order is used.
            if (rbnSortByComplexity.Checked)
                _SortOption = SortOption.ByComplexity;
            else if (rbnSortByName.Checked)
                _SortOption = SortOption.ByName;
            else
                _SortOption = SortOption.ByLineNumber;
            RefreshData();
        }

        /// <summary>
        /// Reorders the existing _Members without measuring widths again or clearing
        /// _MembersInListBox. It sets _IsLoadListBox directly, which keeps LoadListBoxCore from
        /// running in the meantime.
        /// </summary>
        void RefreshData()
        {
            _IsLoadListBox = true;
            lstComplexMembers.Items.Clear();
            Sort();
            lstComplexMembers.BeginUpdate();
            try
            {
                foreach (LanguageElement element in _Members)
                {
                    lstComplexMembers.Items.Add(element);
                }
            }
            finally
            {
                lstComplexMembers.EndUpdate();
            }
            _IsLoadListBox = false;
        }

        private void events_AfterParse(AfterParseEventArgs ea)
		{
            // Ignored while the window is hidden (_Enabled is false) and when IsAfterParse is off.
            if (!_Enabled || !IsAfterParse) return;
            RefreshTreeList();
            TreeList.ExpandAll();
		}

        /// <summary>
        /// Builds the text painted on the collapsed members popup edit: the metric name first, then
        /// the shown-kinds text and the bounds text, each added on its own CRLF-separated line only
        /// if it is non-empty.
        /// </summary>
        string SetMemberEditText()
        {
            string metricText = GetMeticText(_Metric);
            string showString = GetCheckButtonText(chkShowMethods, string.Empty);
            showString = GetCheckButtonText(chkShowProperties, showString);
            showString = GetCheckButtonText(chkShowEvents, showString);
            string boundsString = GetBoundsText(ChMemberBounds, BottomMembersBound, TopMembersBound);
            if (showString != null && showString != string.Empty)
            {
                metricText = metricText + "\r\n" + showString;
            }
            if (boundsString != null && boundsString != string.Empty)
            {
                metricText = metricText + "\r\n" + boundsString;
            }
            return metricText;
        }

        /// <summary>
        /// Same layout as SetMemberEditText, using the type metric, the Classes/Structs/Modules
        /// buttons and the type bounds.
        /// </summary>
        string SetTypeEditText()
        {
            string metricText = GetMeticText(_TypeMetric);
            string showString = GetCheckButtonText(chkShowClasses, string.Empty);
            showString = GetCheckButtonText(chkShowStructs, showString);
            showString = GetCheckButtonText(chkShowModules, showString);
            string boundsString = GetBoundsText(ChTypeBounds, BottomTypesBound, TopTypesBound);
            if (showString != null && showString != string.Empty)
            {
                metricText = metricText + "\r\n" + showString;
            }
            if (boundsString != null && boundsString != string.Empty)
            {
                metricText = metricText + "\r\n" + boundsString;
            }
            return metricText;
        }

        void SaveMemberMetric(int index)
        {
            // Called on every accepted combo selection, so the stored index always follows the
            // current choice.
            GetMetricStorage().WriteInt32(STR_ComplexityMetricWindowPage, STR_MemberMetricIndex, index);
        }

        void SaveTypeMetric(int index)
        {
            GetMetricStorage().WriteInt32(STR_ComplexityMetricWindowPage, STR_TypeMetricIndex, index);
        }

        void LoadMetricIndexes()
        {
            // Does nothing until both metric lists have entries, because the stored indexes
            // address those lists.
            if (_MemberMetrics == null || _MemberMetrics.Count == 0 || _TypeMetrics == null || _TypeMetrics.Count == 0) return;
            DecoupledStorage metricWindowPage = GetMetricStorage();
            int typeIndex = metricWindowPage.ReadInt32(STR_ComplexityMetricWindowPage, STR_TypeMetricIndex);
            int memberIndex = metricWindowPage.ReadInt32(STR_ComplexityMetricWindowPage, STR_MemberMetricIndex);
            // A negative stored index for either kind resets both selections to the first metric.
            if (typeIndex < 0 || memberIndex < 0)
            {
                typeIndex = 0;
                memberIndex = 0;
            }
            // While _OnLoad is set, the combo handlers still assign _Metric and _TypeMetric but
            // skip RefreshTreeList. ComplexityMetricsWindow_Load then refreshes only once.
            _OnLoad = true;
            cmbMemberMetric.SelectedIndex = memberIndex;
            cmbTypesMetric.SelectedIndex = typeIndex;
            _OnLoad = false;
        }

        DecoupledStorage GetMetricStorage()
        {
            if (_ComplexityMetricWindowPage == null)
                _ComplexityMetricWindowPage = new DecoupledStorage(STR_ComplexityMetricWindowPage);
            return _ComplexityMetricWindowPage;
        }

        private void cmbMetric_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_MemberMetrics == null) return;
            int index = cmbMemberMetric.SelectedIndex;
            // Combo index i matches _MemberMetrics[i], because LoadCodeMetrics adds to both
            // together. Out-of-range indexes are ignored and not saved.
            if (index < 0 || _MemberMetrics.Count <= index) return;
            SaveMemberMetric(index);
            _Metric = _MemberMetrics[index] as ICodeMetricProvider;
            if(_Metric == null) return;
            _MaxComplexity = _Metric.WarningValue;
            // A warning value of 0 is replaced by 1, so _MaxComplexity is never zero.
            if (_MaxComplexity == 0) _MaxComplexity = 1;
            if (_OnLoad) return;
            RefreshTreeList();
        }

        private void cmbTypesMetric_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cmbTypesMetric == null) return;
            int index = cmbTypesMetric.SelectedIndex;
            // Same index pairing as the member combo, here between cmbTypesMetric and
            // _TypeMetrics.
            if (index < 0 || _TypeMetrics.Count <= index) return;
            SaveTypeMetric(index);
            _TypeMetric = _TypeMetrics[index] as ICodeMetricProvider;            
            if (_TypeMetric == null || _OnLoad) return;            
            RefreshTreeList();
        }

        /// <summary>
        /// Each provider's name and warning value are registered with AddBound. Its MetricGoal
        /// decides which lists it joins, and a MemberAndType provider joins both. Adding to the
        /// list and to its combo in the same step keeps list index and combo index equal, which the
        /// selection handlers rely on.
        /// </summary>
        void LoadCodeMetrics()
        {
            ICodeMetricProvider[] codeMetricProviders = CodeRush.Source.GetAllCodeMetricProviders();
            if (codeMetricProviders == null) return;
            foreach (ICodeMetricProvider cm in codeMetricProviders)
            {
                string metricName = cm.Name;
                int warningValue = cm.WarningValue;
                AddBound(metricName, warningValue);
                if (cm.MetricGoal == MetricGoal.Member || cm.MetricGoal == MetricGoal.MemberAndType)
                {
                    _MemberMetrics.Add(cm);
                    cmbMemberMetric.Properties.Items.Add(cm.DisplayName);
                }
                if (cm.MetricGoal == MetricGoal.MemberAndType || cm.MetricGoal == MetricGoal.Type)
                {
                    _TypeMetrics.Add(cm);
                    cmbTypesMetric.Properties.Items.Add(cm.DisplayName);
                }
            }
            LoadMetricIndexes();
        }

        /// <summary>
        /// Order matters: language settings first, then the metric providers and the stored
        /// selections, so that _Metric and _TypeMetric are set before the first tree build.
        /// </summary>
        private void ComplexityMetricsWindow_Load(object sender, System.EventArgs e)
        {
            SetLanguageProperties();
            LoadCodeMetrics();
            RefreshTreeList();
        }

        private void lstComplexMembers_Resize(object sender, EventArgs e)
        {
            lstComplexMembers.Invalidate();
        }

        /// <summary>
        /// A change to the type filter rebuilds the tree and keeps the user's focused type.
        /// </summary>
        void ChangeFilterList(CheckButton checkButton)
        {
            ChangeFilterList(checkButton, _FilterList);
            RefreshTreeListWithoutParse();
        }

        /// <summary>
        /// Rebuilds the member list for the node kept in _LastSelectedTreeNode. Nothing happens
        /// when none is kept, for example right after ClearTreeList.
        /// </summary>
        void ReloadMembersInLastTreeNode()
        {
            TreeListNode node = _LastSelectedTreeNode;
            if ( node == null) return;
            LanguageElement type = node.Tag as LanguageElement;
            SetMembers(type);
            LoadListBoxCore();
        }

        /// <summary>
        /// A change to the member filter rebuilds only the member list; the tree stays as it is.
        /// </summary>
        void ChangeMemberFilterList(CheckButton checkButton)
        {
            ChangeFilterList(checkButton, _MemberFilterList);
            ReloadMembersInLastTreeNode();
        }

        /// <summary>
        /// Toggles each type the button registered: a type is added if absent and removed if
        /// present. The Properties button therefore flips Property, PropertyAccessorGet and
        /// PropertyAccessorSet together. Button state and list stay in step only if every
        /// CheckedChanged reaches this method exactly once.
        /// </summary>
        void ChangeFilterList(CheckButton checkButton, ArrayList filterList)
        {
            if (checkButton == null)
                return;
            ArrayList types = checkButton.NoSupportedElementTypes;
            if (types == null)
                return;
            foreach (LanguageElementType type in types)
            {
                if (!filterList.Contains(type))
                {
                    filterList.Add(type);
                }
                else
                {
                    filterList.Remove(type);
                }
            }
        }

        private void CheckButtonChanged(object sender, System.EventArgs e)
        {
            ChangeFilterList(sender as CheckButton);
        }

        private void CheckMemberFilterButtonChanged(object sender, System.EventArgs e)
        {
            ChangeMemberFilterList(sender as CheckButton);
        }

        /// <summary>
        /// Reloads first, so the list reflects the new Filtering state, then enables or disables
        /// the member spin edits to match.
        /// </summary>
        private void chBounds_CheckedChanged(object sender, System.EventArgs e)
        {
            ReloadMembersInLastTreeNode();
            SetMembersBoundsEnabled();            
        }

        void SetMembersBoundsEnabled()
        {
            SetSpinEditEnabled(ChMemberBounds, TopMembersBound, BottomMembersBound);
        }

        /// <summary>
        /// Marks the node selected. Reloading is skipped when the tree holds no types or the node's
        /// type is already _ActiveType, which is why rebuild paths clear _ActiveType before
        /// focusing.
        /// </summary>
        void RefreshSelectNodeMembers(TreeListNode node)
        {
            if(node == null || _TypesInTreeList.Count == 0) return;
            node.Selected = true;
            LanguageElement type = node.Tag as LanguageElement;
            if (type == null || _ActiveType == type) return;
            SetMembers(type);
            _ActiveType = type;
        }

        /// <summary>
        /// Looks only at the type's direct children, by index up to NodeCount. Children that are
        /// not LanguageElements are skipped, and ClearMembers runs before the loop so earlier
        /// members never remain.
        /// </summary>
        void SetMembers(LanguageElement type)
        {
            if(type == null) return;
            int elementCount = type.NodeCount;
            ClearMembers();
            for(int i = 0; i < elementCount; i++)
            {
                LanguageElement element = type.Nodes[i] as LanguageElement;
                if (element == null) continue;
                CheckMember(element);
            }
        }

        void SetActiveTypeOnLoadDocument(LanguageElement rootElement)
        {
            LanguageElement activeType = GetActiveElement();
            TreeListNode typeNode = GetTreeNodeByType(activeType);
            // The caret's type has no node, either because there is no such type or because
            // filters or bounds removed it. The list is then emptied under the _IsLoadListBox
            // guard instead of showing members of another type.
            if (typeNode == null)
            {
                _IsLoadListBox = true;
                lstComplexMembers.Items.Clear();
                lstComplexMembers.Refresh();
                _IsLoadListBox = false;
                return;
            }
            SetFocusedNode(typeNode);
        }

        void SetActiveTypeAfterCaretMoved()
        {
            LanguageElement activeType = GetActiveElement();
            TreeListNode typeNode = GetTreeNodeByType(activeType);
            if (typeNode == null) return;
            SetFocusedNode(typeNode);
        }

        /// <summary>
        /// For properties and events the accessor under the caret is returned, because the list
        /// holds accessors. This lets the result be compared by reference with list items.
        /// </summary>
        LanguageElement GetActiveMember()
        {
            LanguageElement member = CodeRush.Source.ActiveMember as Member;
            if (member == null)
                member = GetActiveMemberAlsoWithSourceFileParent();
            if (member != null)
            {
                if (member.ElementType == LanguageElementType.Property)
                {
                    member = CodeRush.Source.ActivePropertyAccessor;
                }
                else if (member.ElementType == LanguageElementType.Event)
                {
                    member = CodeRush.Source.ActiveEventAccessor;
                }
            }
            return member;
        }

        void SetActiveMemberAfterCaretMoved()
        {
            LanguageElement activeMember = GetActiveMember();
            SetActiveMemberAfterCaretMovedCore(activeMember, true);            
        }

        void SetActiveMemberAfterCaretMovedCore(LanguageElement activeMember, bool needSelection)
        {
            // _MembersInListBox maps members to the row positions recorded by
            // lstComplMembers_DrawItem, so nothing can be marked before the list has been painted.
            if (_MembersInListBox == null || _MembersInListBox.Count == 0) return;
            // When the active member changes, the list is invalidated so the repaint removes the
            // old pointer; lstComplMembers_DrawItem draws the pointer only for the active member.
            if (_LastActiveMember != null && _LastActiveMember != activeMember && _MembersInListBox.Contains(_LastActiveMember))
            {
                Point point = (Point)_MembersInListBox[_LastActiveMember];
                _LastActiveMember = null;
                lstComplexMembers.Invalidate();
            }            
            if (activeMember == null || _LastActiveMember == activeMember) return;
            // Double-click navigation passes needSelection false, so the list does not scroll to
            // the item that was just clicked.
            if (needSelection && lstComplexMembers.Items.Contains(activeMember))
            {
                int index = lstComplexMembers.Items.IndexOf(activeMember);
                if (index >= 0)
                {
                    SetActiveMemberSelectIndex(index);
                }                
            }           
            if (activeMember != null && _MembersInListBox.Contains(activeMember))
            {
                Point point = (Point)_MembersInListBox[activeMember];
                DrawSelectMemberPointer(point);
            }
            // Remembered so the next call can tell whether the pointer has to move.
            _LastActiveMember = activeMember;
        }

        void SetActiveMemberSelectIndex(int index)
        {
            lstComplexMembers.MakeItemVisible(index);
        }

        void events_CaretMoved(CaretMovedEventArgs ea)
        {
            // While the window is hidden or IsAfterParse is off, a pending activation is dropped
            // instead of being saved for later.
            if (!_Enabled || !IsAfterParse)
            {
                _OnActivated = false;
                return;
            }
            // The first caret move after a document activation rebuilds the whole tree for the new
            // document; after that, moves only resynchronise the focused type and member.
            if (_OnActivated)
            {
                RefreshTreeList();
                _OnActivated = false;
                TreeList.ExpandAll();
            }            
            SetActiveTypeAfterCaretMoved();            
            SetActiveMemberAfterCaretMoved();
        }

        /// <summary>
        /// Draws on a short-lived Graphics outside the paint cycle; the next repaint keeps the
        /// pointer only because lstComplMembers_DrawItem draws it again for the active member.
        /// </summary>
        void DrawSelectMemberPointer(Point point)
        {
            using (Graphics gr = lstComplexMembers.CreateGraphics())
            {
                DrawSelectMemberPointer(point, gr);
            }     
        }

        void DrawSelectMemberPointer(Point point, Graphics gr)
        {            
            if (gr == null) return;
            // The pointer image is drawn at its natural size with its top-left corner at the row's
            // recorded position.
            Image img = SharedImages.Images16x16.Images[256];
            Rectangle rect = new Rectangle(point, img.Size);
            gr.DrawImage(img, rect);
        }

        void SetLanguageProperties()
        {
            // The Modules filter button is usable only when the active language is Basic.
            if (CodeRush.Language.IsBasic)
            {
                chkShowModules.Enabled = true;
            }
            else
            {
                chkShowModules.Enabled = false;
            }
        }
        
        void events_DocumentExtensionChanged(DocumentExtensionChangedEventArgs ea)
		{            
            if (!_Enabled) return;
            SetLanguageProperties();
        }
        
        /// <summary>
        /// Outside the 0/0 startup state, the top bound must stay above the bottom bound. Example:
        /// with bottom 10, setting top to 8 forces top to 11; that assignment raises this handler
        /// again, which now passes (10 &lt; 11) and refreshes. When bottom is at its maximum no
        /// correction is made, and there is no refresh.
        /// </summary>
        private void TopTypesBound_ValueChanged(object sender, System.EventArgs e)
        {
            if(!IsStartUpTypesValues() && !CanChangeTypesBoundsValue())
            {
                if (BottomTypesBound.Value != BottomTypesBound.Properties.MaxValue)
                    TopTypesBound.Value = BottomTypesBound.Value + 1;
                return;
            }
            RefreshTreeListWithoutParse();
        }

        /// <summary>
        /// Mirror of the top-bound rule. Example: with top 20, setting bottom to 25 forces bottom
        /// to 19, and the re-raised handler then refreshes. When top is 0 no correction is made and
        /// the tree is not refreshed.
        /// </summary>
        private void BottomTypesBound_ValueChanged(object sender, System.EventArgs e)
        {
            if(!IsStartUpTypesValues() && !CanChangeTypesBoundsValue())
            {
                if (TopTypesBound.Value != 0)
                    BottomTypesBound.Value = TopTypesBound.Value - 1;
                return;
            }
            RefreshTreeListWithoutParse();
        }

        /// <summary>
        /// Same correction rule as for the type bounds, but a valid change reloads only the member
        /// list of the focused type.
        /// </summary>
        private void TopMemberBound_ValueChanged(object sender, System.EventArgs e)
        {            
            if(!IsStartUpMemberValues() && !CanChangeMembersBoundsValue())
            {
                if (BottomMembersBound.Value != BottomMembersBound.Properties.MaxValue)
                    TopMembersBound.Value = BottomMembersBound.Value + 1;
                return;
            }
            ReloadMembersInLastTreeNode();
        }

        /// <summary>
        /// Mirror of the member top-bound rule: bottom is set to top minus 1 unless top is 0.
        /// </summary>
        private void BottomMemberBound_ValueChanged(object sender, System.EventArgs e)
        {            
            if(!IsStartUpMemberValues() && !CanChangeMembersBoundsValue())
            {
                if (TopMembersBound.Value != 0)
                    BottomMembersBound.Value = TopMembersBound.Value - 1;
                return;
            }
            ReloadMembersInLastTreeNode();
        }

        bool IsStartUpMemberValues()
        {
            return IsStartUpValues(TopMembersBound, BottomMembersBound);
        }

        bool IsStartUpTypesValues()
        {
            return IsStartUpValues(TopTypesBound, BottomTypesBound);
        }

        /// <summary>
        /// Both values at 0 is the initial "no filter" state, and InBounds also lets everything
        /// through in that state.
        /// </summary>
        bool IsStartUpValues(SpinEdit top, SpinEdit bottom)
        {
            return top.Value == 0 && bottom.Value == 0;
        }

        bool CanChangeTypesBoundsValue()
        {
            return CanChangeBoundsValue(TopTypesBound, BottomTypesBound);
        }

        bool CanChangeMembersBoundsValue()
        {
            return CanChangeBoundsValue(TopMembersBound, BottomMembersBound);
        }

        /// <summary>
        /// Strictly less than: equal bounds such as 7 and 7 count as invalid and trigger the
        /// correction in the ValueChanged handlers.
        /// </summary>
        bool CanChangeBoundsValue(SpinEdit topNumeric, SpinEdit bottomNumeric)
        {
            int topValue = (int)topNumeric.Value;
            int bottomValue = (int)bottomNumeric.Value;
            if (bottomValue < topValue)
                return true;
            return false;
        }

        /// <summary>
        /// Rebuilds with the new filtering state, expands all nodes, then enables or disables the
        /// type spin edits to match the checkbox.
        /// </summary>
        private void ChTypeBounds_CheckedChanged(object sender, System.EventArgs e)
        {
            RefreshTreeListWithoutParse();
            TreeList.ExpandAll();
            SetTypesBoundsEnabled();
        }

        void SetTypesBoundsEnabled()
        {
            SetSpinEditEnabled(ChTypeBounds, TopTypesBound, BottomTypesBound);
        }

        void SetSpinEditEnabled(CheckEdit checkBox, SpinEdit topNumeric, SpinEdit bottomUpDown)
        {
            if (checkBox.Checked)
            {
                topNumeric.Enabled = true;
                bottomUpDown.Enabled = true;
            }
            else
            {
                topNumeric.Enabled = false;
                bottomUpDown.Enabled = false;
            }
        }

        private void TreeList_AfterFocusNode(object sender, NodeEventArgs e)
        {
            TreeListNode treeNode = e.Node;
            AfterFocusNode(treeNode);
        } 

        void AfterFocusNode(TreeListNode treeNode)
        {
            if (treeNode == null) return;
            // Refocusing the node that is already the last selected one does not reload the list.
            if (treeNode == _LastSelectedTreeNode) return;
            HideLastSelectNode(treeNode);            
            RefreshSelectNodeMembers(treeNode);
            LoadListBoxCore();
        }

        /// <summary>
        /// Enabling first lets the editor event handlers work again. The tree is rebuilt only if
        /// the focused node does not belong to the active file.
        /// </summary>
        private void ComplexityMetricsWindow_WindowShow(object sender, EventArgs e)
        {
            _Enabled = true;
            RefreshTreeListIfNeeded();            
        }

        /// <summary>
        /// Closes both popups and disables the window, so parse and caret events are ignored while
        /// it is hidden.
        /// </summary>
        private void ComplexityMetricsWindow_WindowHide(object sender, EventArgs e)
        {
            if (_PopupTypesEdit != null)
                _PopupTypesEdit.Hide();            
            if (PopupMembersEdit != null)
                PopupMembersEdit.Hide();
            _Enabled = false;
        }
                
        /// <summary>
        /// Paints one member row: the icon, the name and suffix, the metric number and a bar,
        /// shifted 20 px right. Members whose kind is in _MemberFilterList return before e.Handled
        /// is set. The row's top-left point is saved in _MembersInListBox for the active-member
        /// pointer.
        /// </summary>
        private void lstComplMembers_DrawItem(object sender, ListBoxDrawItemEventArgs e)
        {
            if (e.Index < 0 || e.Index >= lstComplexMembers.Items.Count) return;
            LanguageElement element = (LanguageElement)lstComplexMembers.Items[e.Index];            
            if (element == null) return;
            LanguageElementType type = element.ElementType;
            if (_MemberFilterList.Count != 0 && _MemberFilterList.Contains(type)) return;
            e.Graphics.SmoothingMode = SmoothingMode.None;
            int x = e.Bounds.X;
            int add = 20;
            int width = e.Bounds.Width + add;
            int right = x + add;
            int y = e.Bounds.Y;
            e.Handled = true;                        
            e.Appearance.DrawBackground(e.Cache, e.Bounds); 
            LanguageElement activeMember = GetActiveMember();
            Point point = new Point(x, y);
            if (activeMember == element)
            {
                DrawSelectMemberPointer(point, e.Graphics);
                _LastActiveMember = activeMember;
            }                            
            if (element != null)
            {
                _MembersInListBox[element] = point;
            }
            int complexity = GetMemberMetricValue(element);
            // Width left for the bar after the text column, never less than
            // INT_MinComplexityBarWidth. Example with X 0 and bounds 300: width is 320, and with
            // _LargestTextWidth 200, toEnd is 120.
            int toEnd = width - _LargestTextWidth;
            if (toEnd < INT_MinComplexityBarWidth)
            {
                toEnd = INT_MinComplexityBarWidth;
            }
            Rectangle rect = new Rectangle(right, y, width - toEnd, e.Bounds.Height);
            LanguageElement displayedElement = element;
            // Accessor rows show the icon of their owning property or event when a parent exists.
            if (displayedElement.ElementType == LanguageElementType.PropertyAccessorGet ||
                displayedElement.ElementType == LanguageElementType.PropertyAccessorSet ||
                displayedElement.ElementType == LanguageElementType.EventAdd ||
                displayedElement.ElementType == LanguageElementType.EventRemove ||
                displayedElement.ElementType == LanguageElementType.EventRaise)
            {
                if (displayedElement.Parent != null)
                    displayedElement = displayedElement.Parent;
            }            
            int imageIndex = displayedElement.GetImageIndex();            
            Image img = CodeRush.Resources.SourceModelImages.Images[imageIndex];
            e.Graphics.DrawImage(img, new Point(right + 2, y));          
            string name = GetElementName(element);
            rect.X += INT_ImageWidth;
            e.Appearance.DrawString(e.Cache, name, rect);
            string suffix = GetElementSuffix(element);
            if (suffix != string.Empty)
            {
                int nameWidth =
                    (int)Math.Ceiling(e.Graphics.MeasureString(name, lstComplexMembers.Font, lstComplexMembers.Width).Width);
                rect.X += nameWidth;
                e.Appearance.DrawString(e.Cache, suffix, rect);
            }
            // The metric number ends INT_SizeTextRightBorder before the end of the text column.
            // With _LargestTextWidth 200 it starts at 220 - INT_SizeTextRightBorder -
            // _SizeTextWidth.
            int complexityX = _LargestTextWidth + add - INT_SizeTextRightBorder - _SizeTextWidth;
            Rectangle complRect = new Rectangle(new Point(complexityX, y), rect.Size);
            e.Appearance.DrawString(e.Cache, complexity.ToString(), complRect);            
            
            // Continuing the example with X 0: the bar starts at 20 + 320 - 120 = 220, and its
            // width becomes 120 - (20 + 20) = 80.
            int rectX = right + width - toEnd;
            toEnd -= right + add;
            Rectangle outlineRectangle = new Rectangle(rectX, y, toEnd, e.Bounds.Height);
            PaintComplexity(complexity, e.Graphics, outlineRectangle);
        }        
        private void lstComplMembers_SelectedIndexChanged(object sender, EventArgs e)
        {
            
        }

        private void lstComplMembers_Resize(object sender, EventArgs e)
        {
            lstComplexMembers.Invalidate();
        }

        /// <summary>
        /// Moves the editor to the double-clicked member. It uses the member's first child when
        /// that child has a view, otherwise the member itself, and places an empty selection at the
        /// start of its range. The member is then marked as active without scrolling the list.
        /// </summary>
        private void lstComplexMembers_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (lstComplexMembers == null || lstComplexMembers.Items == null) return;
            Point pt = e.Location;
            int index = lstComplexMembers.IndexFromPoint(pt);
            if (index < 0 || lstComplexMembers.Items.Count < index) return;
            LanguageElement lel = lstComplexMembers.Items[index] as LanguageElement;
            if (lel == null) return;
            LanguageElement child = lel.FirstChild;
            if (child == null || child.View == null)
            {
                child = lel;
            }
            SourcePoint sourcePoint = child.Range.Start;
            SourcePoint endPoint = child.Range.End;
            if (child.View == null ) return;
            child.View.EnsureSpanIsVisible(sourcePoint.Line, sourcePoint.Offset, endPoint.Line, endPoint.Offset);
            // A zero-length range, so the caret is placed at the start of the range without
            // selecting text.
            SourceRange range = new SourceRange(sourcePoint.Line, sourcePoint.Offset, sourcePoint.Line, sourcePoint.Offset);            
            child.View.Select(range);
            TextView tv = CodeRush.TextViews.Active;
            if (tv == null) return;
            Point endCaretPosition = tv.GetPoint(sourcePoint);
            Rectangle r = new Rectangle(endCaretPosition.X - INT_LocatorRadius,
                                        endCaretPosition.Y - INT_LocatorRadius,
                                        INT_LocatorDiameter, INT_LocatorDiameter);

            if (lel == null) return;
            SetActiveMemberAfterCaretMovedCore(lel, false);
        }

        private void _PopupTypesEdit_Paint(object sender, PaintEventArgs e)
        {
            // The summary text is drawn at (10, 10) on the collapsed popup edit using its own font
            // and foreground colour.
            string text = SetTypeEditText();
            e.Graphics.SmoothingMode = SmoothingMode.None;

            using (Brush brush = new SolidBrush(_PopupTypesEdit.ForeColor))
            {
                e.Graphics.DrawString(text, _PopupTypesEdit.Font, brush, 10, 10);
            } 
        }

        private void _PopupMembersEdit_Paint(object sender, PaintEventArgs e)
        {
            // The member summary is drawn at the same offset, with the font and colour read from
            // _PopupTypesEdit.
            string text = SetMemberEditText();
            e.Graphics.SmoothingMode = SmoothingMode.None;

            using (Brush brush = new SolidBrush(_PopupTypesEdit.ForeColor))
            {
                e.Graphics.DrawString(text, _PopupTypesEdit.Font, brush, 10, 10);
            }            
        }

        private void events_DocumentActivated(DocumentEventArgs ea)
		{
        }

        private void buttonEdit1_MouseClick(object sender, MouseEventArgs e)
        {
            MoreLessClick();
        }

        /// <summary>
        /// Both popup edits are shown or hidden together, depending on whether the members edit is
        /// visible. The button glyph is Plus when they are hidden and Minus when they are shown,
        /// matching the initial Minus state.
        /// </summary>
        void MoreLessClick()
        {            
            if (PopupMembersEdit.Visible)
            {
                _PopupTypesEdit.Hide();
                PopupMembersEdit.Hide();
                _TopPanelMoreLess.Properties.Buttons[0].Kind = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Plus;
            }
            else
            {
                _PopupTypesEdit.Show();
                PopupMembersEdit.Show();
                _TopPanelMoreLess.Properties.Buttons[0].Kind = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Minus;
            }
        }

        private void simpleButton1_Click(object sender, EventArgs e)
        {
            // Acts only when IsUserInvoke is true; it then does a full rebuild and resynchronises
            // the focused type and member with the caret.
            if (!IsUserInvoke) return;
            RefreshTreeList();
            TreeList.ExpandAll();
            SetActiveTypeAfterCaretMoved();
            SetActiveMemberAfterCaretMoved();            
        }

        void RefreshTreeListIfNeeded()
        {
            TextDocument textDocument = CodeRush.Documents.ActiveTextDocument;
            TreeListNode focusedNode = TreeList.FocusedNode;
            LanguageElement node = focusedNode != null ? focusedNode.Tag as LanguageElement : null;
            // The tree is rebuilt only if the focused node's element belongs to a different file
            // than the active one.
            if (node != null && node.FileNode != null && node.FileNode == CodeRush.Source.ActiveFileNode)
            {
                return;
            }
            LoadFromDocument(textDocument);
        }

        void RefreshTreeList()
        {
            TextDocument textDocument = CodeRush.Documents.ActiveTextDocument;
            LoadFromDocument(textDocument);
        }

        /// <summary>
        /// Goes through LoadFromDocumentForCheckedClick, which keeps the user's focused type
        /// instead of jumping to the caret's type.
        /// </summary>
        void RefreshTreeListWithoutParse()
        {
            TextDocument textDocument = CodeRush.Documents.ActiveTextDocument;
            LoadFromDocumentForCheckedClick(textDocument);
        }

        /// <summary>
        /// Toggles the Refresh button. Hiding it shrinks the panel to the toggle button's height
        /// with a Minus glyph; showing it restores the 45 px height with a Plus glyph.
        /// </summary>
        void BottomPanelMoreLessClick()
        {            
            if (btnRefresh.Visible)
            {                
                btnRefresh.Hide();
                btnBottomPanelMoreLess.Properties.Buttons[0].Kind = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Minus;
                pnlBottomPanel.Height = btnBottomPanelMoreLess.Height;               
            }
            else
            {                
                btnRefresh.Show();
                btnBottomPanelMoreLess.Properties.Buttons[0].Kind = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Plus;
                pnlBottomPanel.Height = 45;                
            }
        }

        private void btnBottomPanelMoreLess_MouseClick(object sender, MouseEventArgs e)
        {
            BottomPanelMoreLessClick();
        }

        private void checkEdit1_CheckedChanged(object sender, EventArgs e)
        {
            // In Auto mode the Refresh button is disabled, and the choice is stored in
            // CalculateOption.
            if (chkAutoRefresh.Checked)
            {
                btnRefresh.Enabled = false;                
                CalculateOption = CalculateOption.Auto;
            }
            else
            {
                btnRefresh.Enabled = true;                
                CalculateOption = CalculateOption.Manual;
            }
        }

        private void splitter1_DoubleClick(object sender, EventArgs e)
        {
            // Double-clicking the splitter hides or shows the tree panel.
            pnlLeft.Visible = !pnlLeft.Visible;
        }

        private void events_TextDocumentActivated(TextDocumentEventArgs ea)
        {
            // Only records the activation; the rebuild happens on the next caret move, in
            // events_CaretMoved.
            _OnActivated = true;            
        }        

        private void _PopupTypesEdit_QueryCloseUp(object sender, CancelEventArgs e)
        {
            // Keeps the types popup open while the metric combo's own dropdown is open.
            if (cmbTypesMetric.IsPopupOpen)
            {
                e.Cancel = true;
            }
        }

        private void PopupMembersEdit_QueryCloseUp(object sender, CancelEventArgs e)
        {
            // Keeps the members popup open while its metric combo's own dropdown is open.
            if (cmbMemberMetric.IsPopupOpen)
            {
                e.Cancel = true;
            }
        }
        #endregion  

        #endregion  
    }
}
