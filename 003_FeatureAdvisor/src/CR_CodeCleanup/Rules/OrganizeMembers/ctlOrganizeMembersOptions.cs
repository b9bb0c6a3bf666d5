/*
 * An options page for editing member-ordering groups, one list per C# scope. Selecting a scope in
 * the nav bar first stores the checkbox in the previous scope's list, then rebuilds the tree from
 * the selected scope's CriteriaGroups. Initialize loads a Clone of the rule's settings into
 * _GroupsByScopes, and all edits go to that copy. CommitChanges writes a fresh Clone back to the
 * rule. CustomFilterControl resets a clause's value to the column default whenever its operator or
 * property changes.
 */
namespace CR_CodeCleanup.Rules.OrganizeMembers {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Linq;
	using DevExpress.ZenmeRix.Controls.Utils;
	using DevExpress.ZenmeRix.Controls.XtraEditors;
	using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
	using DevExpress.ZenmeRix.Controls.XtraNavBar;
	using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
	using CR_CodeCleanup.Rules.OrganizeMembers.Criteries;
	using DevExpress.ZenmeRix.Controls.XtraTreeList;
	using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
	using DevExpress.ZenmeRix.Controls.XtraEditors.Filtering;
	using DevExpress.ZenmeRix.Controls.Data.Filtering;
	using DevExpress.CodeRush.Core;
	using DevExpress.CodeRush.Core.CodeCleanup.OrganizeMembers;
	using DevExpress.CodeRush.Common;
	using DevExpress.CodeRush.PlugInCore;

	[AdvancedOptionsTarget(typeof(OrganizeMembersRule))]
	public class ctlOrganizeMembersOptions : AdvancedCleanupRuleControl
	{
		private CR_CodeCleanup.Rules.OrganizeMembers.TreeListWithButtons tlGroups;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SplitterControl splitterControl1;
		private DevExpress.ZenmeRix.Controls.XtraNavBar.NavBarGroup navBarScopeGroup;
		private System.ComponentModel.IContainer components;
		private DevExpress.ZenmeRix.Controls.XtraNavBar.NavBarControl navBarControl1;
		/// <summary>
		/// Working copy of every scope's groups. Initialize and RestoreDefaults replace it, and
		/// CommitChanges copies it back to the rule.
		/// </summary>
		private CriteriaGroupsByScope _GroupsByScopes;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblCountEmptyLines;
		private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit teCountEmptyLines;
		/// <summary>
		/// Set only by navBarScopeGroup_ItemChanged. It chooses which criteria, sorting rules and
		/// group list the add, edit, move and delete handlers use.
		/// </summary>
		private CriteriaScope _CurrentScope;
		private DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl panelControl1;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkSortFieldsInitializedDangerously;
		private DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl panelControl2;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton smplAddGroup;
		/// <summary>
		/// Alias of the list in _GroupsByScopes for _CurrentScope. It is null until the first scope
		/// load.
		/// </summary>
		private CriteriaGroups _CurrentCriteriaGroups;
		
		public ctlOrganizeMembersOptions() {
			InitializeComponent();
			// Takes the focused row and cell colours from the active skin's system highlight
			// colours.
			tlGroups.Appearance.FocusedRow.BackColor = DevExpress.ZenmeRix.Controls.LookAndFeel.LookAndFeelHelper.GetSystemColor(DevExpress.ZenmeRix.Controls.LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel, System.Drawing.SystemColors.Highlight);
			tlGroups.Appearance.FocusedRow.ForeColor = DevExpress.ZenmeRix.Controls.LookAndFeel.LookAndFeelHelper.GetSystemColor(DevExpress.ZenmeRix.Controls.LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel, System.Drawing.SystemColors.HighlightText);
			tlGroups.Appearance.FocusedCell.BackColor = DevExpress.ZenmeRix.Controls.LookAndFeel.LookAndFeelHelper.GetSystemColor(DevExpress.ZenmeRix.Controls.LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel, System.Drawing.SystemColors.Highlight);
			tlGroups.Appearance.FocusedCell.ForeColor = DevExpress.ZenmeRix.Controls.LookAndFeel.LookAndFeelHelper.GetSystemColor(DevExpress.ZenmeRix.Controls.LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel, System.Drawing.SystemColors.HighlightText);

			_GroupsByScopes = new CriteriaGroupsByScope();
			// Each scope's enum value also serves as its image index in the nav bar's SmallImages
			// list, and its caption is the enum name.
			foreach (CriteriaScope scope in OrganizeMembersHelper.GetScopesForCSharp()) {
				NavBarItemLink item = this.navBarScopeGroup.AddItem();
				item.Item.Caption = scope.ToString();
				item.Item.Tag = scope;
				item.Item.SmallImageIndex = (int)scope;
			}
			// The first link is selected before ItemChanged is hooked, so this selection does not
			// rebuild the tree; Initialize fills it later.
			navBarScopeGroup.SelectedLinkIndex = 0;
			navBarScopeGroup.ItemChanged += navBarScopeGroup_ItemChanged;

			this.tlGroups.AllowDeleteNode = true;
		}


		/// <summary>
		/// Lays out the nav bar on the left, then a splitter, the add-group button panel on top,
		/// the group tree filling the centre, and the checkbox and blank-line box at the bottom.
		/// </summary>
		private void InitializeComponent() {
			this.navBarControl1 = new DevExpress.ZenmeRix.Controls.XtraNavBar.NavBarControl();
			this.navBarScopeGroup = new DevExpress.ZenmeRix.Controls.XtraNavBar.NavBarGroup();
			this.splitterControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.SplitterControl();
			this.tlGroups = new CR_CodeCleanup.Rules.OrganizeMembers.TreeListWithButtons();
			this.lblCountEmptyLines = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.teCountEmptyLines = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			this.panelControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
			this.chkSortFieldsInitializedDangerously = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.smplAddGroup = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.panelControl2 = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.navBarControl1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tlGroups)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.teCountEmptyLines.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
			this.panelControl1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.chkSortFieldsInitializedDangerously.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.panelControl2)).BeginInit();
			this.panelControl2.SuspendLayout();
			this.SuspendLayout();
			// 
			// navBarControl1
			// 
			this.navBarControl1.ActiveGroup = this.navBarScopeGroup;
			this.navBarControl1.AllowSelectedLink = true;
			this.navBarControl1.ContentButtonHint = null;
			this.navBarControl1.Dock = System.Windows.Forms.DockStyle.Left;
			this.navBarControl1.Groups.AddRange(new DevExpress.ZenmeRix.Controls.XtraNavBar.NavBarGroup[] {
            this.navBarScopeGroup});
			this.navBarControl1.Location = new System.Drawing.Point(0, 0);
			this.navBarControl1.Name = "navBarControl1";
			this.navBarControl1.OptionsNavPane.ExpandedWidth = 140;
			this.navBarControl1.Size = new System.Drawing.Size(140, 376);
			this.navBarControl1.SmallImages = this.Images16x16;
			this.navBarControl1.TabIndex = 0;
			this.navBarControl1.Text = "navBarControl1";
			// 
			// navBarScopeGroup
			// 
			this.navBarScopeGroup.Caption = "Scope";
			this.navBarScopeGroup.Expanded = true;
			this.navBarScopeGroup.Name = "navBarScopeGroup";
			this.navBarScopeGroup.SelectedLinkIndex = 1;
			// 
			// splitterControl1
			// 
			this.splitterControl1.Location = new System.Drawing.Point(140, 0);
			this.splitterControl1.Name = "splitterControl1";
			this.splitterControl1.Size = new System.Drawing.Size(12, 376);
			this.splitterControl1.TabIndex = 2;
			this.splitterControl1.TabStop = false;
			// 
			// tlGroups
			// 
			this.tlGroups.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlGroups.Location = new System.Drawing.Point(152, 28);
			this.tlGroups.Name = "tlGroups";
			this.tlGroups.OptionsBehavior.AllowExpandOnDblClick = false;
			this.tlGroups.OptionsPrint.UsePrintStyles = true;
			this.tlGroups.OptionsView.AutoCalcPreviewLineCount = true;
			this.tlGroups.OptionsView.ShowColumns = false;
			this.tlGroups.OptionsView.ShowHorzLines = false;
			this.tlGroups.OptionsView.ShowIndicator = false;
			this.tlGroups.OptionsView.ShowPreview = true;
			this.tlGroups.OptionsView.ShowRoot = false;
			this.tlGroups.OptionsView.ShowVertLines = false;
			this.tlGroups.ShowButtonMode = DevExpress.ZenmeRix.Controls.XtraTreeList.ShowButtonModeEnum.Default;
			this.tlGroups.Size = new System.Drawing.Size(592, 278);
			this.tlGroups.TabIndex = 4;
			
			this.tlGroups.ButtonEditClick += new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPressedEventHandler(this.tlGorups_ButtonEditClick);
			this.tlGroups.ButtonUpClick += new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPressedEventHandler(this.tlGroups_ButtonUpDownClick);
			this.tlGroups.ButtonDownClick += new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPressedEventHandler(this.tlGroups_ButtonUpDownClick);
			this.tlGroups.ButtonDeleteClick += new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPressedEventHandler(this.tlGorups_ButtonDeleteClick);

			this.tlGroups.RepositoryItemDoubleClick += new System.EventHandler(this.tlGroups_RepositoryItemDoubleClick);
			this.tlGroups.GetPreviewText += tlGorups_GetPreviewText;
			this.tlGroups.DoubleClick += this.tlGroups_DoubleClick;
			
			// 
			// lblCountEmptyLines
			// 
			this.lblCountEmptyLines.Location = new System.Drawing.Point(5, 38);
			this.lblCountEmptyLines.Name = "lblCountEmptyLines";
			this.lblCountEmptyLines.Size = new System.Drawing.Size(175, 13);
			this.lblCountEmptyLines.TabIndex = 5;
			this.lblCountEmptyLines.Text = "Count of blank lines between groups";
			// 
			// teCountEmptyLines
			// 
			this.teCountEmptyLines.EditValue = "";
			this.teCountEmptyLines.Location = new System.Drawing.Point(276, 35);
			this.teCountEmptyLines.Name = "teCountEmptyLines";
			this.teCountEmptyLines.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.teCountEmptyLines.Size = new System.Drawing.Size(46, 20);
			this.teCountEmptyLines.TabIndex = 6;
			this.teCountEmptyLines.TextChanged += new System.EventHandler(this.teCountEmptyLines_TextChanged);
			// 
			// panelControl1
			// 
			this.panelControl1.Controls.Add(this.chkSortFieldsInitializedDangerously);
			this.panelControl1.Controls.Add(this.lblCountEmptyLines);
			this.panelControl1.Controls.Add(this.teCountEmptyLines);
			this.panelControl1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelControl1.Location = new System.Drawing.Point(152, 306);
			this.panelControl1.Name = "panelControl1";
			this.panelControl1.Size = new System.Drawing.Size(592, 70);
			this.panelControl1.TabIndex = 7;
			// 
			// chkSortFieldsInitializedDangerously
			// 
			this.chkSortFieldsInitializedDangerously.AutoSizeInLayoutControl = true;
			this.chkSortFieldsInitializedDangerously.Location = new System.Drawing.Point(2, 5);
			this.chkSortFieldsInitializedDangerously.Name = "chkSortFieldsInitializedDangerously";
			this.chkSortFieldsInitializedDangerously.Properties.Caption = "Sort initialized fields (may break program logic)";
			this.chkSortFieldsInitializedDangerously.Size = new System.Drawing.Size(582, 19);
			this.chkSortFieldsInitializedDangerously.TabIndex = 7;
			// 
			// smplAddGroup
			// 
			this.smplAddGroup.Dock = System.Windows.Forms.DockStyle.Left;
			this.smplAddGroup.ImageIndex = 142;
			this.smplAddGroup.ImageList = this.Images16x16;
			this.smplAddGroup.Location = new System.Drawing.Point(2, 2);
			this.smplAddGroup.Name = "smplAddGroup";
			this.smplAddGroup.Size = new System.Drawing.Size(27, 24);
			this.smplAddGroup.TabIndex = 13;
			this.smplAddGroup.Click += new System.EventHandler(this.smplAddGroup_Click);
			// 
			// panelControl2
			// 
			this.panelControl2.Controls.Add(this.smplAddGroup);
			this.panelControl2.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelControl2.Location = new System.Drawing.Point(152, 0);
			this.panelControl2.Name = "panelControl2";
			this.panelControl2.Size = new System.Drawing.Size(592, 28);
			this.panelControl2.TabIndex = 14;
			// 
			// ctlOrganizeMembersOptions
			// 
			this.Controls.Add(this.tlGroups);
			this.Controls.Add(this.panelControl2);
			this.Controls.Add(this.panelControl1);
			this.Controls.Add(this.splitterControl1);
			this.Controls.Add(this.navBarControl1);
			this.Name = "ctlOrganizeMembersOptions";
			this.Size = new System.Drawing.Size(744, 376);
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.navBarControl1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tlGroups)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.teCountEmptyLines.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
			this.panelControl1.ResumeLayout(false);
			this.panelControl1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.chkSortFieldsInitializedDangerously.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.panelControl2)).EndInit();
			this.panelControl2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		/// <summary>
		/// Returns None when the nav bar has no links or the selected item has no Tag. If no link
		/// is selected, it selects the first one and uses its scope.
		/// </summary>
		private CriteriaScope GetSelectedScope() {
			NavLinkCollection navLinkCollection = navBarScopeGroup.ItemLinks;
			if (navLinkCollection == null || navLinkCollection.Count == 0)
				return CriteriaScope.None;
			NavBarItemLink itemLink = navBarScopeGroup.SelectedLink;
			if (itemLink == null)
				itemLink = navBarScopeGroup.SelectedLink = navLinkCollection[0];
			NavBarItem item = itemLink.Item;
			if (item == null || item.Tag == null)
				return CriteriaScope.None;
			return (CriteriaScope)item.Tag;
		}

		/// <summary>
		/// Filters the provider's criteria down to those whose Scope equals _CurrentScope. The
		/// result is what the group dialog offers.
		/// </summary>
		private List<Criteria> GetScopeCriteries() {
			List<Criteria> scopeCriteries = new List<Criteria>();
			foreach (Criteria c in OrganizeMembersProviderHelper.Criteries)
				if (c.Scope == _CurrentScope)
					scopeCriteries.Add(c);
			return scopeCriteries;
		}
		/// <summary>
		/// A sorting rule may list several scopes, so it is kept when any of them matches
		/// _CurrentScope.
		/// </summary>
		private List<SortingRule> GetSortingRules() {
			List<SortingRule> sortingOrders = new List<SortingRule>();
			foreach (SortingRule order in OrganizeMembersProviderHelper.GetSortingRules())
				if (order.Scopes.Contains(_CurrentScope))
					sortingOrders.Add(order);
			return sortingOrders;
		}

		/// <summary>
		/// Ignores any rule that is not an OrganizeMembersRule. Otherwise it reloads the tree for
		/// the selected scope from the cloned settings; the handler does not read the null sender
		/// or args.
		/// </summary>
		public override void Initialize(CodeCleanupRuleBase rule) {
			OrganizeMembersRule organizeMembersRule = rule as OrganizeMembersRule;
			if (organizeMembersRule == null)
				return;
			this._GroupsByScopes = organizeMembersRule.Options.GroupsByScope.Clone();
			navBarScopeGroup_ItemChanged(null, null);
		}


		/// <summary>
		/// Unhooks the ItemChanged handler that the constructor attached.
		/// </summary>
		protected override void Dispose(bool disposing) {
			navBarScopeGroup.ItemChanged -= navBarScopeGroup_ItemChanged;
			
			base.Dispose(disposing);
		}

		/// <summary>
		/// Only the working copy is replaced, so the rule itself keeps its settings until
		/// CommitChanges.
		/// </summary>
		internal override void RestoreDefaults() {
			base.RestoreDefaults();
			this._GroupsByScopes = CriteriaGroupsByScope.GetDefaultSettings();
			// The handler first writes the checkbox into the old _CurrentCriteriaGroups, which
			// belongs to the discarded copy, so the new defaults are unaffected before the tree is
			// reloaded.
			navBarScopeGroup_ItemChanged(this, null);
		}

		/// <summary>
		/// The checkbox is stored in a group list only on a scope switch, so the current scope's
		/// value must be flushed before cloning. The blank-line count is stored on every text
		/// change and needs no flush.
		/// </summary>
		public override void CommitChanges(CodeCleanupRuleBase rule) {
			OrganizeMembersRule organizeMembersRule = rule as OrganizeMembersRule;
			if (organizeMembersRule == null)
				return;
			if (_CurrentCriteriaGroups != null)
				_CurrentCriteriaGroups.SortFieldsInitializedDangerously = chkSortFieldsInitializedDangerously.Checked;
			organizeMembersRule.Options.GroupsByScope = this._GroupsByScopes.Clone();
		}

		private void navBarScopeGroup_ItemChanged(object sender, System.EventArgs e) {
			if(_CurrentCriteriaGroups != null)
				_CurrentCriteriaGroups.SortFieldsInitializedDangerously = chkSortFieldsInitializedDangerously.Checked;

			// The tree is cleared before the scope is read, so it never shows nodes from two
			// scopes.
			tlGroups.ClearNodes();
			_CurrentScope = GetSelectedScope();
			// A scope with no stored groups gets an empty group list, so the tree is empty and the
			// blank-line box and checkbox show that list's values.
			if (!_GroupsByScopes.TryGetValue(_CurrentScope, out _CurrentCriteriaGroups)) {
				_CurrentCriteriaGroups = new CriteriaGroups();
				// Registering the new list makes later adds and setting changes persist in
				// _GroupsByScopes.
				_GroupsByScopes.Add(_CurrentScope, _CurrentCriteriaGroups);
			}
			foreach (CriteriaGroup group in _CurrentCriteriaGroups) {
				tlGroups.AppendNode(group);
			}


			// The handler is detached while the text is set from code, so loading a scope does not
			// run the parse-and-store path.
			teCountEmptyLines.TextChanged -= this.teCountEmptyLines_TextChanged;
			teCountEmptyLines.Text = _CurrentCriteriaGroups.CountEmptyLinesBetweenGroups.ToString();
			teCountEmptyLines.TextChanged += this.teCountEmptyLines_TextChanged;
			chkSortFieldsInitializedDangerously.Checked = _CurrentCriteriaGroups.SortFieldsInitializedDangerously;

		}

		/// <summary>
		/// Opens the group dialog with the current scope's criteria and sorting rules. If it
		/// returns no group, nothing changes.
		/// </summary>
		private void smplAddGroup_Click(object sender, EventArgs e) {
			List<Criteria> scopeCriteries = GetScopeCriteries();
			if (scopeCriteries == null)
				return;
			CriteriaGroup group = frmGroupProperties.Show(this, scopeCriteries, GetSortingRules());
			if (group == null)
				return;
			CriteriaGroups groups;
			if(!_GroupsByScopes.TryGetValue(_CurrentScope, out groups)) {
				groups = new CriteriaGroups();
				_GroupsByScopes.Add(_CurrentScope, groups);
			};
			// Puts the new group right after the focused node in both the tree and the list. For
			// example, a focused node at index 2 moves the new node to 3 and inserts the group at
			// 3. The focused node's index is read after the move, and it is unchanged because the
			// new node lands after it.
			if(tlGroups.FocusedNode != null) {
				TreeListNode parent = tlGroups.FocusedNode.ParentNode;
				
				tlGroups.SetNodeIndex(tlGroups.AppendNode(new object[] { group }, parent), tlGroups.GetNodeIndex(tlGroups.FocusedNode) + 1);
				int index = (parent != null ? parent.Nodes : tlGroups.Nodes).IndexOf(tlGroups.FocusedNode);
				groups.Insert(index + 1, group);
			} else {
				// With no focused node, the group is appended at the end of both the tree and the
				// list.
				tlGroups.AppendNode(group);
				groups.Add(group);
			}
		
		}



		/// <summary>
		/// Edits the focused group in place through the dialog. It does nothing if the focused item
		/// is not a CriteriaGroup.
		/// </summary>
		private void EditItem() {
			if (tlGroups.FocusedItem == null)
				return;
			CriteriaGroup group = tlGroups.FocusedItem as CriteriaGroup;
			if (group == null)
				return;
			List<Criteria> scopeCriteries = GetScopeCriteries();
			if (scopeCriteries == null)
				return;
			frmGroupProperties.Show(group, this, scopeCriteries, GetSortingRules());
		}
		private void tlGorups_ButtonEditClick(object sender, ButtonPressedEventArgs e) {
			EditItem();
		}

		/// <summary>
		/// Removes the focused group from the current scope's data list; this handler does not
		/// touch the tree nodes.
		/// </summary>
		private void tlGorups_ButtonDeleteClick(object sender, ButtonPressedEventArgs e) {
			CriteriaGroup group = tlGroups.FocusedItem as CriteriaGroup;
			if (group == null)
				return;
			CriteriaGroups groups;
			if (_GroupsByScopes.TryGetValue(_CurrentScope, out groups))
				groups.Remove(group);
		}

		/// <summary>
		/// Moves the focused group one place in the data list and stops at either end. With 3
		/// groups, Down at index 2 returns, while Up at index 1 removes the group and reinserts it
		/// at 0.
		/// </summary>
		private void tlGroups_ButtonUpDownClick(object sender, ButtonPressedEventArgs e) {
			CriteriaGroup group = tlGroups.FocusedItem as CriteriaGroup;
			if (group == null)
				return;
			CriteriaGroups groups;
			if (!_GroupsByScopes.TryGetValue(_CurrentScope, out groups))
				return;
			int index = groups.IndexOf(group);
			if (index < 0 || (index == 0 && e.Button.Kind == ButtonPredefines.Up) || (index == groups.Count - 1 && e.Button.Kind != ButtonPredefines.Up))
				return;
			groups.RemoveAt(index);
			if (e.Button.Kind == ButtonPredefines.Up)
				index--;
			else
				index++;
			groups.Insert(index, group);
		}

		/// <summary>
		/// The preview line under each node shows that group's Filter text.
		/// </summary>
		private void tlGorups_GetPreviewText(object sender, GetPreviewTextEventArgs e) {
			CriteriaGroup group = TreeListWithButtons.GetValueFromNode(e.Node) as CriteriaGroup;
			if (group == null)
				return;
			e.PreviewText = group.Filter;
		}

		/// <summary>
		/// Passes the stored count by ref to the shared validator and keeps what comes back. For
		/// example, typing "abc" restores the old text and keeps the old number.
		/// </summary>
		private void teCountEmptyLines_TextChanged(object sender, EventArgs e) {
			int oldValue = _CurrentCriteriaGroups.CountEmptyLinesBetweenGroups;
			teCountEmptyLines_TextChanged(teCountEmptyLines, teCountEmptyLines_TextChanged, "groups", ref oldValue);
			_CurrentCriteriaGroups.CountEmptyLinesBetweenGroups = oldValue;
		}

		/// <summary>
		/// Accepts any non-negative integer, so "0" is stored and "-1" is rejected. On rejection it
		/// detaches the given handler while restoring the old text, so the restore does not
		/// re-enter validation.
		/// </summary>
		public static void teCountEmptyLines_TextChanged(DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit teCountEmptyLines, EventHandler method, string itemsName, ref int oldValue) {
			int value;
			if(!int.TryParse(teCountEmptyLines.Text, out value) || value < 0) {
				teCountEmptyLines.TextChanged -= method;
				teCountEmptyLines.Text = oldValue.ToString();
				teCountEmptyLines.TextChanged += method;
				return;
			} else
				oldValue = value;
		}

		private void tlGroups_DoubleClick(object sender, EventArgs e) {
			EditItem();
		}

		private void tlGroups_RepositoryItemDoubleClick(object sender, EventArgs e) {
			EditItem();
		}
	}

	public class CustomFilterControl : FilterControl {
		public CustomFilterControl()
			: base() {
			this.FilterChanged += new FilterChangedEventHandler(CustomFilterControl_FilterChanged);
		}
		/// <summary>
		/// Makes every combo-box editor in the filter pick-only and non-nullable, and preselects
		/// its first item when it has an owner editor and items.
		/// </summary>
		protected override void InitRepositoryProperties(DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItem ri) {
			RepositoryItemComboBox combobox = ri as RepositoryItemComboBox;
			if (combobox != null) {
				combobox.TextEditStyle = TextEditStyles.HideTextEditor;
				combobox.AllowNullInput = DefaultBoolean.False;
				if (combobox.OwnerEdit != null && combobox.Items.Count > 0)
					combobox.OwnerEdit.SelectedIndex = 0;
			}
		}
		/// <summary>
		/// Acts only on operator or property changes. It resets the clause's first extra operand to
		/// the column's default value, or to null when the property has no filter column.
		/// </summary>
		void CustomFilterControl_FilterChanged(object sender, FilterChangedEventArgs e) {
			if (e.Action != FilterChangedAction.UpdateOperator && e.Action != FilterChangedAction.UpdateProperty)
				return;
			ClauseNode clause = e.CurrentNode as ClauseNode;
			if (clause == null || clause.AdditionalOperands.Count == 0)
				return;
			OperandProperty property = clause.FirstOperand;
			if (property == null)
				return;
			OperandValue value = clause.AdditionalOperands[0] as OperandValue;
			if (value == null)
				return;
			FilterColumnBase column = this.FilterColumns[property] as FilterColumnBase;
			if (column == null)
				value.Value = null;
			else
				value.Value = column.GetDefaultValue();
			// Pushes the reset value into the clause at operand index 0.
			clause.ChangeValue(0, value.Value);
		}
	}
}
