/*
 * Options page that lists the code cleanup rules for the selected language in a tree list, lets
 * the user toggle and reorder them, and shows the selected rule's advanced options control in the
 * lower panel. The PreparePage and options-changed events call Reload, which resets the service
 * and rebuilds the list. LanguageChange rebuilds the list without resetting. Each node's Tag holds
 * its rule and its "Rule" cell holds the enabled value. CommitChanges copies cell values and node
 * positions back to the rules, commits every cached advanced page, stores both checkboxes and
 * saves.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.Utils;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.LookAndFeel;

namespace CR_CodeCleanup
{

	[UserLevel(UserLevel.NewUser)]
	public class OptCodeCleanup : OptionsPage
	{
		/// <summary>
		/// Created lazily by the Service property; all rule loading and saving goes through this
		/// one instance.
		/// </summary>
		private CodeCleanupService _Service;
		/// <summary>
		/// Cache of advanced option controls keyed by language and rule, filled by
		/// GetAdvancedOptionsPage and committed all at once in CommitChanges.
		/// </summary>
		private CleanupPagesByLanguage _AdvancedOptions;

		protected override void Initialize()
		{
			_AdvancedOptions = new CleanupPagesByLanguage();
			base.Initialize();

			// Replaces the fixed system colors set in InitializeComponent with the colors of the
			// active look-and-feel, for both the focused row and the focused cell.
			tlRules.Appearance.FocusedRow.BackColor = LookAndFeelHelper.GetSystemColor(UserLookAndFeel.Default.ActiveLookAndFeel, SystemColors.Highlight);
			tlRules.Appearance.FocusedRow.ForeColor = LookAndFeelHelper.GetSystemColor(UserLookAndFeel.Default.ActiveLookAndFeel, SystemColors.HighlightText);

			tlRules.Appearance.FocusedCell.BackColor = LookAndFeelHelper.GetSystemColor(UserLookAndFeel.Default.ActiveLookAndFeel, SystemColors.Highlight);
			tlRules.Appearance.FocusedCell.ForeColor = LookAndFeelHelper.GetSystemColor(UserLookAndFeel.Default.ActiveLookAndFeel, SystemColors.HighlightText);
		}

		public static string GetCategory()
		{
			return @"Editor\Code Cleanup";
		}

		public static string GetPageName()
		{
			return "Rules";
		}

		private ParserLanguageID GetLanguageId(string language)
		{
			// A null or empty name maps to None.
			if (string.IsNullOrEmpty(language))
				return ParserLanguageID.None;
			// "C/C++" is matched here and is not passed to ParserLanguage.FromString.
			if (language == "C/C++")
				return ParserLanguageID.C_Cpp;
			return ParserLanguage.FromString(language);
		}

		private void InitializeList(string language)
		{
			ParserLanguageID id = GetLanguageId(language);
			try
			{
				// Nodes are cleared before settings are read, so a null settings result leaves an
				// empty list. The finally block still ends the unbound load on that early return.
				tlRules.Nodes.Clear();
				tlRules.BeginUnboundLoad();

				CodeCleanupSettings values = Service.GetCleanupRules(id);
				if (values == null)
					return;

				chkApplyFormatting.Checked = values.ApplyFormatting;
				chkShowConfirmation.Checked = values.EnableConfirmation;

				if (values.GetEnumerator() != null)
					foreach (CodeCleanupRuleBase rule in values)
						tlRules.AppendNode(new object[] { rule.Enabled }, null).Tag = rule;
			}
			finally
			{
				tlRules.EndUnboundLoad();
			}
		}

		private void EnableButtons(TreeListNode node)
		{
			// Down is enabled only when a sibling follows the node, and Up only when one precedes
			// it. Both are disabled when no node is given.
			btnDown.Enabled = (node != null) && (node.NextNode != null);
			btnUp.Enabled = (node != null) && (node.PrevNode != null);
		}

		private void Reload(string languageID)
		{
			// The service is reset before the list is rebuilt. The focused-node handler is then
			// run by hand so the advanced panel matches the node that has focus after the reload.
			Service.ResetCleanupRules();
			InitializeList(languageID);
			EnableButtons(tlRules.FocusedNode);
			if (tlRules.FocusedNode != null)
				tlRules_FocusedNodeChanged(tlRules, new FocusedNodeChangedEventArgs(null, tlRules.FocusedNode));
		}

		public override void OnRestoreDefaults()
		{
			// Each rule's cell returns to its default value. Its advanced page, created here if
			// not yet cached, restores its defaults and commits them to the rule right away.
			foreach (TreeListNode node in tlRules.Nodes)
			{
				CodeCleanupRuleBase rule = node.Tag as CodeCleanupRuleBase;
				if (rule != null)
				{
					node.SetValue("Rule", rule.DefaultValue);

					AdvancedCleanupRuleControl page = GetAdvancedOptionsPage(rule);
					if (page != null)
					{
						page.RestoreDefaults();
						page.CommitChanges(rule);
					}
				}
			}

			// The formatting checkbox is stored on the current language's settings before the
			// service saves.
			Service.GetCleanupRules(GetLanguageId(LanguageID)).ApplyFormatting = chkApplyFormatting.Checked;
			Service.SaveCodeCleanup();
			base.OnRestoreDefaults();
		}

		protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
		{
			Reload(ea.Page.LanguageID);
		}


		private CodeCleanupService Service
		{
			get
			{
				if (_Service == null)
					_Service = new CodeCleanupService();
				return _Service;
			}
		}

		private void CodeClenupOptionsPage_PreparePage(object sender, OptionsPageStorageEventArgs ea)
		{
			Reload(ea.Page.LanguageID);
		}

		private void CodeClenupOptionsPage_CommitChanges(object sender, CommitChangesEventArgs ea)
		{
			// Writes each node's cell value back to its rule and records the node's current
			// position as the rule's Index, so Up and Down moves are kept. Example: moving the
			// third rule up once gives it Index 1.
			foreach (TreeListNode node in tlRules.Nodes)
			{
				CodeCleanupRuleBase rule = node.Tag as CodeCleanupRuleBase;
				if (rule != null)
				{
					rule.Value = node.GetValue("Rule");
					rule.Index = tlRules.Nodes.IndexOf(node);
				}
			}

			// Every cached page is committed, including pages cached under other languages visited
			// on this page.
			foreach (CleanupPagesByRule pagesByRule in _AdvancedOptions.Values)
				foreach (var pair in pagesByRule)
					pair.Value.CommitChanges(pair.Key);

			// Both checkboxes go to the settings of the currently selected language, and then
			// everything is saved.
			Service.GetCleanupRules(GetLanguageId(LanguageID)).ApplyFormatting = chkApplyFormatting.Checked;
			Service.GetCleanupRules(GetLanguageId(LanguageID)).EnableConfirmation = chkShowConfirmation.Checked;
			Service.SaveCodeCleanup();
		}

		private void CodeClenupOptionsPage_LanguageChange(object sender, LanguageChangedEventArgs ea)
		{
			// Unlike Reload, this does not reset the service or refresh the advanced panel.
			InitializeList(ea.LanguageID);
			EnableButtons(tlRules.FocusedNode);
		}

		private void CodeClenupOptionsPage_RestoreDefaults(object sender, OptionsPageEventArgs ea)
		{
			// Restores only the UI state: confirmation is turned on and each rule cell is set to
			// its default. Nothing is saved here.
			chkShowConfirmation.Checked = true;
			foreach (TreeListNode node in tlRules.Nodes)
			{
				CodeCleanupRuleBase rule = node.Tag as CodeCleanupRuleBase;
				if (rule != null)
					node.SetValue("Rule", rule.DefaultValue);
			}
		}

		private void tlRules_CustomNodeCellEdit(object sender, GetCustomNodeCellEditEventArgs e)
		{
			CodeCleanupRuleBase rule = e.Node.Tag as CodeCleanupRuleBase;
			if (rule == null)
				return;

			// A new editor item is made for each rule cell, so the checkbox caption shows that
			// rule's name with the glyph on the left.
			CustomRepositoryItemCheckEdit checkEdit = new CustomRepositoryItemCheckEdit();
			checkEdit.GlyphAlignment = HorzAlignment.Near;
			checkEdit.Caption = rule.Name;
			e.RepositoryItem = checkEdit;
		}

		public class CustomRepositoryItemCheckEdit : RepositoryItemCheckEdit
		{
			/// <summary>
			/// Each repository item owns one editor instance and returns it from every CreateEditor
			/// call.
			/// </summary>
			private CheckEditClickByGlyph _Editor = new CheckEditClickByGlyph();

			public override BaseEdit CreateEditor()
			{
				return _Editor;
			}
		}

		public class CheckEditClickByGlyph : CheckEdit
		{
			protected override void OnMouseDown(MouseEventArgs e)
			{
				// A click inside the editor but outside the check glyph is swallowed, so clicking
				// the caption text does not toggle the rule. Clicks on the glyph reach the base
				// handler.
				Rectangle glyphBounds = ((CheckEditViewInfo)GetViewInfo()).CheckInfo.GlyphRect;
				Rectangle bounds = new Rectangle(new Point(0, 0), this.Size);
				if (!glyphBounds.Contains(e.Location) && bounds.Contains(e.Location))
					return;
				base.OnMouseDown(e);
			}
		}

		private AdvancedCleanupRuleControl GetAdvancedOptionsPage(CodeCleanupRuleBase rule)
		{
			if (rule == null)
				return null;

			// Pages are looked up by current language and rule. On a miss, the service is asked
			// for a page, which is null when the rule has none. A new page is initialized from the
			// rule once and then cached.
			AdvancedCleanupRuleControl result = _AdvancedOptions.GetPage(LanguageID, rule);
			if (result != null)
				return result;

			result = Service.GetAdvancedCleanupRuleOptionsPage(rule);
			if (result == null)
				return null;

			result.Initialize(rule);
			_AdvancedOptions.AddPage(LanguageID, rule, result);
			return result;
		}

		private void tlRules_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
		{
			EnableButtons(e.Node);

			// The panel is emptied first, so a node without a rule or without an advanced page
			// leaves it blank.
			pcAdvancedOptions.Controls.Clear();

			if (e.Node == null)
				return;

			CodeCleanupRuleBase rule = e.Node.Tag as CodeCleanupRuleBase;
			if (rule == null)
				return;

			AdvancedCleanupRuleControl advancedOptions = GetAdvancedOptionsPage(rule);
			if (advancedOptions == null)
				return;

			pcAdvancedOptions.Controls.Add(advancedOptions);
			advancedOptions.Dock = DockStyle.Fill;
		}

		private void btnUp_Click(object sender, EventArgs e)
		{
			TreeListNode node = tlRules.FocusedNode;
			if (node == null)
				return;

			// Moves the focused node up one place, for example from index 2 to 1. Button state
			// keeps the first node from being moved.
			tlRules.SetNodeIndex(node, tlRules.Nodes.IndexOf(node) - 1);
			EnableButtons(node);
		}

		private void btnDown_Click(object sender, EventArgs e)
		{
			TreeListNode node = tlRules.FocusedNode;
			if (node == null)
				return;

			// Moves the focused node down one place, for example from index 1 to 2. Button state
			// keeps the last node from being moved.
			tlRules.SetNodeIndex(node, tlRules.Nodes.IndexOf(node) + 1);
			EnableButtons(node);
		}

		public OptCodeCleanup()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		private IContainer components;
		private PanelControl panelControl1;
		private SimpleButton btnDown;
		private SimpleButton btnUp;
		private TreeList tlRules;
		private DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SplitterControl splitter;
		private PanelControl pcAdvancedOptions;
		private TreeListColumn columnRule;
		private PanelControl panelControl2;
		private CheckEdit chkShowConfirmation;
		private CheckEdit chkApplyFormatting;
		#region Component Designer generated code

		private void InitializeComponent() {
			this.repositoryItemCheckEdit = new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemCheckEdit();
			this.panelControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
			this.panelControl2 = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
			this.chkShowConfirmation = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkApplyFormatting = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.btnDown = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.btnUp = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.tlRules = new DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList();
			this.columnRule = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
			this.splitter = new DevExpress.ZenmeRix.Controls.XtraEditors.SplitterControl();
			this.pcAdvancedOptions = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
			this.panelControl1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.panelControl2)).BeginInit();
			this.panelControl2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.chkShowConfirmation.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkApplyFormatting.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tlRules)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pcAdvancedOptions)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// repositoryItemCheckEdit
			// 
			this.repositoryItemCheckEdit.AutoHeight = false;
			this.repositoryItemCheckEdit.Name = "repositoryItemCheckEdit";
			// 
			// panelControl1
			// 
			this.panelControl1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.panelControl1.Controls.Add(this.panelControl2);
			this.panelControl1.Controls.Add(this.btnDown);
			this.panelControl1.Controls.Add(this.btnUp);
			this.panelControl1.Controls.Add(this.tlRules);
			this.panelControl1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelControl1.Location = new System.Drawing.Point(0, 0);
			this.panelControl1.Name = "panelControl1";
			this.panelControl1.Size = new System.Drawing.Size(456, 241);
			this.panelControl1.TabIndex = 1;

			// 
			// panelControl2
			// 
			this.panelControl2.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
			this.panelControl2.Controls.Add(this.chkShowConfirmation);
			this.panelControl2.Controls.Add(this.chkApplyFormatting);
			this.panelControl2.Location = new System.Drawing.Point(6, 5);
			this.panelControl2.Name = "panelControl2";
			this.panelControl2.Size = new System.Drawing.Size(444, 40);
			this.panelControl2.TabIndex = 4;
			// 
			// chkShowConfirmation
			// 
			this.chkShowConfirmation.Dock = System.Windows.Forms.DockStyle.Top;
			this.chkShowConfirmation.Location = new System.Drawing.Point(2, 20);
			this.chkShowConfirmation.Name = "chkShowConfirmation";
			this.chkShowConfirmation.Properties.Caption = "Show confirmation dialog";
			this.chkShowConfirmation.Size = new System.Drawing.Size(440, 18);
			this.chkShowConfirmation.TabIndex = 8;
			this.chkShowConfirmation.ToolTip = "Shows confirmation dialog before applying Code CleanUp";
			// 
			// chkApplyFormatting
			// 
			this.chkApplyFormatting.Dock = System.Windows.Forms.DockStyle.Top;
			this.chkApplyFormatting.Location = new System.Drawing.Point(2, 2);
			this.chkApplyFormatting.Name = "chkApplyFormatting";
			this.chkApplyFormatting.Properties.Caption = "Format code";
			this.chkApplyFormatting.Size = new System.Drawing.Size(440, 18);
			this.chkApplyFormatting.TabIndex = 7;
			this.chkApplyFormatting.ToolTip = "Specifies whether to format the resulting code according to the Code Formatting o" +
				"ptions after a code clean-up operation is performed";
			// 
			// btnDown
			// 
			this.btnDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnDown.Enabled = false;
			this.btnDown.Location = new System.Drawing.Point(376, 76);
			this.btnDown.Name = "btnDown";
			this.btnDown.Size = new System.Drawing.Size(75, 23);
			this.btnDown.TabIndex = 1;
			this.btnDown.Text = "Down";
			this.btnDown.Click += new System.EventHandler(this.btnDown_Click);
			// 
			// btnUp
			// 
			this.btnUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnUp.Enabled = false;
			this.btnUp.Location = new System.Drawing.Point(376, 47);
			this.btnUp.Name = "btnUp";
			this.btnUp.Size = new System.Drawing.Size(75, 23);
			this.btnUp.TabIndex = 0;
			this.btnUp.Text = "Up";
			this.btnUp.Click += new System.EventHandler(this.btnUp_Click);
			// 
			// tlRules
			// 
			this.tlRules.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tlRules.Appearance.FocusedCell.BackColor = System.Drawing.SystemColors.Highlight;
			this.tlRules.Appearance.FocusedCell.ForeColor = System.Drawing.SystemColors.HighlightText;
			this.tlRules.Appearance.FocusedCell.Options.UseBackColor = true;
			this.tlRules.Appearance.FocusedCell.Options.UseForeColor = true;
			this.tlRules.Appearance.FocusedRow.BackColor = System.Drawing.SystemColors.Highlight;
			this.tlRules.Appearance.FocusedRow.ForeColor = System.Drawing.SystemColors.HighlightText;
			this.tlRules.Appearance.FocusedRow.Options.UseBackColor = true;
			this.tlRules.Appearance.FocusedRow.Options.UseForeColor = true;
			this.tlRules.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
			this.tlRules.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] {
            this.columnRule});
			this.tlRules.Location = new System.Drawing.Point(6, 47);
			this.tlRules.Name = "tlRules";
			this.tlRules.OptionsView.ShowButtons = false;
			this.tlRules.OptionsView.ShowColumns = false;
			this.tlRules.OptionsView.ShowHorzLines = false;
			this.tlRules.OptionsView.ShowIndicator = false;
			this.tlRules.OptionsView.ShowRoot = false;
			this.tlRules.Size = new System.Drawing.Size(363, 187);
			this.tlRules.TabIndex = 3;
			this.tlRules.CustomNodeCellEdit += new DevExpress.ZenmeRix.Controls.XtraTreeList.GetCustomNodeCellEditEventHandler(this.tlRules_CustomNodeCellEdit);
			this.tlRules.FocusedNodeChanged += new DevExpress.ZenmeRix.Controls.XtraTreeList.FocusedNodeChangedEventHandler(this.tlRules_FocusedNodeChanged);
			// 
			// columnRule
			// 
			this.columnRule.Caption = "Rule";
			this.columnRule.FieldName = "Rule";
			this.columnRule.Name = "columnRule";
			this.columnRule.OptionsColumn.AllowMove = false;
			this.columnRule.OptionsColumn.AllowMoveToCustomizationForm = false;
			this.columnRule.OptionsColumn.AllowSize = false;
			this.columnRule.OptionsColumn.AllowSort = false;
			this.columnRule.OptionsColumn.ShowInCustomizationForm = false;
			this.columnRule.Visible = true;
			this.columnRule.VisibleIndex = 0;
			// 
			// splitter
			// 
			this.splitter.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter.Location = new System.Drawing.Point(0, 241);
			this.splitter.Name = "splitter";
			this.splitter.Size = new System.Drawing.Size(456, 12);
			this.splitter.TabIndex = 4;
			this.splitter.TabStop = false;
			// 
			// pcAdvancedOptions
			// 
			this.pcAdvancedOptions.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.pcAdvancedOptions.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
			this.pcAdvancedOptions.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pcAdvancedOptions.Location = new System.Drawing.Point(0, 253);
			this.pcAdvancedOptions.Name = "pcAdvancedOptions";
			this.pcAdvancedOptions.Size = new System.Drawing.Size(456, 205);
			this.pcAdvancedOptions.TabIndex = 5;
			// 
			// OptCodeCleanup
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.pcAdvancedOptions);
			this.Controls.Add(this.splitter);
			this.Controls.Add(this.panelControl1);
			this.Name = "OptCodeCleanup";
			this.Size = new System.Drawing.Size(456, 458);
			this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.CodeClenupOptionsPage_CommitChanges);
			this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.CodeClenupOptionsPage_PreparePage);
			this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.CodeClenupOptionsPage_RestoreDefaults);
			this.LanguageChange += new DevExpress.CodeRush.Core.OptionsPage.LanguageChangeEventHandler(this.CodeClenupOptionsPage_LanguageChange);
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
			this.panelControl1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.panelControl2)).EndInit();
			this.panelControl2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.chkShowConfirmation.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkApplyFormatting.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tlRules)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pcAdvancedOptions)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		public static DecoupledStorage Storage {
			// Storage is resolved from the same category and page name that this page reports.
			get { return CodeRush.Options.GetStorage(OptCodeCleanup.GetCategory(), OptCodeCleanup.GetPageName()); }
		}

		public override string Category {
			get { return OptCodeCleanup.GetCategory(); }
		}

		public override string PageName {
			get { return OptCodeCleanup.GetPageName(); }
		}

		public static string FullPath {
			// Joins category and page name with a backslash, giving "Editor\Code Cleanup\Rules",
			// which Show passes to the Options command to open this page.
			get { return OptCodeCleanup.GetCategory() + "\\" + OptCodeCleanup.GetPageName(); }
		}

		public static void Show() {
			CodeRush.Command.Execute("Options", FullPath);
		}

	}
}
