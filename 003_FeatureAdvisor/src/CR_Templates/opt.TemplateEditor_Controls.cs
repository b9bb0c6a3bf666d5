/*
 * Event handlers and helpers for a template editor page that shows template categories, templates
 * and their alternate expansions in the tlTemplates tree. Each node's Tag holds a TemplateWrapper
 * that ties the node back to its category, template or expansion item. The handlers share state
 * through fields. _CanExpandNode lets a double-click cancel the expand that follows it,
 * _LastEditedNode makes editing need a repeat request on the same node, and _LastFocusedNode is
 * passed to LeavingNode before focus moves. CategoriesToNodes builds the tree recursively and
 * picks _NodeToSelect, while the Create methods update both the model and the tree, then resort
 * and focus. DoSearch walks outward from the focused node through siblings and ancestors.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls;
using DevExpress.ZenmeRix.Controls.LookAndFeel;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;

namespace CR_Templates
{
	public partial class optTemplateEditor : OptionsPage
	{
		#region Control Event Handlers

		/// <summary>
		/// Draws a grip of three full-width lines around the vertical middle: dark, light, dark.
		/// For a height of 10 they fall at y = 4, 5 and 6.
		/// </summary>
		private void splitter2_Paint(object sender, PaintEventArgs e)
		{
			Pen oGrip = SystemPens.ControlDark;
			Pen oGripHighlight = SystemPens.ControlLightLight;
			int width = splitter2.Width;
			int heightHalf = (splitter2.Height / 2);
			int top = heightHalf - 1;
			int bottom = heightHalf + 1;
			e.Graphics.DrawLine(oGrip, new Point(0, top), new Point(width, top));
			e.Graphics.DrawLine(oGripHighlight, new Point(0, heightHalf), new Point(width, heightHalf));
			e.Graphics.DrawLine(oGrip, new Point(0, bottom), new Point(width, bottom));
		}
		/// <summary>
		/// Always reports no effect, so nothing can be dropped onto tlCatTemplates; its nodes are
		/// only dragged out to tlTemplates (see tlTemplates_DragDrop).
		/// </summary>
		private void tlCatTemplates_DragOver(object sender, DragEventArgs e)
		{
			e.Effect = DragDropEffects.None;
		}
		/// <summary>
		/// Opens the focused tlTemplates node, then focuses its first child whose template matches
		/// the template double-clicked in tlCatTemplates. If no child matches, focus stays where it
		/// was.
		/// </summary>
		private void tlCatTemplates_DoubleClick(object sender, EventArgs e)
		{
			ExpandNode(tlTemplates.FocusedNode);
			foreach (TreeListNode node in tlTemplates.FocusedNode.Nodes)
				if (TemplateWrapper.FromNode(tlCatTemplates.FocusedNode).Template == TemplateWrapper.FromNode(node).Template)
				{
					SetFocusedNode(node);
					return;
				}
		}
		private void tlTemplates_AfterFocusNode(object aSender, NodeEventArgs ea)
		{
		}
		/// <summary>
		/// LeavingNode gets the previous node before Current changes. The new node is then stored
		/// as _LastFocusedNode for the next change. A null node, or a node without a wrapper,
		/// clears Current.
		/// </summary>
		private void tlTemplates_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
		{
			LeavingNode(_LastFocusedNode);
			_FocusedNode = e.Node;
			if ((e.Node != null) && (e.Node.Tag is TemplateWrapper))
				Current = (TemplateWrapper)e.Node.Tag;
			else
				Current = null;
			_LastFocusedNode = _FocusedNode;
		}
		/// <summary>
		/// A template node holding alternate expansions cannot be collapsed while it still has
		/// child nodes.
		/// </summary>
		private void tlTemplates_BeforeCollapse(object sender, BeforeCollapseEventArgs e)
		{
			if (TemplateWrapper.FromNode(e.Node).IsParentOfAlternateExpansions && e.Node.HasChildren)
				e.CanCollapse = false;
		}
		/// <summary>
		/// Expansion item nodes and the Misc category cannot be dragged; every other node can.
		/// </summary>
		private void tlTemplates_BeforeDragNode(object sender, BeforeDragNodeEventArgs ea)
		{
			if (ea.Node.Tag is TemplateWrapper)
			{
				TemplateWrapper data = (TemplateWrapper)ea.Node.Tag;
				if (data.IsData)
					ea.CanDrag = false;
				if (data.IsCategory)
					if (data.Category.Name == STR_MiscCategory)
						ea.CanDrag = false;
			}
		}
		/// <summary>
		/// Only the node recorded by tlTemplates_DoubleClick is refused, and the field is reset, so
		/// the block applies to a single expand only.
		/// </summary>
		private void tlTemplates_BeforeExpand(object sender, BeforeExpandEventArgs ea)
		{
			ea.CanExpand = (_CanExpandNode == null) || (_CanExpandNode != ea.Node);
			_CanExpandNode = null;
		}
		/// <summary>
		/// Image 1 is shown while GetDragDropEffect allows the focused node to be dropped; -1 hides
		/// the drag image. The local tree comes from the sender, not the field.
		/// </summary>
		private void tlTemplates_CalcNodeDragImageIndex(object sender, CalcNodeDragImageIndexEventArgs e)
		{
			TreeList tlTemplates = sender as TreeList;
			if (GetDragDropEffect(tlTemplates, tlTemplates.FocusedNode) == DragDropEffects.None)
				e.ImageIndex = -1; // no image
			else
				e.ImageIndex = 1;
		}
		/// <summary>
		/// Writes edited text back to the model: a category node renames its category, and any node
		/// carrying a Template renames that template.
		/// </summary>
		private void tlTemplates_CellValueChanged(object sender, CellValueChangedEventArgs ea)
		{
			TemplateWrapper data = TemplateWrapper.FromNode(ea.Node);
			if (data == null)
				return;
			if (data.IsCategory)
				data.Category.Name = (string)ea.Value;
			if (data.Template != null)
				data.Template.Name = (string)ea.Value;
		}
		/// <summary>
		/// Sort rule: nodes without a wrapper compare equal. Categories come before templates, and
		/// Misc comes after every other category. Other categories sort by name.
		/// </summary>
		private void tlTemplates_CompareNodeValues(object sender, CompareNodeValuesEventArgs ea)
		{
			TemplateWrapper wrapper1;
			if (ea.Node1.Tag is TemplateWrapper)
				wrapper1 = (TemplateWrapper)ea.Node1.Tag;
			else
			{
				ea.Result = 0;
				return;
			}
			TemplateWrapper wrapper2;
			if (ea.Node2.Tag is TemplateWrapper)
				wrapper2 = (TemplateWrapper)ea.Node2.Tag;
			else
			{
				ea.Result = 0;
				return;
			}
			if (wrapper1.IsCategory)
			{
				if (wrapper2.IsCategory)
				{
					if (wrapper1.Category.Name == STR_MiscCategory)
						ea.Result = 1;
					else
						if (wrapper2.Category.Name == STR_MiscCategory)
						ea.Result = -1;
					else
						ea.Result = string.Compare(wrapper1.Category.Name, wrapper2.Category.Name);
				}
				else
					ea.Result = -1;
			}
			else
				if (wrapper1.Template != null)
			{
				// A template compared against a node without a template (a category) gets 1, so
				// templates sort after categories.
				if (wrapper2.Template != null)
				{
					// Expansion items sort by Priority ascending, so priority 0 comes before 2.
					if (wrapper1.IsData)
					{
						if (wrapper1.Data.Priority == wrapper2.Data.Priority)
							ea.Result = 0;
						else
							if (wrapper1.Data.Priority < wrapper2.Data.Priority)
							ea.Result = -1;
						else
							ea.Result = 1;
					}
					else
					{
						// When names differ only in case, a case-sensitive template sorts before
						// an insensitive one, so "Prop" (sensitive) comes before "prop". If both
						// have the same flag, the case-aware compare decides. Names that differ
						// otherwise compare ignoring case.
						if (wrapper1.Template.Name.ToLower() == wrapper2.Template.Name.ToLower())
						{
							if (wrapper1.Template.CaseSensitiveName)
								if (wrapper2.Template.CaseSensitiveName)
									ea.Result = string.Compare(wrapper1.Template.Name, wrapper2.Template.Name);
								else
									ea.Result = -1;
							else
								if (wrapper2.Template.CaseSensitiveName)
								ea.Result = 1;
							else
								ea.Result = string.Compare(wrapper1.Template.Name, wrapper2.Template.Name);
						}
						else
							ea.Result = string.Compare(wrapper1.Template.Name, wrapper2.Template.Name, true);
					}
				}
				else
					ea.Result = 1;
			}
			else
				ea.Result = 0;
		}
		/// <summary>
		/// Draws the name cell by hand and sets Handled so the default drawing is skipped.
		/// Non-category text starts 15 pixels further left, and the right edge is cut by
		/// LeftMargin. Disabled nodes are drawn in the look-and-feel gray text colour.
		/// </summary>
		private void tlTemplates_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
		{
			int shift = 0;
			if (!NodeIsCategory(e.Node))
				shift = 15;

			Rectangle rectangle = Rectangle.FromLTRB(
				e.Bounds.Left - shift,
				e.Bounds.Top,
				e.Bounds.Right - tlTemplates.LeftMargin,
				e.Bounds.Bottom);
			e.Graphics.FillRectangle(e.Appearance.GetBackBrush(e.Cache), rectangle);
			Brush TextBrush;
			if (IsNodeEnabled(e.Node))
				TextBrush = e.Appearance.GetForeBrush(e.Cache);
			else
				TextBrush = new SolidBrush(LookAndFeelHelper.GetSystemColor(UserLookAndFeel.Default.ActiveLookAndFeel, SystemColors.GrayText));
			e.Graphics.DrawString(e.Node.GetDisplayText(tlcName), e.Appearance.GetFont(), TextBrush, rectangle, e.Appearance.GetStringFormat());
			// Only the brush created above for disabled nodes is disposed; the fore brush obtained
			// from the appearance cache is not.
			if (TextBrush is SolidBrush && !IsNodeEnabled(e.Node))
				TextBrush.Dispose();
			e.Handled = true;
		}
		/// <summary>
		/// Draws the select and state images with the default paint helper, but only those whose
		/// rectangle needs a redraw. The clip is saved before each image and restored after it, and
		/// Handled stops default drawing.
		/// </summary>
		private void tlTemplates_CustomDrawNodeImages(object sender, CustomDrawNodeImagesEventArgs ea)
		{
			DevExpress.ZenmeRix.Controls.Utils.Drawing.GraphicsCache cache = new DevExpress.ZenmeRix.Controls.Utils.Drawing.GraphicsCache(ea.Graphics);
			DevExpress.ZenmeRix.Controls.Utils.Paint.Clipping clipInfo = new DevExpress.ZenmeRix.Controls.Utils.Paint.Clipping();
			CustomDrawNodeImagesEventArgs args = ea;
			if (tlTemplates.Painter.NeedsRedraw(args.SelectRect))
			{
				IntPtr saveClip = clipInfo.MySaveClip(ea.Graphics);
				tlTemplates.Painter.DefaultPaintHelper.DrawNodeSelectImage(args);
				clipInfo.MyRestoreClip(ea.Graphics, saveClip);
			}
			if (tlTemplates.Painter.NeedsRedraw(args.StateRect))
			{
				IntPtr saveClip = clipInfo.MySaveClip(ea.Graphics);
				tlTemplates.Painter.DefaultPaintHelper.DrawNodeStateImage(args);
				clipInfo.MyRestoreClip(ea.Graphics, saveClip);
			}
			ea.Handled = true;
		}
		/// <summary>
		/// Records the node under the mouse so that tlTemplates_BeforeExpand cancels the expand
		/// caused by this double-click.
		/// </summary>
		private void tlTemplates_DoubleClick(object sender, EventArgs e)
		{
			_CanExpandNode = GetNodeUnderMouse(sender as TreeList);
		}
		/// <summary>
		/// A node dragged inside tlTemplates is handed to MoveNodeData with the node under the
		/// mouse; if that refuses, nothing more happens. A node dragged from tlCatTemplates is
		/// matched to the focused node's child holding an equal wrapper. That child is moved, and
		/// the dragged copy is deleted from tlCatTemplates.
		/// </summary>
		private void tlTemplates_DragDrop(object sender, DragEventArgs ea)
		{
			// If drag op is internal, do the move in the code lib tree.
			TreeListNode dragNode = GetDragNode(ea.Data);
			if (dragNode.TreeList == tlTemplates)
			{
				TreeListNode dropNode = tlTemplates.CalcHitInfo(tlTemplates.PointToClient(Control.MousePosition)).Node;
				if (!MoveNodeData(dragNode, dropNode))
					return;
			}
			if (dragNode.TreeList == tlCatTemplates)
			{
				TemplateWrapper dragData = TemplateWrapper.FromNode(dragNode);
				foreach (TreeListNode node in tlTemplates.FocusedNode.Nodes)
					if (TemplateWrapper.FromNode(node) == dragData)
					{
						TreeListNode dropNode = tlTemplates.CalcHitInfo(tlTemplates.PointToClient(Control.MousePosition)).Node;
						tlTemplates.MoveNode(node, dropNode);
						tlCatTemplates.DeleteNode(dragNode);
						MoveNodeData(node, dropNode);
						return;
					}
			}
		}
		/// <summary>
		/// Lets GetDragDropEffect decide the cursor effect for the dragged node over the receiving
		/// tree.
		/// </summary>
		private void tlTemplates_DragOver(object sender, DragEventArgs ea)
		{
			TreeListNode dragNode = GetDragNode(ea.Data);
			ea.Effect = GetDragDropEffect(sender as TreeList, dragNode);
		}
		/// <summary>
		/// F2 asks for the in-place editor; tlTemplates_ShowingEditor still decides whether it
		/// opens.
		/// </summary>
		private void tlTemplates_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.F2)
			{
				tlTemplates.ShowEditor();
				e.Handled = true;
			}
		}
		/// <summary>
		/// Left click on a category: a hit on the folder image toggles expansion, and a hit on the
		/// check box toggles its check option. Right click focuses the node under the mouse and
		/// remembers it in _LastCategoryHinted.
		/// </summary>
		private void tlTemplates_MouseDown(object sender, MouseEventArgs ea)
		{
			if (ea.Button == MouseButtons.Left)
			{
				TreeListHitInfo info = tlTemplates.CalcHitInfo(new Point(ea.X, ea.Y));
				if ((info.Node != null) && (info.Node.Tag != null))
				{
					TreeListNode node = info.Node;
					if (TemplateWrapper.FromNode(node).IsCategory)
					{
						if (HitInFolder(info))
						{
							if (!node.Expanded)
								ExpandNode(node);
							else
								CollapseNode(node);
						}
						else if (HitInCheckbox(info))
							ToggleNodeCheckOption(tlTemplates, info.Node);
					}
				}
			}
			else if (ea.Button == MouseButtons.Right)
			{
				TreeListHitInfo info = tlTemplates.CalcHitInfo(new Point(ea.X, ea.Y));
				if ((info.Node != null) && (info.Node.Tag != null))
				{
					TreeListNode node = info.Node;
					_LastCategoryHinted = node;
					SetFocusedNode(node);
				}
			}
		}
		/// <summary>
		/// The editor opens only if the focused node was also the node of the previous request. The
		/// first request on a newly focused node is cancelled, and a second one on the same node
		/// edits it. Expansion item nodes never open the editor.
		/// </summary>
		private void tlTemplates_ShowingEditor(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (_LastEditedNode != tlTemplates.FocusedNode || FocusedNodeWrapper().IsData)
			{
				e.Cancel = true;
			}
			_LastEditedNode = tlTemplates.FocusedNode;
		}
		/// <summary>
		/// Moves the editor 15 pixels left and widens it by the same amount for non-category nodes,
		/// matching the text shift in tlTemplates_CustomDrawNodeCell.
		/// </summary>
		private void tlTemplates_ShownEditor(object sender, EventArgs e)
		{
			int shift = 0;
			if (!NodeIsCategory(tlTemplates.FocusedNode))
				shift = 15;
			tlTemplates.ActiveEditor.Left -= shift;
			tlTemplates.ActiveEditor.Width += shift;
		}
		#endregion
		#region General Utility Routines
		/// <summary>
		/// Only root nodes are checked: true if any is expanded, false for an empty tree.
		/// </summary>
		private bool CanCollapseNodes()
		{
			int count = tlTemplates.Nodes.Count;
			if (count < 1)
				return false;
			for (int i = 0; i < count; i++)
				if (tlTemplates.Nodes[i].Expanded)
					return true;
			return false;
		}

		/// <summary>
		/// Appends one node per category under node, then recurses with that category as
		/// parentCategory. Each category's templates are therefore appended after its
		/// subcategories, and at the top level (null parent) only categories are added. State info
		/// marks enabled categories Selected and disabled ones Ignored. Ignored nodes pass true
		/// only when the parent exists, is enabled and has templates.
		/// </summary>
		private void CategoriesToNodes(TemplateCategory parentCategory, TemplateCategoryCollection categories, TreeList treeList, TreeListNode node, bool assignStateInfo, bool createItems, bool usePreviousExpansionInfo)
		{
			int count = categories.Count;
			for (int i = 0; i < count; i++)
			{
				TemplateCategory category = categories[i];
				TemplateWrapper data = new TemplateWrapper(category, parentCategory);
				TreeListNode newNode = treeList.AppendNode(new object[] { category.Name }, node);
				newNode.SelectImageIndex = 0;
				newNode.Tag = data;
				if (assignStateInfo)
					if (category.Enabled)
						SetFamilyCheck(newNode, CheckOption.Selected, false);
					else
					{
						bool enabled = parentCategory != null && parentCategory.Enabled && parentCategory.Templates.Count > 0;
						SetFamilyCheck(newNode, CheckOption.Ignored, enabled);
					}
				if (category.Categories.Count > 0 || category.Templates.Count > 0)
					newNode.HasChildren = true;
				if (usePreviousExpansionInfo && category.OptExpanded)
					ExpandNode(newNode);
				else
					newNode.Expanded = false;
				// A node whose path equals _SelectNodePath exactly becomes the node to select.
				if (NodePath(newNode) == _SelectNodePath)
					_NodeToSelect = newNode;
				CategoriesToNodes(category, category.Categories, treeList, newNode, assignStateInfo, createItems, usePreviousExpansionInfo);
			}
			if (parentCategory != null)
			{
				count = parentCategory.Templates.Count;
				for (int i = 0; i < count; i++)
				{
					Template template = parentCategory.Templates[i];
					TemplateWrapper data = new TemplateWrapper(template);
					// Each template is expected to have at least one item. The template's own node
					// points at item 0.
					data.Data = data.Template.Items[0];
					data.ParentCategory = parentCategory;
					data.DataIndex = 0;
					TreeListNode newNode = treeList.AppendNode(new object[] { template.Name }, node);
					newNode.ImageIndex = 3;
					newNode.SelectImageIndex = 2;
					newNode.Tag = data;
					int nodeCount = template.Items.Count;
					if (NodePath(newNode) == _SelectNodePath)
						_NodeToSelect = newNode;

					// A path that only ends with _SelectNodePath is used if nothing was chosen
					// yet. A template whose trigger, comment, hint and flags all match
					// _SelectTemplate overrides any earlier choice.
					if (NodePath(newNode).EndsWith(_SelectNodePath))
					{
						// Only select if better than what we already have
						if (_NodeToSelect == null)
							_NodeToSelect = newNode;

						// Final arbiter
						if (_SelectTemplate != null &&
							template.ActionHint == _SelectTemplate.ActionHint &&
							template.CaseSensitiveName == _SelectTemplate.CaseSensitiveName &&
							template.Comment == _SelectTemplate.Comment &&
							template.Enabled == _SelectTemplate.Enabled &&
							template.ExpansionTrigger == _SelectTemplate.ExpansionTrigger &&
							template.IsPrimaryTriggered == _SelectTemplate.IsPrimaryTriggered &&
							template.IsSecondaryTriggered == _SelectTemplate.IsSecondaryTriggered
							)
							_NodeToSelect = newNode;
					}
					// Child nodes are built only when there are several items and createItems is
					// set. Each item gets a child labelled with its ReadableContext. If any
					// priority differs from its position, all are renumbered in item order, so
					// priorities 0, 2, 5 become 0, 1, 2.
					if (nodeCount > 1 & createItems)
					{
						newNode.ImageIndex = 7;
						newNode.SelectImageIndex = 6;
						bool NeedAssignPriorities = false;
						for (int j = 0; j < nodeCount; j++)
						{
							TemplateWrapper childData = new TemplateWrapper();
							childData.IsData = true;
							childData.DataIndex = j;
							childData.Template = parentCategory.Templates[i];
							childData.Data = template.Items[j];
							childData.ParentCategory = parentCategory;
							if (template.Items[j].Priority != j)
								NeedAssignPriorities = true;
							TreeListNode childNode = treeList.AppendNode(new object[] { template.Items[j].ReadableContext }, newNode);
							childNode.ImageIndex = 3;
							childNode.SelectImageIndex = 2;
							childNode.Tag = childData;
							if (NodePath(childNode) == _SelectNodePath)
								_NodeToSelect = childNode;
						}
						if (NeedAssignPriorities)
							for (int j = 0; j < nodeCount; j++)
								template.Items[j].Priority = j;
						if (nodeCount > 1)
							newNode.Expanded = true;
					}
				}
			}
		}
		/// <summary>
		/// _UpdatingInternally stays set while the controls are reset to empty or indeterminate,
		/// and is cleared in finally even if a step throws.
		/// </summary>
		private void ClearControls()
		{
			_UpdatingInternally = true;

			try
			{
				chkCaseSensitiveTemplateName.CheckState = CheckState.Indeterminate;
				this.SetTrigger(ExpansionTriggerOption.None);
				edTemplateComment.Text = "";
				edExpansion.Document.Text = "";
				chkAutoSemiColon.CheckState = CheckState.Indeterminate;
				chkIsMultiFile.CheckState = CheckState.Indeterminate;
				chkAutomaticDoubleEquals.CheckState = CheckState.Indeterminate;
				ContextPicker1.Clear();
				SetUseIn("");
			}
			finally
			{
				_UpdatingInternally = false;
			}
		}

		/// <summary>
		/// Forgetting _LastFocusedNode means the next focus change passes null to LeavingNode
		/// instead of a node from the old tree.
		/// </summary>
		private void ClearHistory()
		{
			_BackHistory.Clear();
			_ForwardHistory.Clear();
			_LastFocusedNode = null;
		}

		private void CopyContext()
		{
			ContextPicker1.CopyContext();
		}
		/// <summary>
		/// A null parent adds the category to the root list for the current LanguageID. Otherwise
		/// it is added to the parent's subcategories. There is no duplicate check here. The new
		/// node becomes Current only when it is the tree's sole root node, and it is focused after
		/// resorting.
		/// </summary>
		public DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.TreeListNode CreateCategory(string name, DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.TreeListNode parent)
		{
			TemplateWrapper data = new TemplateWrapper();
			data.Category = new TemplateCategory();
			data.Category.Name = name;
			TreeListNode result;
			if (parent == null)
				_AllTemplates[LanguageID].Add(data.Category);
			else
			{
				TemplateWrapper parentData = TemplateWrapper.FromNode(parent);
				parentData.Category.Categories.Add(data.Category);
				data.ParentCategory = parentData.Category;
			}
			result = tlTemplates.AppendNode(new object[] { data.Category.Name }, parent);
			result.ImageIndex = 0;
			result.SelectImageIndex = 0;
			result.StateImageIndex = 165;
			result.Tag = data;
			if (tlTemplates.Nodes.Count == 1)
				Current = data;
			ResortTemplates();
			SetFocusedNode(result);
			return result;
		}
		/// <summary>
		/// Prompts repeatedly until a name is accepted; cancelling the prompt creates nothing, and
		/// the typed text is kept between attempts. "Misc" is accepted only when no root Misc
		/// exists, and is then created at root whatever parent was chosen. Duplicates are checked
		/// among the nodes captured at the start.
		/// </summary>
		private void CreateCategory(DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.TreeListNode aParent)
		{
			string newCategory = "";
			bool gotName = false;
			string promptText = "";
			TreeListNodes nodes;
			string promptTitle;
			if (aParent == null)
			{
				nodes = tlTemplates.Nodes;
				promptTitle = "Root Category";
			}
			else
			{
				nodes = aParent.Nodes;
				promptText = TemplateWrapper.FromNode(aParent).Category.Name;
				promptTitle = "Category";
			}
			while (!gotName)
			{
				if (!NewItemForm.AskFor(promptTitle, promptText, "New category:", ref newCategory, false))
					return;
				// Check for missuse of the Misc category
				if (newCategory == STR_MiscCategory)
				{
					// Check if Misc is available at root level
					if (FindRootCategory(STR_MiscCategory) == null)
					{
						// Can use it - create as root
						aParent = null;					
					}
					else
					{
						MessageBox.Show("The category {Misc} is reserved. Please try again.", "Information");
						continue;
					}
				}
				gotName = true;
				for (int i = 0; i < nodes.Count; i++)
				{
					TemplateWrapper data = TemplateWrapper.FromNode(nodes[i]);
					if (data.IsCategory && data.Category.Name == newCategory)
					{
						MessageBox.Show("A category with that name already exists. Please try again.", "Information");
						gotName = false;
					}
				}
			}
			CreateCategory(newCategory, aParent);
		}
		/// <summary>
		/// Adds an alternate expansion to the focused template, using the parent template node when
		/// an expansion item is focused. A single-item template has no item children yet, because
		/// CategoriesToNodes builds them only for several items. A child for the existing item is
		/// therefore added first. The new item's priority is the item count before adding, so a
		/// lone item at 0 is followed by one at 1.
		/// </summary>
		private void CreateExpansion(string aExpansion)
		{
			if (FocusedNodeWrapper().Template == null)
				return;
			TreeListNode templateNode = tlTemplates.FocusedNode;
			if (TemplateWrapper.FromNode(templateNode).IsData)
				templateNode = templateNode.ParentNode;
			TemplateWrapper focusedData = FocusedNodeWrapper();
			if (TemplateWrapper.FromNode(templateNode).Template.Items.Count == 1)
			{
				TemplateWrapper data = new TemplateWrapper();
				data.ParentCategory = focusedData.ParentCategory;
				data.Template = focusedData.Template;
				data.Data = focusedData.Data;
				data.IsData = true;
				TreeListNode articulatedNode = tlTemplates.AppendNode(new object[] { data.Template.Name }, templateNode);
				articulatedNode.ImageIndex = 7;
				articulatedNode.SelectImageIndex = 6;
				articulatedNode.Tag = data;
			}
			TemplateWrapper newdata = new TemplateWrapper();
			newdata.ParentCategory = focusedData.ParentCategory;
			newdata.Template = focusedData.Template;
			newdata.Data = new TemplateData();
			newdata.Data.Priority = newdata.Template.Items.Count;
			newdata.Data.Expansion = aExpansion;
			newdata.Template.Items.Add(newdata.Data);
			newdata.IsData = true;
			TreeListNode newNode = tlTemplates.AppendNode(new object[] { newdata.Template.Name }, templateNode);
			newNode.Tag = newdata;
			newNode.ImageIndex = 7;
			newNode.SelectImageIndex = 6;
			actionHint1.Text = "Alternate template expansion created";
			SetFocusedNode(newNode);
		}
		/// <summary>
		/// aParent must be a category node, since its wrapper's Category receives the new one-item
		/// template. The template is added to both the model and the tree, then the tree is
		/// resorted and the new node focused.
		/// </summary>
		private Template CreateTemplate(string aTemplateName, string aExpansion, TreeListNode aParent)
		{
			TemplateWrapper data = new TemplateWrapper();
			data.Template = new Template(aTemplateName);
			data.Data = new TemplateData();
			data.Data.Expansion = aExpansion;
			data.Template.Items.Add(data.Data);
			data.ParentCategory = TemplateWrapper.FromNode(aParent).Category;
			data.ParentCategory.Templates.Add(data.Template);
			TreeListNode newNode = tlTemplates.AppendNode(new object[] { data.Template.Name }, aParent);
			newNode.ImageIndex = 3;
			newNode.SelectImageIndex = 2;
			newNode.Tag = data;
			ResortTemplates();
			SetFocusedNode(newNode);
			return data.Template;
		}
		private Template CreateTemplate(string aTemplateName, TreeListNode aParent)
		{
			return CreateTemplate(aTemplateName, "", aParent);
		}
		/// <summary>
		/// Also drops the node from browse history so back and forward cannot return to it.
		/// </summary>
		private void DeleteNode(TreeListNode node)
		{
			tlTemplates.DeleteNode(node);
			RemoveNodeFromBrowseHistory(node);
		}
		private void DoSearch()
		{
			DoSearch(edSearch.Text, false, SearchType.Name);
		}
		/// <summary>
		/// Empty text does nothing. A deep search with the expansion editor visible first looks,
		/// ignoring case, for the text after the caret (caret 10 searches from 11) and selects it
		/// if found. Otherwise the tree is searched outward from the focused node, and a hit is
		/// shown after LeavingNode records the old node.
		/// </summary>
		private void DoSearch(string searchText, bool exactMatch, SearchType searchType)
		{
			if (searchText == "")
				return;
			// Track the node found by the search
			TreeListNode foundNode = null;
			TreeListNode oldNode = null;
			// Need to compare upper/lower for case insensitive compare
			string searchTextUpper = searchText.ToUpper();

			// Special case - deep search within expansion text
			if (searchType == SearchType.Deep && edExpansion.Visible)
			{
				// Continue searching in expansion browser?
				// Get the current caret position
				int currentExpansionPos = this.edExpansion.Selection.SelStart;
				string expansionText = sdExpansion.Text;
				if (currentExpansionPos >= 0 && currentExpansionPos < expansionText.Length)
				{
					int index = expansionText.ToUpper().IndexOf(searchTextUpper, currentExpansionPos + 1);
					if (index > 0)
					{
						// Found it - set the caret to it
						this.edExpansion.Selection.SelStart = index;
						this.edExpansion.Selection.SelLength = searchText.Length;
						this.edExpansion.Refresh();
						return;
					}
				}
			}

			// Normal library icon or expansion branch searches...
			// Take the current node
			TreeListNode fromNode = tlTemplates.FocusedNode;
			if (fromNode == null)
				return;
			oldNode = fromNode;
			// Track if search should descend the first time
			bool FirstCallAllow = TemplateWrapper.FromNode(fromNode).IsCategory;
			int foundIndex = 0;
			int foundTextLength = 0;
			// A focused category first has its children searched from index 0. After that, each
			// miss searches the siblings after fromNode and then climbs to its parent. For
			// template T in category C under root R, the order is C after T, then R after C, then
			// the roots after R.
			while (fromNode != null)
			{
				// Search within the current node, only descending if only the
				// +/-'d category node is selected
				TreeListNodes nodes;
				int startIndex = 0;
				if (TemplateWrapper.FromNode(fromNode).IsCategory)
				{
					if (FirstCallAllow) // intial +/-
					{
						nodes = fromNode.Nodes;
						startIndex = 0;
					}
					else // +/-'d node, search from next sibling
					{
						if (fromNode.ParentNode == null)
							nodes = tlTemplates.Nodes;
						else
							nodes = fromNode.ParentNode.Nodes;
						startIndex = TreeListUtils.GetNodeIndex(fromNode) + 1;
					}
				}
				else // other icon/child, search from next sibling
				{
					// Non-category nodes sit under a category, so ParentNode is expected to exist
					// here.
					nodes = fromNode.ParentNode.Nodes;
					startIndex = TreeListUtils.GetNodeIndex(fromNode) + 1;
				}
				foundNode = TreeListUtils.SearchTreeFrom(nodes, startIndex, searchTextUpper, searchText, exactMatch, searchType, out foundIndex, out foundTextLength);
				if (foundNode != null) // we found something 
					break;
				// Nothing found where we started on the first iteration
				if (FirstCallAllow)
					FirstCallAllow = false;
				else
					fromNode = fromNode.ParentNode;
			}
			// Check top level, in case we reached the top of the tree on the Sibling or Parent searches
			if (foundNode == null)
				foundNode = TreeListUtils.SearchTreeFrom(tlTemplates.Nodes, 0, searchTextUpper, searchText, exactMatch, searchType, out foundIndex, out foundTextLength);
			if (foundNode == null) // nothing found, so bail
				return;
			LeavingNode(oldNode);	// So back/fwd right
			ShowNode(foundNode);
			SelectFoundText(searchType, searchText, foundTextLength);
		}
		#endregion

	}
}
