/*
 * Helpers for the training window's template tree and colour list box. BuildTemplateTree fills a
 * TreeList from CodeRush's template categories and tags every node with a TemplateWrapper, which
 * the image, folder and check-state helpers later read; FillCategory checks the template nodes an
 * item names and rolls the result up to their folders. InterchangeFocusedNode moves a node among
 * its siblings and mirrors the move in the backing Group lists, and the drawing methods paint list
 * box headers and entries.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using System.Windows.Forms;
using DevExpress.CodeRush.Common;
using System.Drawing;
using DevExpress.ZenmeRix.Controls;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.LookAndFeel;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using System.Drawing.Drawing2D;


namespace CR_TrainingWindow
{
    public static class ViewHelper
    {
        #region Fields
        /// <summary>
        /// Indices into the tree's image list; folders use the same index whether selected or not,
        /// while templates switch between 3 and 2.
        /// </summary>
        public const int IMG_ClosedFolder = 0x0000;
        public const int IMG_OpenedFolder = 0x0001;
        public const int IMG_SelectedTemplateNode = 0x0002;
        public const int IMG_TemplateNode = 0x0003;
        public const int IMG_SelectedClosedFolder = 0x0004;
        public const int IMG_SelectedOpenedFolder = 0x0005;

        public const string NewGroupName = "New Group";
        public const string NewItemName = "New Item";
        public const string NewItemDescription = "Description";
        #endregion

        #region BuildTemplateTree
        public static void BuildTemplateTree(string languageId, TreeList templatesList)
        {
            if (templatesList == null)
                return;
            templatesList.ClearNodes();

            TemplateCategoryCollection collection = CodeRush.Templates.GetCategories(languageId);
            if (collection == null)
                return;

            BuildCategoryTemplateTree(collection, templatesList, null);
        }

        public static void FillCategory(TreeList templatesList, TemplateItem item)
        {
            if (templatesList == null || item == null)
                return;

            FillCategory(templatesList.Nodes, item);
        }

        /// <summary>
        /// Recursively sets each template node to Checked when item names it and to Unchecked
        /// otherwise, then gives the parent of this collection a tri-state summary: a folder
        /// holding one checked and one unchecked template becomes Indeterminate, and so does every
        /// folder above it.
        /// </summary>
        private static CheckState FillCategory(TreeListNodes nodes, TemplateItem item)
        {
            if (item == null || nodes == null)
                return CheckState.Unchecked;

            bool hasUnchecked = false;
            bool hasChecked = false;
            bool hasIndeterminate = false;
            foreach (TreeListNode childTemplate in nodes)
            {
                if (childTemplate == null)
                    continue;
                TemplateWrapper wrapper = childTemplate.Tag as TemplateWrapper;
                if (wrapper == null)
                    continue;

                // Nodes without a TemplateWrapper tag are skipped and do not affect the parent's
                // state.
                CheckState state = CheckState.Unchecked;
                if (wrapper.IsFolder)
                    state = FillCategory(childTemplate.Nodes, item);
                else
                {
                    if (item.HasTemplateName(wrapper.Name))
                        childTemplate.CheckState = CheckState.Checked;
                    else
                        childTemplate.CheckState = CheckState.Unchecked;
                    state = childTemplate.CheckState;
                }

                if (state == CheckState.Checked)
                    hasChecked = true;
                else if (state == CheckState.Unchecked)
                    hasUnchecked = true;
                else
                    hasIndeterminate = true;


            }

            // The root collection has no parent node, so the top-level call returns Unchecked; if
            // no child had a wrapper, all three flags stay false and the parent keeps its previous
            // state.
            TreeListNode node = nodes.ParentNode;
            if (node == null)
                return CheckState.Unchecked;

            if (hasIndeterminate || (hasChecked && hasUnchecked))
                node.CheckState = CheckState.Indeterminate;
            else if (hasUnchecked)
                node.CheckState = CheckState.Unchecked;
            else if (hasChecked)
                node.CheckState = CheckState.Checked;
            return node.CheckState;
        }

        /// <summary>
        /// Appends each enabled category under parent, recurses into its subcategories before
        /// adding its templates, and deletes any category node that ends up with no children.
        /// </summary>
        private static void BuildCategoryTemplateTree(TemplateCategoryCollection categories, TreeList templatesList, TreeListNode parent)
        {
            if (templatesList == null || categories == null)
                return;

            for (int index = 0; index < categories.Count; index++)
            {
                TemplateCategory category = categories[index];
                if (category == null)
                    continue;
                if (!category.Enabled)
                    continue;

                TreeListNode categoryNode = templatesList.AppendNode(new Object[] { category.Name }, parent);
                // Folder wrappers record the parent folder's name, or null at the root.
                string parentName = null;
                if (parent != null)
                {
                    TemplateWrapper parentWrapper = parent.Tag as TemplateWrapper;
                    if (parentWrapper != null)
                        parentName = parentWrapper.Name;
                }
                TemplateWrapper wrapper = new TemplateWrapper(true, parentName, category.Name);
                categoryNode.Tag = wrapper;
                SetImages(categoryNode);

                BuildCategoryTemplateTree(category.Categories, templatesList, categoryNode);

                foreach (Template template in category.Templates)
                {
                    if (!template.Enabled)
                        continue;
                    if (string.IsNullOrEmpty(template.Name))
                        continue;
                    // Templates whose name begins with '#' are left out of the tree, as are
                    // disabled or unnamed ones.
                    if (template.Name[0] == '#')
                        continue;

                    TreeListNode templateNode = templatesList.AppendNode(new Object[] { template.Name }, categoryNode);

                    int groupCount = 0;
                    if (template.Items != null)
                        groupCount = template.Items.Count;
                    // Template wrappers store the owning category's name and the number of entries
                    // in template.Items, or 0 when Items is null.
                    TemplateWrapper wrapperTemplate = new TemplateWrapper(false, wrapper.Name, template.Name, groupCount);

                    templateNode.Tag = wrapperTemplate;
                    SetImages(templateNode);

                }
                // Because subcategories are appended first, a category that holds only non-empty
                // subcategories is kept; one left with neither templates nor subcategories is
                // removed.
                if (categoryNode.Nodes.Count == 0)
                    templatesList.DeleteNode(categoryNode);
            }
        }

        public static void SetSelectedImages(TreeListNode node)
        {
            if (node == null)
                return;

            // Folders show the open or closed image according to expansion state in both normal
            // and selected display, while templates switch to a separate selected image.
            if (IsFolder(node))
            {
                if (node.Expanded)
                {
                    node.ImageIndex = IMG_OpenedFolder;
                    node.SelectImageIndex = IMG_OpenedFolder;
                }
                else
                {
                    node.ImageIndex = IMG_ClosedFolder;
                    node.SelectImageIndex = IMG_ClosedFolder;
                }
                return;
            }

            node.ImageIndex = IMG_TemplateNode;
            node.SelectImageIndex = IMG_SelectedTemplateNode;
        }

        public static void SetImages(TreeListNode node)
        {
            if (node == null)
                return;

            // Makes the same image choice as SetSelectedImages; BuildCategoryTemplateTree calls
            // this on every node it creates.
            if (IsFolder(node))
            {
                if (node.Expanded)
                {
                    node.ImageIndex = IMG_OpenedFolder;
                    node.SelectImageIndex = IMG_OpenedFolder;
                }
                else
                {
                    node.ImageIndex = IMG_ClosedFolder;
                    node.SelectImageIndex = IMG_ClosedFolder;
                }
                return;
            }

            node.ImageIndex = IMG_TemplateNode;
            node.SelectImageIndex = IMG_SelectedTemplateNode;
        }

        public static bool IsFolder(TreeListNode node)
        {
            if (node == null)
                return false;
            TemplateWrapper wrapper = node.Tag as TemplateWrapper;
            if (wrapper == null)
                return false;
            return wrapper.IsFolder;
        }

        /// <summary>
        /// Swaps the focused node with its next or previous sibling in the tree, then applies the
        /// same move to the matching list: the top-level group list when the node holds a Group, or
        /// the parent group's Items when it holds a TemplateItem.
        /// </summary>
        public static void InterchangeFocusedNode(TreeList treeList, bool next, Groups grs)
        {
            if (treeList == null)
                return;
            TreeListNode focusedNode = treeList.FocusedNode;
            if (focusedNode == null)
                return;

            TreeListNode neighbourNode = null;
            if (next)
                neighbourNode = focusedNode.NextNode;
            else
                neighbourNode = focusedNode.PrevNode;

            if (neighbourNode == null)
                return;

            // The focused node is placed at the neighbour's index among its siblings.
            int indexNext = treeList.GetNodeIndex(neighbourNode);
            treeList.SetNodeIndex(focusedNode, indexNext);

            Group group = focusedNode.Tag as Group;
            if (group != null)
            {
                Interchange<Group>(grs.GroupElements, group, next);
                return;
            }

            TemplateItem item = focusedNode.Tag as TemplateItem;
            if (item != null)
            {
                TreeListNode parent = focusedNode.ParentNode;
                if (parent != null)
                {
                    group = parent.Tag as Group;
                    if (group != null)
                        Interchange<TemplateItem>(group.Items, item, next);
                }
                return;
            }
        }

        /// <summary>
        /// Moves element one place forward or back by removing and reinserting it: in [A, B, C],
        /// moving B with next true removes index 1 and inserts at 2, giving [A, C, B]; at either
        /// end, or in a one-element list, nothing changes.
        /// </summary>
        private static void Interchange<T>(List<T> coll, T element, bool next)
        {
            if (coll == null || element == null)
                return;
            if (coll.Count == 1)
                return;

            int index = coll.IndexOf(element);
            int indexNeighbour = 0;
            if (next)
            {
                indexNeighbour = index + 1;
                if (indexNeighbour >= coll.Count)
                    return;
            }
            else
            {
                indexNeighbour = index - 1;
                if (indexNeighbour < 0)
                    return;
            }


            coll.RemoveAt(index);
            coll.Insert(indexNeighbour, element);
        }
        #endregion

        #region Draw ListBox
        /// <summary>
        /// String items are drawn as gradient group headers, and any other item as its ToString
        /// text.
        /// </summary>
        public static void DrawLbColorsItem(ListBoxDrawItemEventArgs e, Font font)
        {
            if (e.Item is string)
                DrawGroup(e.Item as string, e, font);
            else
                DrawColorElement(e.Item.ToString(), e, font);
        }

        private static void DrawGroup(string group, ListBoxDrawItemEventArgs e, Font font)
        {
            if (string.IsNullOrEmpty(group))
                return;
            // Handled tells the list box that its default drawing is not needed for this item.
            e.Handled = true;

            Color color = LookAndFeelHelper.GetSystemColor(UserLookAndFeel.Default.ActiveLookAndFeel, SystemColors.Highlight);
            Color color2 = LookAndFeelHelper.GetSystemColor(UserLookAndFeel.Default.ActiveLookAndFeel, SystemColors.Control);
            // Angle 0 makes the gradient run horizontally from the highlight colour to the control
            // colour across the item bounds.
            using (Brush brush = new LinearGradientBrush(e.Bounds, color, color2, 0f))
            {
                e.Graphics.FillRectangle(brush, e.Bounds);
            }

            e.Graphics.DrawString(group, font, e.Appearance.GetForeBrush(e.Cache), e.Bounds);
        }

        private static void DrawColorElement(string elementName, ListBoxDrawItemEventArgs e, Font font)
        {
            if (string.IsNullOrEmpty(elementName))
                return;
            if (e == null)
                return;
            e.Handled = true;

            e.Graphics.FillRectangle(e.Appearance.GetBackBrush(e.Cache), e.Bounds);
            Rectangle rect = e.Bounds;
            // Element names are shifted 15 pixels right so they appear indented relative to the
            // group headers.
            rect.X += 15;
            e.Graphics.DrawString(elementName, font, e.Appearance.GetForeBrush(e.Cache), rect);
        }
        #endregion
    }
}
