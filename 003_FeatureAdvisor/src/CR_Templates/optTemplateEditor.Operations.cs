/*
 * Keeps a tree list of template categories, templates and alternate expansions in step with an
 * in-memory template collection for each language, and with the editing controls for the focused
 * entry. TransferCollectionToTreeList builds the tree from the collection, and
 * TransferTreeListToCollection rebuilds the collection from the tree's current order.
 * TransferCurrentToControls and TransferControlsToCurrent copy the focused wrapper's fields to and
 * from the controls, and _UpdatingInternally stops the write-back while the controls are being
 * filled. Focus changes are recorded on back and forward history stacks, and _FocusingNodeManually
 * suppresses that recording. Category check states spread down to children and up to ancestors as
 * Selected, Ignored or Mixed, and set each category's Enabled flag.
 */
using System;
using System.IO;
using System.Resources;
using System.Drawing;
using System.Collections;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.UserControls;
using DevExpress.CodeRush.Extensions;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraTreeList;

namespace CR_Templates
{
	public partial class optTemplateEditor : DevExpress.CodeRush.Core.OptionsPage
	{
            #region Operations

            /// <summary>
            /// Expands the parent, along with any of its children that group alternate expansions,
            /// so the node is visible. It then focuses the node with _FocusingNodeManually raised,
            /// so LeavingNode does not push this move onto back history.
            /// </summary>
            private void ShowNode(TreeListNode node)
            {
                ExpandNode(node.ParentNode);
                _FocusingNodeManually = true;
                try
                {
                    tlTemplates.SetFocusedNode(node);
                }
                finally
                {
                    // Resetting in finally keeps the flag from staying set if focusing throws; a
                    // stuck flag would stop all later user navigation from being recorded.
                    _FocusingNodeManually = false;
                }
            }
            /// <summary>
            /// Only deep searches highlight a match. The editor is chosen by a case-insensitive
            /// containment test on the dependent-namespaces text, and selStart is applied unchanged
            /// to whichever editor wins. The caller must therefore pass an offset relative to that
            /// editor. Example: "linq" inside "System.Linq" selects 4 characters in the namespaces
            /// box and focuses it.
            /// </summary>
            private void SelectFoundText(SearchType searchType, string searchText, int selStart)
            {
                if (searchType != SearchType.Deep)
                    return;
                // The test ignores selStart, so if the text occurs in both editors the namespaces
                // box is always chosen.
                if (edDependentNamespaces.Text.ToLower().IndexOf(searchText.ToLower()) >= 0)
                {
                    edDependentNamespaces.Select(selStart, searchText.Length);
                    edDependentNamespaces.Focus();
                }
                else
                {
                    edExpansion.Selection.SelStart = selStart;
                    edExpansion.Selection.SelLength = searchText.Length;
                }
            }
            /// <summary>
            /// Shows exactly one panel, docked to fill and brought to the front, or hides both for
            /// None. The delete button is enabled first and is turned off again only in the None
            /// case.
            /// </summary>
            private void EnableControls(EnableState aEnableState)
            {
                btnDeleteNode.Enabled = true;
                switch (aEnableState)
                {
                    case EnableState.Category:
                        pnlCategory.Dock = DockStyle.Fill;
                        pnlTemplate.Visible = false;
                        pnlCategory.Visible = true;
                        pnlCategory.BringToFront();
                        break;
                    case EnableState.Template:
                        pnlTemplate.Dock = DockStyle.Fill;
                        pnlTemplate.Visible = true;
                        pnlCategory.Visible = false;
                        pnlTemplate.BringToFront();
                        break;
                    case EnableState.None:
                        pnlTemplate.Visible = false;
                        pnlCategory.Visible = false;
                        btnDeleteNode.Enabled = false;
                        break;
                }
            }
            /// <summary>
            /// Safe to call with null, which a root node's ParentNode gives. Besides expanding the
            /// node, it opens only direct children that group alternate expansions, so a template's
            /// alternatives show one level down without opening nested categories.
            /// </summary>
            private void ExpandNode(TreeListNode aNode)
            {
                if (aNode == null)
                    return;
                aNode.Expanded = true;
                if (!aNode.HasChildren)
                    return;
                foreach (TreeListNode child in aNode.Nodes)
                    if (IsParentOfAlternateExpansions(child))
                        child.Expanded = true;
            }
            private void CollapseNode(TreeListNode node)
            {
                // Saves the scroll position and restores it after collapsing, so the list does not
                // jump when rows above the visible area disappear.
                int saveTop = tlTemplates.TopVisibleNodeIndex;
                node.Expanded = false;
                tlTemplates.TopVisibleNodeIndex = saveTop;
            }
            /// <summary>
            /// Scans only top-level nodes and returns the first category whose name matches with
            /// case-sensitive string equality. Nested categories are not searched. Nodes without a
            /// wrapper are skipped, and null is returned when nothing matches.
            /// </summary>
            public TreeListNode FindRootCategory(string name)
            {
                TreeListNodes lRootNodes = tlTemplates.Nodes;
                int lNodeCountCache = lRootNodes.Count;
                for (int i = 0; i < lNodeCountCache; i++)
                {
                    TemplateWrapper lTemplateWrapper = TemplateWrapper.FromNode(lRootNodes[i]);
                    if (lTemplateWrapper != null)
                    {
                        if (lTemplateWrapper.IsCategory)
                        {
                            if (lTemplateWrapper.Category.Name == name)
                            {
                                return lRootNodes[i];
                            }
                        }
                    }
                }
                return null;
            }
            /// <summary>
            /// Each button is enabled only while its stack holds entries, so call this after every
            /// push, pop or clear of either history.
            /// </summary>
            private void EnableBrowseButtons()
            {
                btnBrowseBack.Enabled = (_BackHistory.Count > 0);
                btnBrowseForward.Enabled = (_ForwardHistory.Count > 0);
            }
            /// <summary>
            /// Reuses the root misc category when FindRootCategory finds it by name, and otherwise
            /// creates it at root level with a null parent, so repeated calls do not add
            /// duplicates.
            /// </summary>
            private TreeListNode EnsureMiscCategoryNode()
            {
                TreeListNode lMiscCategory = FindRootCategory(STR_MiscCategory);
                if (lMiscCategory == null)
                {
                    lMiscCategory = CreateCategory(STR_MiscCategory, null);
                }

                return lMiscCategory;
            }
            /// <summary>
            /// Rebuilds the editor context menu's jump-to entry from alias text commands in the
            /// expansion. The lazy ".*?" stops each match at the first command-end delimiter, so
            /// adjacent commands are captured separately. For example, aliases "a" and "b" produce
            /// a submenu holding "a" and "b".
            /// </summary>
            private void FillJumpTo()
            {
                string code = edExpansion.Text;
                // The regex runs over the document's lines joined by the host string utility.
                string doc = CodeRush.StrUtil.JoinLines(edExpansion.Document.Lines);

                string aliasPattern = CodeRush.Constants.TextCommandBegin + ":(?<alias>.*?)" + CodeRush.Constants.TextCommandEnd;
                MatchCollection lMatches = Regex.Matches(doc, aliasPattern);

                // The previous entry is removed first so repeated calls never stack duplicates;
                // when there are no matches the menu is left without one.
                if (_miJumpTo != null)
                    cmEditor.MenuItems.Remove(_miJumpTo);
                if (lMatches.Count == 0)
                    return;
                
                if (lMatches.Count == 1)
                {
                    // With a single match, the click handler relies on _SingleJumpTo because the
                    // item caption carries extra wording around the alias.
                    _SingleJumpTo = StripParameters(lMatches[0].Groups["alias"].Value);
                    _miJumpTo = new MenuItem(string.Format("Jump to \"{0}\" alias", _SingleJumpTo), new EventHandler(miJumpTo_Click));
                }
                else
                {
                    // Aliases are deduplicated after StripParameters, so the same alias used with
                    // different parameters appears once.
                    StringCollection lAliases = new StringCollection();
                    _miJumpTo = new MenuItem("Jump to Alias");
                    for (int i = 0; i < lMatches.Count; i++)
                    {
                        Match lAlias = lMatches[i];
                        string lItemText = StripParameters(lMatches[i].Groups["alias"].Value);
                        if (!lAliases.Contains(lItemText))
                        {
                            lAliases.Add(lItemText);
                            MenuItem lMenuItem = new MenuItem(lItemText, new EventHandler(miJumpTo_Click));
                            _miJumpTo.MenuItems.Add(lMenuItem);
                        }
                    }
                }
                cmEditor.MenuItems.Add(_miJumpTo);
                // Moves the entry to position 4 in the menu rather than leaving it appended at the
                // end.
                _miJumpTo.Index = 4;
            }
            private TemplateWrapper FocusedNodeWrapper()
            {
                return TemplateWrapper.FromNode(tlTemplates.FocusedNode);
            }
            /// <summary>
            /// Returns Move only when the pointer is over a category node that is neither the
            /// dragged node nor its current parent, since dropping onto the current parent would
            /// change nothing; every other case gives None.
            /// </summary>
            private DragDropEffects GetDragDropEffect(TreeList tl, TreeListNode dragNode)
            {
                // Control.MousePosition is in screen coordinates, and it is converted to client
                // coordinates before hit testing.
                TreeListHitInfo info = tl.CalcHitInfo(tl.PointToClient(Control.MousePosition));
                TreeListNode targetNode = info.Node;
                if (dragNode != null && targetNode != null && dragNode != targetNode && TemplateWrapper.FromNode(targetNode).IsCategory)
                {
                    if (dragNode.ParentNode != targetNode)
                        return DragDropEffects.Move;
                }
                return DragDropEffects.None;
            }
            private TreeListNode GetDragNode(IDataObject data)
            {
                // The as cast yields null when the drag data holds no tree node, which
                // GetDragDropEffect treats as no drop.
                return data.GetData(typeof(TreeListNode)) as TreeListNode;
            }

            /// <summary>
            /// The point goes straight to CalcHitInfo, so callers must pass client coordinates, as
            /// GetNodeUnderMouse does. A null tree list or a miss gives null.
            /// </summary>
            private TreeListNode GetNodeAtPosition(TreeList aTreeList, Point aScreenPos)
            {
                TreeListNode lResult = null;
                if (aTreeList != null)
                {
                    TreeListHitInfo lHitInfo = aTreeList.CalcHitInfo(aScreenPos);
                    if (lHitInfo != null)
                        lResult = lHitInfo.Node;
                }
                return lResult;
            }
            private CheckOption GetNodeCheck(TreeListNode aTreeListNode)
            {
                // The check state is stored in the node's StateImageIndex, and SetNodeCheck writes
                // it there as an int.
                return (CheckOption)(aTreeListNode.StateImageIndex);
            }
            private TreeListNode GetNodeUnderMouse(TreeList aTreeList)
            {
                return GetNodeAtPosition(aTreeList, aTreeList.PointToClient(Control.MousePosition));
            }
            /// <summary>
            /// Either is the fallback when neither the primary nor the secondary radio button is
            /// checked, which mirrors SetTrigger's default branch.
            /// </summary>
            private ExpansionTriggerOption GetTrigger()
            {
                if (rbnPrimaryTrigger.Checked)
                    return ExpansionTriggerOption.Primary;
                if (rbnSecondaryTrigger.Checked)
                    return ExpansionTriggerOption.Secondary;
                return ExpansionTriggerOption.Either;
            }
            /// <summary>
            /// A click counts as hitting the checkbox when it lands on the node's state image, the
            /// image that shows the check state.
            /// </summary>
            private bool HitInCheckbox(TreeListHitInfo aHitInfo)
            {
                return aHitInfo.HitInfoType == HitInfoType.StateImage;
            }
            private void InitializeContextPicker()
            {
                CodeRush.Context.PopulateContextPicker(ContextPicker1, LanguageID);
            }
            /// <summary>
            /// Each trigger radio is captioned with the first key bound to its expand action, or
            /// STR_NoBinding when the action has no binding.
            /// </summary>
            private void InitializeKeyLabels()
            {
                string[] lKeyNames;
                string lKey;

                lKeyNames = CodeRush.Key.ActionToKeyNames("TemplateExpand");
                lKey = STR_NoBinding;
                if (lKeyNames.Length > 0)
                    lKey = lKeyNames[0];
                rbnPrimaryTrigger.Text = string.Format("Primary key ({0})", lKey);

                lKeyNames = CodeRush.Key.ActionToKeyNames("TemplateExpandShift");
                lKey = STR_NoBinding;
                if (lKeyNames.Length > 0)
                    lKey = lKeyNames[0];
                rbnSecondaryTrigger.Text = string.Format("Secondary key ({0})", lKey);
            }
            /// <summary>
            /// A category uses its own Enabled flag, and a template or expansion uses its parent
            /// category's. A node with no parent category counts as enabled.
            /// </summary>
            private bool IsNodeEnabled(TreeListNode aTreeListNode)
            {
                TemplateWrapper lWrapper = TemplateWrapper.FromNode(aTreeListNode);
                bool lEnabled = true;
                if (lWrapper.IsCategory)
                {
                    lEnabled = lWrapper.Category.Enabled;
                }
                else if (lWrapper.ParentCategory != null)
                {
                    lEnabled = lWrapper.ParentCategory.Enabled;
                }
                return lEnabled;
            }
            private bool IsParentOfAlternateExpansions(TreeListNode aTreeListNode)
            {
                return TemplateWrapper.FromNode(aTreeListNode).IsParentOfAlternateExpansions;
            }
            /// <summary>
            /// Pushes the node losing focus onto back history. It skips manual focusing, null, and
            /// a node already on top, which avoids consecutive duplicates. Like a browser, any new
            /// push empties forward history. Example: focusing A, then B, then C pushes A and then
            /// B, leaving B on top.
            /// </summary>
            private void LeavingNode(TreeListNode nodeLosingFocus)
            {
                if (_FocusingNodeManually)
                    return;
                if (nodeLosingFocus == null)
                    return;
                if ((_BackHistory.Count > 0) && (_BackHistory.Peek() == nodeLosingFocus))
                    return;
                _BackHistory.Push(nodeLosingFocus);
                if (_ForwardHistory.Count > 0)
                    _ForwardHistory.Clear();
                EnableBrowseButtons();
            }
            /// <summary>
            /// Moves only the data behind aFromNode into aToNode's category, without moving the
            /// tree node. A category is detached from its old parent, if any, and added to the
            /// target's subcategories. A template is detached and re-attached, and the wrapper's
            /// ParentCategory is updated for it and for its non-category children. The method
            /// returns true after refreshing the tree.
            /// </summary>
            private bool MoveNodeData(TreeListNode aFromNode, TreeListNode aToNode)
            {
                TemplateWrapper lFromWrapper = TemplateWrapper.FromNode(aFromNode);
                TemplateWrapper lToWrapper = TemplateWrapper.FromNode(aToNode);
                if (lFromWrapper.IsCategory)
                {
                    if (lFromWrapper.ParentCategory != null)
                        lFromWrapper.ParentCategory.Categories.Remove(lFromWrapper.Category);
                    lToWrapper.Category.Categories.Add(lFromWrapper.Category);
                }
                else
                {
                    // False is returned only here, when the target has no category or template
                    // list; the category branch always goes ahead.
                    if (lToWrapper.Category == null || lToWrapper.Category.Templates == null)
                        return false;
                    lFromWrapper.ParentCategory.Templates.Remove(lFromWrapper.Template);
                    lToWrapper.Category.Templates.Add(lFromWrapper.Template);
                    lFromWrapper.Template.Category = lToWrapper.Category;
                    // Child nodes of a template hold its alternate expansions. They must point at
                    // the new category too, or IsNodeEnabled would keep reading the old one.
                    for (int i = 0; i < aFromNode.Nodes.Count; i++)
                    {
                        TemplateWrapper lExpansionWrapper = TemplateWrapper.FromNode(aFromNode.Nodes[i]);
                        if (!lExpansionWrapper.IsCategory)
                            lExpansionWrapper.ParentCategory = lToWrapper.Category;
                    }
                }
                lFromWrapper.ParentCategory = lToWrapper.Category;
                aFromNode.Tag = lFromWrapper;
                tlTemplates.Refresh();
                return true;
            }
            private bool NodeIsCategory(TreeListNode aTreeListNode)
            {
                return TemplateWrapper.FromNode(aTreeListNode).IsCategory;
            }

            /// <summary>
            /// Joins the "Name" column values from the root down, separated by backslashes,
            /// recursing through parents. Example: "for" under "Loops" under "CSharp" gives
            /// "CSharp\Loops\for"; null gives "".
            /// </summary>
            private string NodePath(TreeListNode aTreeListNode)
            {
                if (aTreeListNode == null)
                    return "";

                string lPath = (string)aTreeListNode.GetValue("Name");
                if (aTreeListNode.ParentNode != null)
                    return NodePath(aTreeListNode.ParentNode) + "\\" + lPath;
                else
                    return lPath;
            }
            /// <summary>
            /// Rebuilds the category hierarchy from the tree's order. Each category node is
            /// appended to aCollection, its lists are cleared and refilled from its child nodes
            /// recursively, and its expanded state is saved. Each template node records OptSubIndex
            /// and is appended to its parent's templates. Nodes whose Tag is not a TemplateWrapper
            /// are skipped.
            /// </summary>
            private void NodesToCategories(TreeListNodes aNodes, TemplateCategory aParentCategory, TemplateCategoryCollection aCollection)
            {
                foreach (TreeListNode lTreeNode in aNodes)
                {
                    if (lTreeNode.Tag is TemplateWrapper)
                    {
                        TemplateWrapper lWrapper = TemplateWrapper.FromNode(lTreeNode);

                        if (lWrapper.IsCategory)
                        {
                            aCollection.Add(lWrapper.Category);
                            // The lists are cleared before the recursion refills them, so items
                            // moved away do not remain and items kept are not added twice.
                            lWrapper.Category.Categories.Clear();
                            lWrapper.Category.OptExpanded = lTreeNode.Expanded;
                            lWrapper.Category.Templates.Clear();
                            NodesToCategories(lTreeNode.Nodes, lWrapper.Category, lWrapper.Category.Categories);
                        }
                        else
                        if (lWrapper.Template != null)
                        {
                            // Expansion nodes store their own data index, while plain template
                            // nodes store -1.
                            if (lWrapper.IsData)
                            {
                                lWrapper.Template.OptSubIndex = lWrapper.DataIndex;
                            }
                            else
                            {
                                lWrapper.Template.OptSubIndex = -1;
                            }


                            // Only categories may sit at root level, so a template found there
                            // aborts the rebuild with an exception.
                            if (aParentCategory != null)
                            {
                                aParentCategory.Templates.Add(lWrapper.Template);
                                lWrapper.Template.Category = aParentCategory;
                            }
                            else
                                throw new Exception("Cannot have templates in the root!");
                        }
                    }
                }
            }
            /// <summary>
            /// Applies the clipboard context to the last item of every template in this category
            /// and, recursively, in its subcategories. Templates that already have selected or
            /// excluded contexts trigger a single question. The answer is kept in _OverwriteAll and
            /// reused for the whole paste, so it must be reset to None before each paste. Templates
            /// with empty contexts are always overwritten.
            /// </summary>
            private void PasteTemplateContexts(TemplateCategory aTemplateCategory)
            {
                foreach (Template lTemplate in aTemplateCategory.Templates)
                {
                    // Only the last entry of Items is read and replaced, so each template needs at
                    // least one item.
                    ContextPickerData lContext = lTemplate.Items[lTemplate.Items.Count - 1].Context;
                    if (lContext.Selected.Count > 0 || lContext.Excluded.Count > 0)
                    {
                        if (_OverwriteAll == DialogResult.None)
                            _OverwriteAll = MessageBox.Show("Overwrite existing template contexts?", "Paste context", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        if (_OverwriteAll != DialogResult.Yes)
                            continue;
                    }
                    lTemplate.Items[lTemplate.Items.Count - 1].SetContext(ContextPicker.Clipboard);
                }
                foreach (TemplateCategory lCategory in aTemplateCategory.Categories)
                    PasteTemplateContexts(lCategory);
            }
            /// <summary>
            /// Purges the node from both histories so back and forward navigation cannot return to
            /// it.
            /// </summary>
            private void RemoveNodeFromBrowseHistory(TreeListNode node)
            {
                RemoveNodeFromStack(_BackHistory, node);
                RemoveNodeFromStack(_ForwardHistory, node);
            }
            /// <summary>
            /// Stack has no removal method, so the stack is copied to an array with the top first,
            /// cleared, and pushed back from bottom to top, skipping every reference equal to node.
            /// Example: top-to-bottom [C,B,A] without B becomes [C,A], with order kept.
            /// </summary>
            private void RemoveNodeFromStack(Stack stack, TreeListNode node)
            {
                if (!stack.Contains(node))
                    return;
                object[] lTempArray = stack.ToArray();
                stack.Clear();
                for (int i = lTempArray.Length - 1; i >= 0; i--)
                {
                    if (lTempArray[i] != node)
                        stack.Push(lTempArray[i]);
                }
            }
            /// <summary>
            /// Passing through None makes the ascending sort apply afresh even when the column was
            /// already ascending.
            /// </summary>
            private void ResortTemplates()
            {
                tlcName.SortOrder = SortOrder.None;
                tlcName.SortOrder = SortOrder.Ascending;
            }
            /// <summary>
            /// Recurses through all descendants, but the category test is made on aTreeListNode
            /// itself rather than on each child. The children of a template node are therefore left
            /// alone, and SetNodeCheck also skips expansion nodes.
            /// </summary>
            private void SetChildNodeCheck(TreeListNode aTreeListNode, CheckOption aCheckOption)
            {
                int lChildCount = aTreeListNode.Nodes.Count;
                for (int i = 0; i < lChildCount; i++)
                {
                    if (NodeIsCategory(aTreeListNode))
                    {
                        SetNodeCheck(aTreeListNode.Nodes[i], aCheckOption);
                        SetChildNodeCheck(aTreeListNode.Nodes[i], aCheckOption);
                    }
                }
            }
            /// <summary>
            /// Order matters: the node and its descendants are set first, so that
            /// SetParentNodeCheck reads the updated sibling states when recomputing the ancestors.
            /// </summary>
            private void SetFamilyCheck(TreeListNode aTreeListNode, CheckOption aCheckOption, bool parentHasTemplates)
            {
                SetNodeCheck(aTreeListNode, aCheckOption);
                SetChildNodeCheck(aTreeListNode, aCheckOption);
                SetParentNodeCheck(aTreeListNode, aCheckOption, parentHasTemplates);
            }
            /// <summary>
            /// Unlike ShowNode, this records the node being left in back history before moving
            /// focus.
            /// </summary>
            private void SetFocusedNode(TreeListNode node)
            {
                LeavingNode(tlTemplates.FocusedNode);
                tlTemplates.SetFocusedNode(node);
            }
            /// <summary>
            /// Expansion nodes carry no check state. For other nodes the state is written to
            /// StateImageIndex and mirrored to the wrapper's Category.Enabled: Ignored disables,
            /// Selected and Mixed enable, and any other value leaves Enabled unchanged.
            /// </summary>
            private void SetNodeCheck(TreeListNode aTreeListNode, CheckOption aCheckOption)
            {
                TemplateWrapper lWrapper = TemplateWrapper.FromNode(aTreeListNode);
                if (lWrapper.IsExpansion)
                    return;

                aTreeListNode.StateImageIndex = (int)aCheckOption;
                if (aCheckOption == CheckOption.Ignored)
                    lWrapper.Category.Enabled = false;
                else if (aCheckOption == CheckOption.Selected || aCheckOption == CheckOption.Mixed)
                    lWrapper.Category.Enabled = true;
            }
            /// <summary>
            /// Recomputes the parent from all of its children. It is Ignored only when every child
            /// is an Ignored category and hasTemplates is false, Selected when every category child
            /// is Selected, and Mixed otherwise. Example: a Selected category plus a template gives
            /// Selected, while Ignored plus Selected categories gives Mixed. The method then
            /// recurses upward.
            /// </summary>
            private void SetParentNodeCheck(TreeListNode aTreeListNode, CheckOption aCheckOption, bool hasTemplates)
            {
                TreeListNode lPossibleParent = aTreeListNode.ParentNode;
                if (lPossibleParent == null)
                    return;

                // When hasTemplates is true, Ignored is ruled out from the start for this parent.
                bool allIgnore = !hasTemplates;
                bool allCheck = true;

                int count = lPossibleParent.Nodes.Count;
                for (int i = 0; i < count; i++)
                {
                    TreeListNode child = lPossibleParent.Nodes[i];
                    if (NodeIsCategory(child))
                    {
                        CheckOption checkState = GetNodeCheck(child);
                        if (checkState != CheckOption.Ignored)
                            allIgnore = false;
                        if (checkState != CheckOption.Selected)
                            allCheck = false;
                    }
                    else
                        allIgnore = false;
                    // Stops early once neither Ignored nor Selected can still result, since the
                    // outcome is then fixed at Mixed.
                    if (!allCheck && !allIgnore)
                        break;
                }

                CheckOption parentCheck = allIgnore ? CheckOption.Ignored : (allCheck ? CheckOption.Selected : CheckOption.Mixed);

                SetNodeCheck(lPossibleParent, parentCheck);
                // aCheckOption is only passed along and never decides a state, and ancestors above
                // the first level always get false for hasTemplates.
                SetParentNodeCheck(lPossibleParent, aCheckOption, false);
            }
            private void SetTrigger(ExpansionTriggerOption aExpansionTriggerOption)
            {
                switch (aExpansionTriggerOption)
                {
                    case ExpansionTriggerOption.Primary:
                        rbnPrimaryTrigger.Checked = true;
                        break;
                    case ExpansionTriggerOption.Secondary:
                        rbnSecondaryTrigger.Checked = true;
                        break;
                    default:
                        rbnEitherTrigger.Checked = true;
                        break;
                }
            }
            /// <summary>
            /// The same text goes to the tooltip, so it stays readable when it is clipped.
            /// Select(0, 0) puts the caret at the start with nothing selected.
            /// </summary>
            private void SetUseIn(string aText)
            {
                lblUseIn.Text = aText;
                lblUseIn.ToolTip = aText;
                lblUseIn.Select(0, 0);
            }
            /// <summary>
            /// Mixed or Ignored becomes Selected, and anything else becomes Ignored. BeginUpdate
            /// and EndUpdate wrap the whole family update so the tree repaints once at the end.
            /// </summary>
            private void ToggleNodeCheckOption(TreeList aTreeList, TreeListNode aTreeListNode)
            {
                CheckOption checkOption;
                CheckOption currentOption = GetNodeCheck(aTreeListNode);
                if (currentOption == CheckOption.Mixed || currentOption == CheckOption.Ignored)
                    checkOption = CheckOption.Selected;
                else
                    checkOption = CheckOption.Ignored;
                aTreeList.BeginUpdate();
                try
                {
                    SetFamilyCheck(aTreeListNode, checkOption, false);
                }
                finally
                {
                    aTreeList.EndUpdate();
                }
            }
            /// <summary>
            /// Rebuilds the tree from the language's collection inside an unbound load. Sorting is
            /// off while nodes are appended and is turned back on afterwards. Focus then goes to
            /// _NodeToSelect if the build set it, otherwise to the first root node; with an empty
            /// tree, Current is set to null.
            /// </summary>
            private void TransferCollectionToTreeList(string languageID)
            {
                tlTemplates.BeginUnboundLoad();
                try
                {
                    // Cleared before the build so a node from an earlier load is never focused.
                    _NodeToSelect = null;
                    tlcName.SortOrder = SortOrder.None;
                    tlTemplates.ClearNodes();

                    CategoriesToNodes(null,                   // parent node
                        _AllTemplates[languageID],        // template root
                        tlTemplates,                              // treelist
                        null,                                     // category
                        true,                                     // append
                        true,                                     // create root nodes
                        true);                                    // create expansion nodes

                    tlcName.SortOrder = SortOrder.Ascending;

                    if (_NodeToSelect != null)
                    {
                        SetFocusedNode(_NodeToSelect);
                        Current = TemplateWrapper.FromNode(_NodeToSelect);
                    }
                    else
                    if (tlTemplates.Nodes.Count > 0)
                    {
                        SetFocusedNode(tlTemplates.Nodes[0]);
                        Current = TemplateWrapper.FromNode(tlTemplates.Nodes[0]);
                    }
                    else
                        Current = null;
                }
                finally
                {
                    tlTemplates.EndUnboundLoad();
                }
            }
            /// <summary>
            /// Writes the control values back into _Current. It returns early while
            /// _UpdatingInternally is set, so values are not copied back while
            /// TransferCurrentToControls is still filling the controls. Category and template
            /// fields are both written when present, and the focused node's caption is refreshed to
            /// match.
            /// </summary>
            private void TransferControlsToCurrent()
            {
                if (_UpdatingInternally)
                    return;
                if (_Current == null)
                    return;
                if (_Current == null)
                    return;
                if (_Current.IsCategory)
                {
                    _Current.Category.Comments = memoCategoryComment.Text;
                    _Current.Category.ActionHint = edActionHint.Text;
                    _Current.Category.ActionHintColor = cbActionHintColor.Color;
                    tlTemplates.FocusedNode["Name"] = _Current.Category.Name;
                }
                if (_Current.Template != null)
                {
                    _Current.Template.CaseSensitiveName = chkCaseSensitiveTemplateName.Checked;
                    _Current.Template.ExpansionTrigger = GetTrigger();
                    _Current.Template.Comment = edTemplateComment.Text;
                    _Current.Template.IsMultiFile = chkIsMultiFile.Checked;
                    _Current.Template.SuppressFormatting = chkSuppressFormatting.Checked;

                    // A new collection replaces the using clause, filled from the namespaces box
                    // one line per entry.
                    _Current.Data.UsingClause = new StringCollection();
                    _Current.Data.UsingClause.AddRange(CodeRush.StrUtil.SplitLines(edDependentNamespaces.Text));
                    _Current.Data.Expansion = edExpansion.Document.Text;
                    _Current.Data.AutoTerminator = chkAutoSemiColon.Checked;
                    _Current.Data.SuppressLastChar = chkSuppressLast.Checked;
                    _Current.Data.UseDoubleEqualsInsideParens = chkAutomaticDoubleEquals.Checked;

                    _Current.Data.SetContext(ContextPicker1.GetData());
                    string lContext = _Current.Data.ReadableContext;
                    SetUseIn(lContext);
                    // Expansion nodes with a non-empty context are captioned with the readable
                    // context; other templates show the template name.
                    if (_Current.IsData && (lContext != ""))
                        tlTemplates.FocusedNode["Name"] = lContext;
                    else
                        tlTemplates.FocusedNode["Name"] = _Current.Template.Name;
                }
            }
            /// <summary>
            /// Fills the controls from _Current, or clears them and hides both panels when there is
            /// neither a category nor a template. _UpdatingInternally stays set until finally,
            /// including on the early return. Example: with Items.Count 3 and Priority 0, previous
            /// and raise are disabled, next and lower are enabled, and delete is enabled.
            /// </summary>
            private void TransferCurrentToControls()
            {
                if (_Current == null || _Current.Category == null && _Current.Template == null)
                {
                    ClearControls();
                    EnableControls(EnableState.None);
                    return;
                }
                _UpdatingInternally = true;
                try
                {
                    if (_Current.IsCategory)
                    {
                        lblCategory.Text = _Current.Category.Name;
                        memoCategoryComment.Text = _Current.Category.Comments;
                        edActionHint.Text = _Current.Category.ActionHint;
                        cbActionHintColor.Color = _Current.Category.ActionHintColor;
                        tlCatTemplates.BeginUnboundLoad();
                        try
                        {
                            tlCatTemplates.ClearNodes();
                            // The templates shown for a category come from the focused node's
                            // children, so _Current must match tlTemplates.FocusedNode. Each new
                            // node shares its source node's Tag.
                            foreach (TreeListNode lTemplateNode in tlTemplates.FocusedNode.Nodes)
                            {
                                TemplateWrapper lTemplate = TemplateWrapper.FromNode(lTemplateNode);
                                if (lTemplate.Template != null)
                                    tlCatTemplates.AppendNode(new object[] { lTemplate.Template.Name }, null).Tag = lTemplateNode.Tag;
                            }
                        }
                        finally
                        {
                            tlCatTemplates.EndUnboundLoad();
                        }
                        EnableControls(EnableState.Category);
                    }
                    // A wrapper without a template stops here after clearing the controls.
                    if (_Current.Template == null)
                    {
                        ClearControls();
                        return;
                    }
                    lblTemplate.Text = _Current.Template.Name;
                    // Keeps the case-sensitivity checkbox 17 pixels to the right of the label,
                    // whatever the length of the template name.
                    chkCaseSensitiveTemplateName.Left = lblTemplate.Left + lblTemplate.Width + 17;
                    chkCaseSensitiveTemplateName.Checked = _Current.Template.CaseSensitiveName;
                    SetTrigger(_Current.Template.ExpansionTrigger);
                    edTemplateComment.Text = _Current.Template.Comment;
                    if (_Current.Data.UsingClause != null)
                        edDependentNamespaces.Text = CodeRush.StrUtil.JoinLines(_Current.Data.UsingClause);
                    edExpansion.Document.Text = _Current.Data.Expansion;
                    edExpansion.Caret.SetPos(new DevExpress.ZenmeRix.Controls.Rallador.SourceCode.TextPoint(0, 0));
                    edExpansion.Caret.MoveHome(false);
                    edExpansion.ScrollIntoView(0);
                    chkIsMultiFile.Checked = _Current.Template.IsMultiFile;
                    chkSuppressFormatting.Checked = _Current.Template.SuppressFormatting;
                    chkAutoSemiColon.Checked = _Current.Data.AutoTerminator;
                    chkSuppressLast.Checked = _Current.Data.SuppressLastChar;
                    chkAutomaticDoubleEquals.Checked = _Current.Data.UseDoubleEqualsInsideParens;
                    ContextPicker1.SetData(_Current.Data.Context);
                    SetUseIn(_Current.Data.ReadableContext);
                    TreeListNode ExpansionsNode = tlTemplates.FocusedNode.ParentNode;
                    // At root level the expansion label keeps its previous text. Under a group of
                    // alternates, the second of three shows "Expansion: (2 of 3)".
                    if (ExpansionsNode != null)
                    {
                        if (TemplateWrapper.FromNode(ExpansionsNode).IsParentOfAlternateExpansions)
                            lblExpansion.Text = string.Format("Expansion: ({0} of {1})", ExpansionsNode.Nodes.IndexOf(tlTemplates.FocusedNode) + 1, ExpansionsNode.Nodes.Count);
                        else
                            lblExpansion.Text = "Expansion: ";
                    }
                    // Priority is the item's index within Items, from 0 to Count - 1, so the first
                    // item cannot move up and the last cannot move down.
                    btnPrevExpansion.Enabled = _Current.Data.Priority > 0;
                    btnNextExpansion.Enabled = _Current.Data.Priority < _Current.Template.Items.Count - 1;
                    btnLowerPriority.Enabled = _Current.Data.Priority < _Current.Template.Items.Count - 1;
                    btnRaisePriority.Enabled = _Current.Data.Priority > 0;
                    btnDeleteExpansion.Enabled = _Current.Template.Items.Count > 1;
                    EnableControls(EnableState.Template);
                }
                finally
                {
                    _UpdatingInternally = false;
                }
            }
            /// <summary>
            /// Empties the language's collection, then refills it from the current tree order via
            /// NodesToCategories.
            /// </summary>
            private void TransferTreeListToCollection(string aLanguageID)
            {
                TemplateCategoryCollection lCollection = _AllTemplates[aLanguageID];
                lCollection.Clear();
                NodesToCategories(tlTemplates.Nodes, null, lCollection);
            }
            /// <summary>
            /// Builds a nested menu that mirrors only the category hierarchy. Each item is mapped
            /// to its tree node in MoveToItems for the click handler, and template nodes, along
            /// with everything below them, are skipped.
            /// </summary>
            private void WalkTreeToMenu(TreeListNodes aNodes, Menu.MenuItemCollection aMenus)
            {
                foreach (TreeListNode lTreeNode in aNodes)
                {
                    TemplateWrapper lWrapper = TemplateWrapper.FromNode(lTreeNode);
                    if (lWrapper.IsCategory)
                    {
                        MenuItem lMenuItem = new MenuItem(lWrapper.Category.Name,
                            new System.EventHandler(this.miMoveTo_Click));
                        aMenus.Add(lMenuItem);
                        MoveToItems.Add(lMenuItem, lTreeNode);
                        WalkTreeToMenu(lTreeNode.Nodes, lMenuItem.MenuItems);
                    }
                }
            }
            /// <summary>
            /// Inserts the language extension before the file's extension and drops any directory
            /// part. Example: "dir\Templates.xml" with "cs" gives "Templates.cs.xml". Null
            /// arguments give an empty string, and an empty extension returns fileName unchanged.
            /// </summary>
            private string GetFileNameWithLanguageID(string fileName, string languageExt)
            {
                if (fileName == null || languageExt == null)
                {
                    return string.Empty;
                }

                if(languageExt == string.Empty)
                {
                    return fileName;
                }

                string lTemplatesNameWithoutExtension = Path.GetFileNameWithoutExtension(fileName);
                string lTemplatesExt = Path.GetExtension(fileName);
                return lTemplatesNameWithoutExtension + "." + languageExt + lTemplatesExt;
            }
            /// <summary>
            /// Resolves both paths for the page's current LanguageID.
            /// </summary>
            private void GetTemplatesPaths(out string restoreToPath, out string restoreFromPath)
            {
                GetTemplatesPaths(out restoreToPath, out restoreFromPath, LanguageID);
            }

            #endregion
	}
}
