/*
 * Runs a modal wizard where the user picks where duplicate code is consolidated, and returns the
 * chosen ConsolidationPosition or null. ShowWizard stores the consolidation result, hosts a
 * preview hint in the bottom panel, fills the radio group with the enabled target positions and
 * shows the dialog. Each radio item's Value is a BaseWizardTargetPosition whose TreeVisualizer
 * builds the tree of targets. Changing the radio selection rebuilds the tree and reapplies the
 * filter, and focus changes in the tree decide whether Apply is enabled and redraw a preview sized
 * to the document. Typing in the tree or radio group feeds the filter box, which hides nodes that
 * don't match, highlights matches and focuses a recommended node.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Refactor_Consolidation.ConsolidationHint;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;
using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using Refactor_Consolidation;
using Keys = System.Windows.Forms.Keys;
using Helper = Refactor_Consolidation.Helper;

namespace CR_DuplicateCodeUI.Consolidation
{
    public partial class WizardForm : ZenmeRixForm
    {
        #region Private Variables
        /// <summary>
        /// Placeholder shown in the filter box while it is empty. FilterItems, treeList_FilterNode
        /// and treeList_CustomDrawNodeCell all treat this exact text as no filter.
        /// </summary>
        private const string STR_Filter = "Filter";

        private DevExpress.CodeRush.UserControls.TreeListNodePainter _TreeListNodePainter;

        /// <summary>
        /// Hosted inside pnlPreview by SetPreviewHint and used by UpdatePreview, so it must exist
        /// before any UI update runs.
        /// </summary>
        private ConsolidationPreviewHint _PreviewHint;

        /// <summary>
        /// Set by ShowWizard and shared by every later step: the target positions, the preview and
        /// the recommended-node search all read it.
        /// </summary>
        private ConsolidationFileChangeResult _ConsolidationResult;

        /// <summary>
        /// True while the tree is being rebuilt, so that treeList_FocusedNodeChanged skips the
        /// preview refresh for each intermediate focus change; UpdateUI runs once after the build.
        /// </summary>
        private bool _IsUpdating;
        #endregion
        #region Public Methods
        public WizardForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns null in three cases: no target position is enabled, the dialog closes with
        /// anything but OK, or the selected item's Value is not a BaseWizardTargetPosition.
        /// SetPreviewHint must run before PopulateRadioGroup and UpdateUI, because the preview code
        /// dereferences _PreviewHint.
        /// </summary>
        public ConsolidationPosition ShowWizard(ConsolidationFileChangeResult consolidationResult)
        {
            _ConsolidationResult = consolidationResult;

            SetPreviewHint();

            if (!PopulateRadioGroup())
                return null;

            SetFormSize();

            SetFormLocation();

            UpdateUI();

            // Both Apply and a double-click on a valid node end the dialog with OK, and Cancel or
            // Escape end it with Cancel.
            DialogResult dialogResult = ShowDialog(CodeRush.IDE);
            if (dialogResult == DialogResult.OK)
            {
                BaseWizardTargetPosition targetPosition = GetSelectedItem().Value as BaseWizardTargetPosition;
                if (targetPosition == null)
                    return null;
                return targetPosition.GetPosition();
            }
            return null;
        }

        /// <summary>
        /// Replaces the two placeholder items added by the designer with the enabled target
        /// positions and selects the first of them. Returns false when none is enabled, which makes
        /// ShowWizard return null without showing the form.
        /// </summary>
        private bool PopulateRadioGroup()
        {
            RadioGroupItem[] radioGroupItems = GetAvailablePositions();
            if (radioGroupItems == null || radioGroupItems.Length == 0)
                return false;

            rgPositions.Properties.Items.Clear();
            rgPositions.Properties.Items.AddRange(radioGroupItems);
            rgPositions.SelectedIndex = 0;

            return true;
        }
        #endregion
        #region Private Methods
        #region Init functions
        /// <summary>
        /// Builds one radio item for each kind of target and keeps only the enabled ones, in a
        /// fixed order: existing ancestor, existing helper, new helper, new ancestor. Each item
        /// carries its target position object as Value and that object's Description as caption.
        /// </summary>
        private RadioGroupItem[] GetAvailablePositions()
        {
            List<RadioGroupItem> items = new List<RadioGroupItem>();

            AncestorClassTargetPosition ancestorClass = new AncestorClassTargetPosition(_ConsolidationResult);
            RadioGroupItem rgAncestorClass = new RadioGroupItem(ancestorClass, ancestorClass.Description);
            if (ancestorClass.IsEnabled)
                items.Add(rgAncestorClass);

            HelperClassTargetPosition helperClass = new HelperClassTargetPosition(_ConsolidationResult);
            RadioGroupItem rgHelperClass = new RadioGroupItem(helperClass, helperClass.Description);

            if (helperClass.IsEnabled)
                items.Add(rgHelperClass);

            NewHelperClassTargetPosition newHelperClass = new NewHelperClassTargetPosition(_ConsolidationResult);
            RadioGroupItem rgNewHelperClass = new RadioGroupItem(newHelperClass, newHelperClass.Description);

            if (newHelperClass.IsEnabled)
                items.Add(rgNewHelperClass);

            NewAncestorClassTargetPosition newAncestorClass = new NewAncestorClassTargetPosition(_ConsolidationResult);
            RadioGroupItem rgNewAncestorClass = new RadioGroupItem(newAncestorClass, newAncestorClass.Description);
            if (newAncestorClass.IsEnabled)
                items.Add(rgNewAncestorClass);

            return items.ToArray();
        }

        private void SetFormSize()
        {
        }

        private void SetFormLocation()
        {
            StartPosition = FormStartPosition.CenterParent;
        }

        /// <summary>
        /// Embeds the hint as a non-top-level child of pnlPreview. It gets the panel's size and
        /// background colour, so UpdatePreview later only needs to resize and centre it.
        /// </summary>
        private void SetPreviewHint()
        {
            _PreviewHint = new ConsolidationPreviewHint(null, true);

            _PreviewHint.TopLevel = false;
            _PreviewHint.Size = pnlPreview.Size;
            _PreviewHint.HasBorder = false;
            _PreviewHint.BackColor = pnlPreview.BackColor;
            _PreviewHint.Visible = true;

            pnlPreview.Controls.Add(_PreviewHint);
        }
        #endregion
        /// <summary>
        /// Returns null when the index is out of range, for example -1 when nothing is selected, so
        /// callers must check for null.
        /// </summary>
        private RadioGroupItem GetSelectedItem()
        {
            int selectedIndex = rgPositions.SelectedIndex;
            int positionCount = rgPositions.Properties.Items.Count;
            if (selectedIndex < 0 || selectedIndex >= positionCount)
                return null;
            return rgPositions.Properties.Items[selectedIndex];
        }

        #region Control events
        /// <summary>
        /// Rebuilds the tree for the currently selected target, then updates the Apply button and
        /// the preview once. The finally block clears _IsUpdating even if BuildTree throws, so
        /// focus events are not left suppressed.
        /// </summary>
        private void UpdateTargetTreeAndUI()
        {
            BaseTreeVisualizer currentTreeVisualizer = GetCurrentTreeVisualizer();
            if (currentTreeVisualizer == null)
                return;

            try
            {
                _IsUpdating = true;
                currentTreeVisualizer.BuildTree(treeList);
            }
            finally
            {
                _IsUpdating = false;
            }

            UpdateUI(currentTreeVisualizer);
        }

        /// <summary>
        /// Clears the preview when the focused node is not a valid target. Otherwise it applies the
        /// position's settings to the shared consolidation result and then builds and measures the
        /// preview document from that same result.
        /// </summary>
        private void UpdatePreview()
        {
            BaseWizardTargetPosition wizardTargetPosition = GetCurrentWizardTargetPosition();
            if (wizardTargetPosition == null || wizardTargetPosition.TreeVisualizer == null)
                return;

            if (!wizardTargetPosition.TreeVisualizer.IsValidSelectedNode)
            {
                _PreviewHint.Document = null;
                _PreviewHint.Invalidate();
                return;
            }

            ConsolidationPosition position = wizardTargetPosition.GetPosition();
            if (position == null)
                return;

            Helper.SetupConsolidationPropertiesAccordingPosition(position, _ConsolidationResult);

            ConsolidationDocument document = PreviewHelper.PreparePreviewDocument(position, _ConsolidationResult);

            Size size;
            // The Graphics object is used only for measuring and is disposed right after.
            using (Graphics g = _PreviewHint.CreateGraphics())
                size = document.CalculateSize(g);
            _PreviewHint.Document = document;

            int height = size.Height;
            int width = size.Width;

            // The panels only ever grow, never shrink. With the designer sizes (main 275, borders
            // 6 and 6, buttons 30) and a document 150 high, the form height becomes
            // 275+6+6+30+150+36 = 503 and the panel height 152.
            if (size.Height > pnlPreview.Height)
            {
                Height = pnlMainOptions.Height + pnlBorderTop.Height + pnlBorderBottom.Height + pnlButtons.Height + height + 36;
                pnlPreview.Height = height + 2;
                _PreviewHint.Height = height + 2;
            }
            if (size.Width > pnlPreview.Width)
            {
                Width = width + pnlBorderLeft.Width + pnlBorderRight.Width + 10;
                pnlPreview.Width = width + 2;
                _PreviewHint.Width = width + 2;
            }

            // Centres the hint within the panel using integer division. For example, a panel 435
            // wide and a document 300 wide give 217 - 150 = 67.
            int centerX = pnlPreview.Width / 2 - width / 2;
            int centerY = pnlPreview.Height / 2 - height / 2;
            _PreviewHint.Location = new Point(centerX, centerY);
            _PreviewHint.Invalidate();
        }

        private BaseWizardTargetPosition GetCurrentWizardTargetPosition()
        {
            RadioGroupItem targetItem = GetSelectedItem();
            if (targetItem == null)
                return null;
            BaseWizardTargetPosition targetPosition = targetItem.Value as BaseWizardTargetPosition;
            return targetPosition;
        }

        private BaseTreeVisualizer GetCurrentTreeVisualizer()
        {
            BaseWizardTargetPosition targetPosition = GetCurrentWizardTargetPosition();
            if (targetPosition == null)
                return null;
            return targetPosition.TreeVisualizer;
        }

        private void UpdateUI()
        {
            BaseTreeVisualizer currentTreeVisualizer = GetCurrentTreeVisualizer();
            if (currentTreeVisualizer == null)
                return;
            UpdateUI(currentTreeVisualizer);
        }

        /// <summary>
        /// Apply stays disabled until the tree's focused node is a valid target, so OK can only be
        /// reached with a usable selection.
        /// </summary>
        private void UpdateUI(BaseTreeVisualizer currentTreeVisualizer)
        {
            if (currentTreeVisualizer == null)
                return;
            btnApply.Enabled = currentTreeVisualizer.IsValidSelectedNode;
            UpdatePreview();
        }

        /// <summary>
        /// Recursive search for a descendant that matches the filter: nodes with state image index
        /// 0 are tested against the filter text and not descended into, while all other nodes are
        /// searched through their children. Stops at the first match and returns false for a null
        /// or empty collection.
        /// </summary>
        bool HasValidChildren(TreeListNodes nodes, string filterText)
        {
            if (nodes == null)
                return false;
            foreach (TreeListNode node in nodes)
            {
                if (node.StateImageIndex == 0)
                {
                    if (NodeAppliesFilter(node, filterText))
                        return true;
                    continue;
                }
                if (HasValidChildren(node.Nodes, filterText))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Expects filterText already upper-cased. It compares it with the upper-cased text of
        /// column 0, so "Helper" matches a filter of "hel" typed as "HEL". An empty filter never
        /// matches.
        /// </summary>
        bool NodeAppliesFilter(TreeListNode node, string filterText)
        {
            if (node == null)
                return false;
            if (string.IsNullOrEmpty(filterText))
                return false;
            string text = node.GetDisplayText(0).ToUpper();
            if (text == null)
                return false;
            return text.Contains(filterText);
        }

        /// <summary>
        /// A new tree has not been filtered yet, so the filter is reapplied right after the
        /// rebuild.
        /// </summary>
        private void rgPositions_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateTargetTreeAndUI();
            FilterItems();
        }

        private void chkCreateNew_CheckedChanged(object sender, EventArgs e)
        {
            foreach (RadioGroupItem item in rgPositions.Properties.Items)
            {
                var wizardTargetPosition = item.Value as BaseWizardTargetPosition;
            }
            UpdateTargetTreeAndUI();
        }

        private void treeList_DoubleClick(object sender, EventArgs e)
        {
            BaseTreeVisualizer currentTreeVisualizer = GetCurrentTreeVisualizer();
            if (currentTreeVisualizer == null)
                return;

            if (currentTreeVisualizer.IsValidSelectedNode)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        /// <summary>
        /// Skipped during BuildTree; see _IsUpdating.
        /// </summary>
        private void treeList_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            if (_IsUpdating)
                return;
            UpdateUI();
        }

        /// <summary>
        /// Leaving Handled false keeps the tree's default visibility for the node. Filtering
        /// applies only when the filter holds real text and the tree comes from a
        /// SourceModelTreeVisualizer.
        /// </summary>
        private void treeList_FilterNode(object sender, FilterNodeEventArgs e)
        {

            e.Handled = false;
            string text = txtFilter.Text;
            if (string.IsNullOrEmpty(text) || text == STR_Filter)
                return;

            if (GetCurrentTreeVisualizer() as SourceModelTreeVisualizer == null)
                return;

            TreeListNode node = e.Node;
            text = text.ToUpper();

            // Nodes with state image index 3 or 1 stay visible only when some descendant matches.
            // Every other node must match the filter itself.
            if (node.StateImageIndex == 3 || node.StateImageIndex == 1)
            {
                if (!HasValidChildren(node.Nodes, text))
                {
                    node.Visible = false;
                    e.Handled = true;
                }
            }
            else
            {
                if (!NodeAppliesFilter(node, text))
                {
                    node.Visible = false;
                    e.Handled = true;
                }
            }
        }
        private void cmbFilter_TextChanged(object sender, EventArgs e)
        {
            FilterItems();
        }

        /// <summary>
        /// FilterNodes raises treeList_FilterNode for the nodes. When a real filter is set, the
        /// tree is fully expanded and the focus moves to the first row, so that nested matches are
        /// visible before the recommended node is chosen.
        /// </summary>
        private void FilterItems()
        {
            treeList.FilterNodes();
            string filterText = txtFilter.Text;
            // The placeholder text counts as no filter, the same as an empty box.
            if (filterText == STR_Filter)
                filterText = string.Empty;

            if (!string.IsNullOrEmpty(filterText))
            {
                treeList.ExpandAll();
                treeList.MoveFirst();
            }

            SelectRecommendedNode(filterText.ToUpper());
        }

        /// <summary>
        /// Only trees from a SourceModelTreeVisualizer get a recommended node. The start value of
        /// 100 means the first valid node whose IndexOf result is below 100 becomes the first
        /// candidate. MultiSelect is on, so the node is both focused and marked selected.
        /// </summary>
        private void SelectRecommendedNode(string filterText)
        {
            var sourceModelTreeVisualizer = GetCurrentTreeVisualizer() as SourceModelTreeVisualizer;
            if (sourceModelTreeVisualizer == null)
                return;

            string originalProjectName = _ConsolidationResult.OriginalBlockMethod.Project.Name;
            int filterTextIndex = 100;

            TreeListNode recommendedNode = GetRecommendedNode(treeList.Nodes, filterText, sourceModelTreeVisualizer, originalProjectName, ref filterTextIndex);
            if (recommendedNode != null)
            {
                treeList.SetFocusedNode(recommendedNode);
                recommendedNode.Selected = true;
            }
        }

        /// <summary>
        /// Walks the visible nodes depth-first. filterTextIndex is shared by ref across the whole
        /// walk, so the node with the lowest IndexOf result wins overall. For example, with filter
        /// "HEL", "HELPER" at 0 wins over "MYHELPER" at 2. On a tie, a node from the original
        /// project takes over the candidate. With an empty filter every node scores 0, so the last
        /// tied node in the original project wins, or else the first valid node.
        /// </summary>
        private TreeListNode GetRecommendedNode(TreeListNodes nodes, string filterText, SourceModelTreeVisualizer sourceModelTreeVisualizer, string originalProjectName, ref int filterTextIndex)
        {
            TreeListNode selectedNode = null;
            foreach (TreeListNode childNode in nodes)
            {
                if (!childNode.Visible)
                    continue;

                if (sourceModelTreeVisualizer.IsValidNode(childNode))
                {
                    string nodeText = childNode.GetDisplayText(0).ToUpper();
                    if (nodeText != null)
                    {
                        int newIndex = nodeText.IndexOf(filterText);
                        if (newIndex < filterTextIndex)
                        {
                            filterTextIndex = newIndex;
                            selectedNode = childNode;
                        }
                        else if (newIndex == filterTextIndex)
                        {
                            if (selectedNode == null)
                                selectedNode = childNode;

                            string projectName = GetProjectNameFromNode(childNode);
                            if (projectName == originalProjectName)
                            {
                                selectedNode = childNode;
                            }
                        }
                    }
                }
                else
                {
                    // A result found in the subtree replaces the current candidate for this level.
                    var childSelectedNode = GetRecommendedNode(childNode.Nodes, filterText, sourceModelTreeVisualizer, originalProjectName, ref filterTextIndex);
                    if (childSelectedNode != null)
                        selectedNode = childSelectedNode;
                }
            }

            return selectedNode;
        }


        /// <summary>
        /// Walks up to the root ancestor and returns the second element of its Tag when that Tag is
        /// a string array. Otherwise it returns an empty string, which won't equal a real project
        /// name in the tie-break.
        /// </summary>
        string GetProjectNameFromNode(TreeListNode node)
        {
            if (node == null)
                return string.Empty;

            TreeListNode startNode = null;
            for (; node != null; node = node.ParentNode)
            {
                startNode = node;
            }
            string[] tag = startNode.Tag as string[];
            if (tag != null)
                return tag[1];
            return string.Empty;
        }
        #endregion
        /// <summary>
        /// Paints every cell itself (Handled is true). Regex.Escape makes the filter text literal,
        /// so characters such as "." or "(" are matched as typed, and IgnoreCase highlights matches
        /// regardless of case. onlyExactText is set only for nodes with image index 0 while a real
        /// filter is active.
        /// </summary>
        private void treeList_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
        {
            e.Handled = true;
            string filterText = txtFilter.Text;
            TreeListNode node = e.Node;
            string nodeText = node[0] as string;

            DevExpress.CodeRush.UserControls.TreeListNodePainter nodePainter = new TreeListNodePainter(new UpperCaseLettersCache(), nodeText);
            nodePainter.NodeBackgroundColor = DevExpress.ZenmeRix.Controls.LookAndFeel.LookAndFeelHelper.GetSystemColor(DevExpress.ZenmeRix.Controls.LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel, treeList.BackColor);
            nodePainter.NodeTextColor = DevExpress.ZenmeRix.Controls.LookAndFeel.LookAndFeelHelper.GetSystemColor(DevExpress.ZenmeRix.Controls.LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel, treeList.ForeColor);

            var regex = new Regex(Regex.Escape(filterText), RegexOptions.IgnoreCase);
            nodePainter.MatchColl = regex.Matches(nodeText);

            var onlyExactText = (node.ImageIndex == 0 && !string.IsNullOrEmpty(filterText) && filterText != STR_Filter);

            nodePainter.Draw(e.Graphics, e.Bounds, filterText, false, node.Focused, onlyExactText);
        }
        private DevExpress.CodeRush.UserControls.TreeListNodePainter TreeListNodePainter
        {
            get
            {
                if (_TreeListNodePainter == null)
                    _TreeListNodePainter = new DevExpress.CodeRush.UserControls.TreeListNodePainter();
                return _TreeListNodePainter;
            }
        }
        /// <summary>
        /// Left first collapses an expanded node that has children. Pressing Left again, or
        /// pressing it on a leaf, moves focus to the parent; on a root node focus stays where it
        /// is. Right only expands.
        /// </summary>
        private void treeList_KeyDown(object sender, KeyEventArgs e)
        {
            TreeListNode focusedNode = treeList.FocusedNode;
            if (focusedNode == null)
                return;
            switch (e.KeyCode)
            {
                case Keys.Left:
                    bool hasNodesVisible = focusedNode.Expanded;
                    focusedNode.Expanded = false;
                    if (hasNodesVisible && focusedNode.Nodes != null && focusedNode.Nodes.Count > 0)
                        break;
                    treeList.FocusedNode = focusedNode.ParentNode ?? focusedNode;
                    break;
                case Keys.Right:
                    focusedNode.Expanded = true;
                    break;
            }
        }

        private void cmbFilter_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Up:
                    treeList.Focus();
                    treeList.MovePrevVisible();
                    break;
                case Keys.Down:
                    treeList.Focus();
                    treeList.MoveNextVisible();
                    break;
            }
        }

        /// <summary>
        /// Also handles KeyPress for the radio group, so typing a letter or digit in either control
        /// goes to the filter. Focusing the box first raises txtFilter_Enter, which clears the
        /// placeholder, so typing "a" gives "a" rather than "Filtera". The appended text raises
        /// TextChanged, which refilters.
        /// </summary>
        private void treeList_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (Char.IsLetterOrDigit(e.KeyChar))
            {
                txtFilter.Focus();
                txtFilter.Text += e.KeyChar.ToString();
                // Moves the caret to the end so that further typing continues there.
                txtFilter.SelectionStart = txtFilter.Text.Length;
            }
        }

        /// <summary>
        /// Restores the placeholder in a faint colour when the box is left empty. Setting the text
        /// raises TextChanged, and FilterItems treats the placeholder as an empty filter.
        /// </summary>
        private void txtFilter_Leave(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(txtFilter.Text))
            {
                txtFilter.Text = STR_Filter;
                txtFilter.ForeColor = SystemColors.ControlLight;
            }
        }

        /// <summary>
        /// Clears only the placeholder, keeping any real filter text, and switches to the normal
        /// text colour.
        /// </summary>
        private void txtFilter_Enter(object sender, EventArgs e)
        {
            if (txtFilter.Text == STR_Filter)
                txtFilter.Text = string.Empty;
            txtFilter.ForeColor = SystemColors.WindowText;
        }
        #endregion
    }
}
