/*
 * Runs a modal dialog that edits one member group: its name, a filter built over the enum-typed
 * criteria, region and comment wrapping, the empty-line count and a checkable list of sorting
 * rules. Each static Show overload builds the form, fills the tree with rules, hands it to
 * ShowInternal and disposes it. ShowInternal copies values back into the group only when the
 * dialog returns OK. A rule's sort options are edited in a popup: EditItem loads the focused rule
 * and stores it in _OldRule, and the popup's Closed handler writes the values back.
 */
using System.Collections.Generic;
using System;
using System.Windows.Forms;
using CR_CodeCleanup.Rules.OrganizeMembers.Criteries;
using DevExpress.CodeRush.Core.CodeCleanup.OrganizeMembers;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

namespace CR_CodeCleanup.Rules.OrganizeMembers
{
	public partial class frmGroupProperties : XtraForm
	{
		/// <summary>
		/// Rule being edited in the popup; set by EditItem and cleared on close, so a close with no
		/// prior EditItem changes no rule.
		/// </summary>
		private SortingRule _OldRule;
		/// <summary>
		/// Last accepted empty-line count; the shared text handler updates it by ref, and
		/// ShowInternal stores it in the group.
		/// </summary>
		private int _LastCountEmptyLines;
		public frmGroupProperties()
		{
			InitializeComponent();
			tlSorting.Appearance.FocusedRow.BackColor = DevExpress.ZenmeRix.Controls.LookAndFeel.LookAndFeelHelper.GetSystemColor(DevExpress.ZenmeRix.Controls.LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel, System.Drawing.SystemColors.Highlight);
			tlSorting.Appearance.FocusedRow.ForeColor = DevExpress.ZenmeRix.Controls.LookAndFeel.LookAndFeelHelper.GetSystemColor(DevExpress.ZenmeRix.Controls.LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel, System.Drawing.SystemColors.HighlightText);
			tlSorting.Appearance.FocusedCell.BackColor = DevExpress.ZenmeRix.Controls.LookAndFeel.LookAndFeelHelper.GetSystemColor(DevExpress.ZenmeRix.Controls.LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel, System.Drawing.SystemColors.Highlight);
			tlSorting.Appearance.FocusedCell.ForeColor = DevExpress.ZenmeRix.Controls.LookAndFeel.LookAndFeelHelper.GetSystemColor(DevExpress.ZenmeRix.Controls.LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel, System.Drawing.SystemColors.HighlightText);

		}

		/// <summary>
		/// Only criteria of enum type become filter columns; a null sequence leaves the filter with
		/// no columns.
		/// </summary>
		public frmGroupProperties(IEnumerable<Criteria> criteries)
			: this()
		{
			tlSorting.AllowDeleteNode = false;
			tlSorting.RepositoryItemPopup.PopupControl = popupSortingProperties;
			tlSorting.RepositoryItemPopup.Closed += RepositoryItemPopup_Closed;
			if (criteries == null)
			{
				return;
			}
			foreach (Criteria criteria in criteries)
			{
				if (criteria.Type == CriteriaType.Enum)
				{
					filterCriteries.FilterColumns.Add(new EnumFilterColumn(criteria));
				}
			}
		}

		/// <summary>
		/// The group's own rules go in as clones checked by their Enabled flag, so a Cancel leaves
		/// them untouched. Then every rule from sRules whose name is not already listed is
		/// appended. For example, a group holding "Name" with sRules "Name" and "Access" gives the
		/// tree a clone of "Name", then "Access".
		/// </summary>
		public static void Show(CriteriaGroup group,IWin32Window owner, IEnumerable<Criteria> criteries, List<SortingRule> sRules)
		{
			frmGroupProperties frm = new frmGroupProperties(criteries);
			frm.teName.Text = group.Name;
			frm.filterCriteries.FilterString = group.Filter;
			frm.chkCommentBefore.Checked = group.CommentBefore;
			frm.teCommentBefore.Text = group.CommentText;
			frm.chkWrapInRegion.Checked = group.WrapInRegion;
			frm.teWrapInRegion.Text = group.RegionText;
			frm.LastCountEmptyLines = group.CountEmptyLinesBetweenMembers;
			frm.teCountEmptyLines.Text = frm.LastCountEmptyLines.ToString();
			// The handler is attached only after the initial text is set, so filling the box does
			// not run the change handler.
			frm.teCountEmptyLines.TextChanged += frm.teCountEmptyLines_TextChanged;
			var ruleNames = new List<string>();
			foreach (var sortingRule in group.SortingList)
			{
				ruleNames.Add(sortingRule.Name);
				TreeListNode node = frm.tlSorting.AppendNode(new object[] { sortingRule.Clone() }, null);
				node.Checked = sortingRule.Enabled;
			}
			foreach (var sortingRule in sRules)
			{
				if (ruleNames.Contains(sortingRule.Name))
				{
					continue;
				}
				// These rules are not cloned, so ShowInternal sets Enabled on the very instances
				// in sRules.
				TreeListNode node = frm.tlSorting.AppendNode(new object[] { sortingRule }, null);
			}
			ShowInternal(group, frm,  owner);
			frm.Dispose();

		}

		/// <summary>
		/// Builds a fresh group with every rule from sRules offered in list order. Returns null on
		/// Cancel.
		/// </summary>
		public static CriteriaGroup Show(IWin32Window owner, IEnumerable<Criteria> criteries, List<SortingRule> sRules)
		{
			frmGroupProperties frm = new frmGroupProperties(criteries);
			CriteriaGroup newGroup = new CriteriaGroup();
			foreach (var sortingRule in sRules)
			{
				TreeListNode node = frm.tlSorting.AppendNode(new object[] { sortingRule }, null);
			}
			frm.teCountEmptyLines.TextChanged += frm.teCountEmptyLines_TextChanged;
			bool accepted = ShowInternal(newGroup, frm, owner);
			frm.Dispose();
			if (!accepted)
			{
				return null;
			}
			return newGroup;
		}

		/// <summary>
		/// Returns false without touching the group unless the dialog closed with OK. Rules are
		/// collected in tree order, each taking its node's check state as Enabled. Nodes not
		/// holding a SortingRule are skipped.
		/// </summary>
		private static bool ShowInternal(CriteriaGroup group, frmGroupProperties form, IWin32Window owner)
		{
			if (form.ShowDialog(owner) != DialogResult.OK)
			{
				return false;
			}
			group.Name = form.GroupName;
			group.Filter = form.CriteriaFilter;
			group.WrapInRegion = form.chkWrapInRegion.Checked;
			group.RegionText = form.teWrapInRegion.Text;
			group.CommentBefore = form.chkCommentBefore.Checked;
			group.CommentText = form.teCommentBefore.Text;
			group.CountEmptyLinesBetweenMembers = form.LastCountEmptyLines;
			List<SortingRule> res = new List<SortingRule>();
			foreach (TreeListNode node in form.tlSorting.Nodes)
			{
				SortingRule rule = TreeListWithButtons.GetValueFromNode(node) as SortingRule;
				if (rule == null)
				{
					continue;
				}
				rule.Enabled = node.Checked;
				res.Add(rule);
			}
			group.AssignRules(res);
			return true;
		}

		public string CriteriaFilter
		{
			get
			{
				return filterCriteries.FilterString;
			}
		}

		public string GroupName
		{
			get
			{
				return teName.Text;
			}
		}

		private void tlSorting_GetPreviewText(object sender, DevExpress.ZenmeRix.Controls.XtraTreeList.GetPreviewTextEventArgs e)
		{
			if (e.Node == null)
			{
				return;
			}
			SortingRule rule = TreeListWithButtons.GetValueFromNode(e.Node) as SortingRule;
			if (rule == null)
			{
				return;
			}
			// For example, UpToDown true and NotComparableToUp false give "Order: Ascending, Not
			// sorted position: Down".
			e.PreviewText = string.Format("Order: {0}, Not sorted position: {1}", rule.UpToDown ? "Ascending" : "Descending", rule.NotComparableToUp ? "Up" : "Down");
		}

		private void RepositoryItemPopup_Closed(object sender, ClosedEventArgs e)
		{
			if (_OldRule == null)
			{
				return;
			}
			_OldRule.UpToDown = sortingProperties.Asceding;
			_OldRule.NotComparableToUp = sortingProperties.UnsortedToUp;
			_OldRule = null;
		}

		/// <summary>
		/// Shared by the button click and both double-click handlers; it only loads the popup, and
		/// the changes are applied when the popup closes.
		/// </summary>
		void EditItem()
		{
			SortingRule rule = tlSorting.FocusedItem as SortingRule;
			if (rule == null)
			{
				return;
			}
			sortingProperties.Asceding = rule.UpToDown;
			sortingProperties.UnsortedToUp = rule.NotComparableToUp;
			_OldRule = rule;
		}

		private void tlSorting_ButtonEditClick(object sender, DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPressedEventArgs e)
		{
			EditItem();
		}

		private void teCountEmptyLines_TextChanged(object sender, EventArgs e)
		{
			// Passes the editor, this handler and the count field by ref, so the shared routine
			// can update _LastCountEmptyLines.
			ctlOrganizeMembersOptions.teCountEmptyLines_TextChanged(teCountEmptyLines, teCountEmptyLines_TextChanged, "members", ref _LastCountEmptyLines);
		}

		private int LastCountEmptyLines
		{
			get
			{
				return _LastCountEmptyLines;
			}
			set
			{
				_LastCountEmptyLines = value;
			}
		}

		private void tlSorting_RepositoryItemDoubleClick(object sender, EventArgs e)
		{
			EditItem();
		}

		private void tlSorting_DoubleClick(object sender, EventArgs e)
		{
			EditItem();
		}

	}
}
