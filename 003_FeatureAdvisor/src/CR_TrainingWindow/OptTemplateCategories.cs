/*
 * Lets the user edit, for the current language, named groups of template items and choose which
 * templates each item covers. The left tree holds groups as root nodes tagged with Group, with
 * their TemplateItem children below. Focusing a node switches the right side between the group
 * editor and the item editor. The item editor's check-box tree of templates, folders and numbered
 * alternatives writes straight into the focused TemplateItem. Each edit records LanguageID in
 * languageIdForUpdate. Groups come from a lazily built GroupsByLanguage cache; prepare, cancel,
 * scheme change and options close discard it, and commit serializes it and passes the recorded ids
 * to GroupsManager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using System.Drawing;
using System.Drawing.Drawing2D;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls;
using DevExpress.ZenmeRix.Controls.LookAndFeel;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;


namespace CR_TrainingWindow
{
    [UserLevel(DevExpress.CodeRush.Core.UserLevel.NewUser)]
    public partial class OptTemplateCategories : OptionsPage, IColorSamplePreviewProvider
	{
        /// <summary>
        /// Folder node in templatesList currently shown with a hover image (4 collapsed, 5
        /// expanded). MouseMove uses it to restore the plain image (0 collapsed, 1 expanded) once
        /// the pointer reaches another node; it is null while the pointer last rested on a
        /// non-folder node.
        /// </summary>
        private DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.TreeListNode lastHoverFolder = null;
        /// <summary>
        /// Working copy of the groups. Null means the next read of Groups creates a fresh
        /// GroupsByLanguage, so resetting it drops every uncommitted edit held in it.
        /// </summary>
        private GroupsByLanguage groupsByLanguage = null;
        /// <summary>
        /// Used as a set of edited language ids, with each key stored as its own value; it stays
        /// null until the first edit or after a scheme change.
        /// </summary>
        private Dictionary<string, string> languageIdForUpdate;
        /// <summary>
        /// True while BuildGroups refills templateGroups, so templateGroups_FocusedNodeChanged
        /// ignores the focus changes caused by clearing and appending nodes.
        /// </summary>
        private bool fillingGroups = false;

        public OptTemplateCategories()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Records a language id once. Null or empty ids are dropped, and a repeated id returns
        /// early, because Dictionary.Add would throw ArgumentException on a duplicate key.
        /// </summary>
        public void AddLanguageIdForUpadte(string languageId)
        {
            if (string.IsNullOrEmpty(languageId))
                return;

            if (languageIdForUpdate == null)
            {
                languageIdForUpdate = new Dictionary<string, string>();
            }
            if (languageIdForUpdate.ContainsKey(languageId))
                return;

            languageIdForUpdate.Add(languageId, languageId);
        }

        /// <summary>
        /// Creates the cache on first use, then passes it with the current LanguageID to
        /// GroupsManager.GetGroups. After any reset of groupsByLanguage the next read starts from a
        /// new container.
        /// </summary>
        public Groups Groups
        {
            get
            {
                if(groupsByLanguage == null)
                {
                    groupsByLanguage = new GroupsByLanguage();
                }

                return GroupsManager.GetGroups(groupsByLanguage, LanguageID);
            }
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// The page offers no color sample preview, so every setting gets null.
        /// </summary>
        public System.Windows.Forms.Control GetPreview(DevExpress.CodeRush.Core.ColorSetting setting)
        {
            return null;
        }

        /// <summary>
        /// Template node in templatesList whose numbered alternative rows were added by
        /// templatesList_DoubleClick. UpdateAltNode clears those rows before another node takes its
        /// place, so at most one template shows alternatives at a time.
        /// </summary>
        private TreeListNode lastExpnadedAltNode = null;

        /// <summary>
        /// Builds the template tree before the groups, because BuildGroups ends by focusing a node,
        /// and showing an item fills check states into templatesList, which must already hold the
        /// current language's templates.
        /// </summary>
        private void OnPreparePage()
        {
            ViewHelper.BuildTemplateTree(LanguageID, templatesList);            
            BuildGroups();
        }

        /// <summary>
        /// Discards the cache so the page starts from stored data, then subscribes to OptionsClosed
        /// and SchemeChanged; EventNexus_OptionsClosed detaches both.
        /// </summary>
        private void OptTemplateCategories_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            groupsByLanguage = null;
            EventNexus.OptionsClosed += new OptionsClosedEventHandler(EventNexus_OptionsClosed);
            DevExpress.CodeRush.Common.SchemesHelper.SchemeChanged += new DevExpress.CodeRush.Common.SchemeChangedEventHandler(SchemesHelper_SchemeChanged);
            OnPreparePage();
        }

        /// <summary>
        /// Forgets the pending language ids here and in GroupsManager, and drops the cache, so the
        /// next read of Groups starts from a new container.
        /// </summary>
        void SchemesHelper_SchemeChanged(EventArgs ea)
        {
            languageIdForUpdate = null;
            GroupsManager.ResetIdsForUpdate();
            groupsByLanguage = null;
        }

        /// <summary>
        /// Detaching with freshly created delegates works because C# delegate removal matches on
        /// target and method, not on the instance.
        /// </summary>
        void EventNexus_OptionsClosed(EventArgs ea)
        {
            groupsByLanguage = null;
            EventNexus.OptionsClosed -= new OptionsClosedEventHandler(EventNexus_OptionsClosed);
            DevExpress.CodeRush.Common.SchemesHelper.SchemeChanged -= new DevExpress.CodeRush.Common.SchemeChangedEventHandler(SchemesHelper_SchemeChanged);
        }

        /// <summary>
        /// Serializes the whole cache first, then hands each recorded language id to GroupsManager;
        /// empty keys are skipped, although AddLanguageIdForUpadte already refuses them.
        /// </summary>
        void OptTemplateCategories_CommitChanges(object sender, CommitChangesEventArgs ea)
        {
            GroupsManager.Serialize(groupsByLanguage);
            if (languageIdForUpdate != null)
            {
                foreach (string value in languageIdForUpdate.Keys)
                {
                    if (!string.IsNullOrEmpty(value))
                    {
                        GroupsManager.AddLanguageIdForUpadte(value);
                    }
                }
            }
        }

        /// <summary>
        /// Report arguments that hold only the one group and set ShowOnlyGroups, which the preview
        /// uses to render a single group.
        /// </summary>
        private ReportArgs GetFakeArgs(Group gr)
        {
            ReportArgs args = new ReportArgs() { ShowOnlyGroups = true };
            args.AddGroup(gr);
            return args;
        }

        /// <summary>
        /// The preview renders only when the focused node is a group; when an item node has focus,
        /// the browser keeps its last content.
        /// </summary>
        private void UpdateBrowser()
        {
            DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.TreeListNode node = templateGroups.FocusedNode;
            if (node == null)
            {
                return;
            }
            Group gr = node.Tag as Group;
            if (gr == null)
            {
                return;
            }
            FilesManager.Manager.CreatePreviewReport(previewBrowser, GetFakeArgs(gr));
        }

        /// <summary>
        /// Together with GetPageName this makes FullPath "Editor\Training\Template Categories", and
        /// the same pair keys Storage.
        /// </summary>
        public static string GetCategory()
        {
            return @"Editor\Training";
        
        }

        public static string GetPageName()
        {
            return "Template Categories";
        }

        /// <summary>
        /// Asks the options service for the user level registered for this page type.
        /// </summary>
        public static DevExpress.CodeRush.Core.UserLevel GetLevel()
        {
            DevExpress.CodeRush.Core.UserLevel level = DevExpress.CodeRush.Core.CodeRush.Options.GetLevel(typeof(OptTemplateCategories));
            return level;
        }

        private void OptTemplateCategories_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {

        }

        /// <summary>
        /// Dropping the cache throws away unsaved group edits; the next read of Groups rebuilds
        /// them.
        /// </summary>
        private void OptTemplateCategories_CancelChanges(object sender, OptionsPageStorageEventArgs ea)
        {
            groupsByLanguage = null;            
        }

        /// <summary>
        /// Rebuilds both trees for the new LanguageID. The cache is not reset here, so Groups reads
        /// the new language from the same container.
        /// </summary>
        private void OptTemplateCategories_LanguageChange(object sender, LanguageChangedEventArgs ea)
        {
            OnPreparePage();
        }

        /// <summary>
        /// Only folder nodes change image; index 1 is the expanded-folder picture, matching what
        /// MouseMove restores for expanded folders.
        /// </summary>
        private void templatesList_BeforeExpand(object sender, BeforeExpandEventArgs e)
        {
            if (!e.CanExpand)
                return;
            DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.TreeListNode node = e.Node;
            if (node == null)
            {
                return;
            }
            TemplateWrapper wr = node.Tag as TemplateWrapper;
            if (wr == null || !wr.IsFolder)
            {
                return;
            }

            SetImage( node,1);
        }

        /// <summary>
        /// Mirrors templatesList_BeforeExpand, putting the collapsed-folder image 0 on folders.
        /// </summary>
        private void templatesList_BeforeCollapse(object sender, BeforeCollapseEventArgs e)
        {
            if (!e.CanCollapse)
                return;
            DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.TreeListNode node = e.Node;
            if (node == null)
            {
                return;
            }
            TemplateWrapper wr = node.Tag as TemplateWrapper;
            if (wr == null || !wr.IsFolder)
            {
                return;
            }
            SetImage( node, 0 );
        }

        /// <summary>
        /// The tree hides expand buttons and ignores double-click expansion, so clicking a folder's
        /// select image is how folders open and close.
        /// </summary>
        private void templatesList_SelectImageClick(object sender, NodeClickEventArgs e)
        {
            DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.TreeListNode node = e.Node;
            
            if (node == null)
            {
                return;
            }

            TemplateWrapper wr = node.Tag as TemplateWrapper;
            if (wr == null || !wr.IsFolder)
            {
                return;
            }

            node.Expanded = !node.Expanded;

        }

        /// <summary>
        /// Sets both indexes so a folder's picture stays the same when the node becomes selected.
        /// </summary>
        private void SetImage(DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.TreeListNode node, int imageIndex)
        {
            node.SelectImageIndex = imageIndex;            
            node.ImageIndex = imageIndex;
        }

        private void templatesList_MouseMove(object sender, MouseEventArgs e)
        {
            if ((TreeList)sender == null)
            {
                return;
            }
            // Hit-tests the pointer position in list coordinates; info.Node is null over empty
            // space.
            TreeListHitInfo info = templatesList.CalcHitInfo(new System.Drawing.Point(e.X, e.Y));
            if (info==null)
            {
                return;
            }
            DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.TreeListNode node = info.Node;
            // Trace: moving from a collapsed folder A onto a template B restores A to 0 and,
            // because B is not a folder, clears lastHoverFolder. Moving onto an expanded folder C
            // then gives C image 5 and records it. Moves inside the same node change nothing.
            if (lastHoverFolder != null && lastHoverFolder != node)
            {
                if (lastHoverFolder.Expanded)
                {                    
                    SetImage(lastHoverFolder, 1);
                }
                else
                {                    
                    SetImage(lastHoverFolder, 0);
                }
            }
            if (node != null && lastHoverFolder != node)
            {                
                if (ViewHelper.IsFolder(node))
                {
                    if(node.Expanded)
                        SetImage(node, 5);
                    else
                        SetImage(node, 4);
                    lastHoverFolder = node;
                }
                else
                {
                    lastHoverFolder = null;
                }
            }
        }

        /// <summary>
        /// Restores the plain image of the hovered folder when the pointer leaves the list.
        /// lastHoverFolder stays set, so the next MouseMove onto another node restores it again.
        /// </summary>
        private void templatesList_MouseLeave(object sender, EventArgs e)
        {
            if (lastHoverFolder != null && ViewHelper.IsFolder(lastHoverFolder))
            {
                if (lastHoverFolder.Expanded)
                {
                    lastHoverFolder.ImageIndex = 1;
                }
                else
                {
                    lastHoverFolder.ImageIndex = 0;
                }
            }
        }

        /// <summary>
        /// Applies a check change in the template tree to the focused TemplateItem and does nothing
        /// when a group or no node has focus. Folder rows recurse, template rows add or remove the
        /// template, and alternative rows edit that template's index list.
        /// </summary>
        private void templatesList_AfterCheckNode(object sender, NodeEventArgs e)
        {
            TreeListNode childNode = e.Node;
            if (childNode == null)
            {
                return;
            }
            TreeListNode node = templateGroups.FocusedNode;
            if (node == null)
            {
                return;
            }
            TemplateItem ti = node.Tag as TemplateItem;
            if (ti == null)
            {
                return;
            }
            TemplateWrapper wr = childNode.Tag as TemplateWrapper;
            if (wr != null)
            {                
                if (wr.IsFolder)
                {
                    CheckFolder(childNode, childNode.CheckState, ti);
                }
                else
                {
                    Check(ti, wr.Name, childNode.CheckState);
                }
                AddLanguageIdForUpadte(LanguageID);
                return;
            }
            AlternativeWrapper altWr = childNode.Tag as AlternativeWrapper;
            if (altWr == null)
                return;
            // The alternative row's own position among its siblings, as set by
            // templatesList_DoubleClick.
            int index = altWr.Index;
            TreeListNode parentNode = childNode.ParentNode;

            TemplateWrapper twr = parentNode.Tag as TemplateWrapper;
            if (twr == null || twr.IsFolder)
                return;
            string templateName = twr.Name;
            if (string.IsNullOrEmpty(templateName))
                return;
            // Unchecking one alternative. A null Indexes list is treated as every alternative, so
            // it is replaced by all other indexes. Example: three alternatives with none listed,
            // unchecking row 1 adds 0 and 2. Otherwise the index is removed, and the Count check
            // uses the list read before RemoveOnlyIndex. When that list is empty, the template is
            // dropped and its row is unchecked.
            if (childNode.CheckState == CheckState.Unchecked)
            {
                TemplateDataName dataName = ti.GetDataName(templateName);
                if (dataName == null)
                    return;
                List<int> ls = dataName.Indexes;
                if (ls == null)
                {                    
                    if (parentNode.Nodes == null)
                        return;
                    for (int i = 0; i < parentNode.Nodes.Count; i++)
                    {                                                
                        if (i != index)
                        {                            
                            ti.AddOnlyIndex(templateName, i);                      
                        }
                    }
                }
                else
                {
                    ti.RemoveOnlyIndex(templateName, index);
                }
                if (ls != null && ls.Count == 0)
                {
                    parentNode.CheckState = CheckState.Unchecked;
                    ti.RemoveTemplate(templateName);
                }
                else
                {
                    parentNode.CheckState = CheckState.Checked;
                }
            }
            else
            {
                // Checking an alternative also adds its template, so its parent row becomes
                // checked even if it was off.
                ti.AddTemplate(templateName);
                ti.AddOnlyIndex(templateName, index);
                parentNode.CheckState = CheckState.Checked;
            }
            AddLanguageIdForUpadte(LanguageID);
        }

        /// <summary>
        /// Writes the state onto this folder and each nested folder, and adds or removes every
        /// template beneath it in the item. Rows whose tag is not a TemplateWrapper are skipped.
        /// </summary>
        private void CheckFolder(DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.TreeListNode folderNode, CheckState state, TemplateItem ti)
        {
            if (folderNode == null)
                return;
            folderNode.CheckState = state;
            TreeListNodes childNodes = folderNode.Nodes;
            if (childNodes == null)
                return;
            foreach(TreeListNode childNode in childNodes)
            {
                if (childNode == null)
                {
                    continue;
                }
                TemplateWrapper wr = childNode.Tag as TemplateWrapper;
                if (wr != null)
                {
                    if (wr.IsFolder) 
                    {
                        CheckFolder(childNode, state, ti);
                    }
                    else
                    {
                        Check(ti, wr.Name, state);
                    }
                }
            }
        }

        /// <summary>
        /// Anything other than Checked, including Indeterminate, removes the template.
        /// </summary>
        private void Check(TemplateItem ti, string name, CheckState state)
        {
            if (state == CheckState.Checked)
            {
                ti.AddTemplate(name);
            }
            else
            {
                ti.RemoveTemplate(name);
            }
        }

        private void btnAddGroup_Click(object sender, EventArgs e)
        {
            AddGroup("New Group");
            AddLanguageIdForUpadte(LanguageID);
        }

        /// <summary>
        /// Hides both editors; used when BuildGroups produced no group node.
        /// </summary>
        private void DisappearGroups()
        {
            TemplateItemsGroup.Visible = false;
            TemplatesCategoriesGroup.Visible = false;

        }

        /// <summary>
        /// Rebuilds templateGroups from Groups. Groups with a null or empty name are skipped
        /// together with their items. The finally block always clears fillingGroups and either
        /// hides the editors or focuses the first group, even after an early return.
        /// </summary>
        private void BuildGroups()
        {
            fillingGroups = true;
            TreeListNode firstNode = null;
            try
            {
                Groups gs = Groups;
                if (gs == null)
                {
                    return;
                }
                lastHoverFolder = null;
                templateGroups.ClearNodes();
                List<Group> elements = gs.GroupElements;
                if (elements == null)
                {
                    return;
                }                                       
                foreach (Group gr in elements)
                {
                    if (gr == null)
                    {
                        continue;
                    }
                    string name = gr.Name;
                    if (string.IsNullOrEmpty(name))
                    {
                        continue;
                    }
                    TreeListNode node = templateGroups.AppendNode(new object[] { name }, null);
                    if (firstNode == null)
                    {
                        firstNode = node;
                    }
                    node.Tag = gr;
                    List<TemplateItem> items = gr.Items;
                    if (items == null)
                    {
                        continue;
                    }
                    foreach (TemplateItem ti in items)
                    {
                        
                        string itName = ti.Name;
                        TreeListNode tiNode = templateGroups.AppendNode(new object[] { itName }, node);
                        tiNode.Tag = ti;
                    }
                    node.ExpandAll();
                }
            }
            finally
            {
                fillingGroups = false;
                if (firstNode == null)
                {
                    DisappearGroups();

                }
                else
                {
                    // Clearing focus first makes the next assignment a real change.
                    // FocusedNodeChanged therefore runs now that fillingGroups is false and shows
                    // the first group's editor.
                    templateGroups.FocusedNode = null;
                    templateGroups.FocusedNode = firstNode;
                }
            }
        }

        /// <summary>
        /// Adds the node and the model group together. If appending already made the node focused,
        /// focusing it again raises no event, so the group editor is shown directly.
        /// </summary>
        private void AddGroup(string name)
        {
            if (string.IsNullOrEmpty(name))
                return;
            
            TreeListNode node = templateGroups.AppendNode(new object[] { name }, null);
            Group gr = Groups.Add(name);
            node.Tag = gr;
            if (node == templateGroups.FocusedNode)
            {
                ShowCategory();
            }
            else
            {
                templateGroups.SetFocusedNode(node);
            }
        }

        private void btnAddItem_Click(object sender, EventArgs e)
        {
            AddTemplatesItem("New Item", "Description");
            AddLanguageIdForUpadte(LanguageID);
        }

        /// <summary>
        /// Shows the item editor for the focused item. Setting the two text boxes fires their
        /// change handlers, which write the same name and description back to the node and item.
        /// Old alternative rows are cleared before ViewHelper sets the template checks for this
        /// item.
        /// </summary>
        private void ShowTemplateItem()
        {            
            TemplateItemsGroup.Visible = true;
            TemplatesCategoriesGroup.Visible = false;
            TreeListNode node = templateGroups.FocusedNode;
            if (node == null)
            {
                return;
            }
            TemplateItem gr = node.Tag as TemplateItem;
            if (gr == null)
            {
                return;
            }
            templateName.Text = gr.Name;
            templateDescription.Text = gr.Description;
            UpdateAltNode();
            ViewHelper.FillCategory(templatesList, gr);            
        }

        /// <summary>
        /// Setting GroupName fires EditValueChanged when the text changes, which renames the node
        /// to the same text and, through ChangeNodeName, refreshes the group preview.
        /// </summary>
        private void ShowCategory()
        {
            
            TemplatesCategoriesGroup.Visible = true;
            TemplateItemsGroup.Visible = false;
            TreeListNode node = templateGroups.FocusedNode;
            if (node == null)
            {
                return;
            }
            Group gr = node.Tag as Group;
            if (gr == null)
            {
                return;
            }
            this.GroupName.Text = gr.Name;
        }

        /// <summary>
        /// Adds an item under the focused group, or under the parent group when an item is focused.
        /// The new node is then focused, which opens the item editor for it.
        /// </summary>
        private void AddTemplatesItem(string name, string description)
        {
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(description))
                return;

            TreeListNode node = templateGroups.FocusedNode;
            if (node == null)
            {
                return;
            }
            Group gr = node.Tag as Group;
            if (gr == null)
            {//if selected Item then we add it to the same Group as this item belongs to.
                node = node.ParentNode;
                if (node == null)
                    return;
                gr = node.Tag as Group;
                if (gr == null)
                    return;
            }
            TemplateItem ti = new TemplateItem(name, description);
            TreeListNode newNode = templateGroups.AppendNode(new object[] { name }, node);
            node.ExpandAll();
            newNode.Tag = ti;
            gr.AddItem(ti);
            templateGroups.SetFocusedNode(newNode);
        }

        /// <summary>
        /// Only group rows get custom drawing: a left-to-right gradient (angle 0) from the
        /// highlight color, or the menu highlight color when selected, to the control color, with
        /// the first column's text on top. Item rows keep default drawing.
        /// </summary>
        private void templateGroups_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
        {
            if (! (e.Node.Tag is Group))
            {
                return;
            }
            e.Handled = true;
            Color c1 = LookAndFeelHelper.GetSystemColor(UserLookAndFeel.Default.ActiveLookAndFeel, SystemColors.Highlight);
            Color c2 = LookAndFeelHelper.GetSystemColor(UserLookAndFeel.Default.ActiveLookAndFeel, SystemColors.Control);
            if (e.Node.Selected)
            {
                c1 = LookAndFeelHelper.GetSystemColor(UserLookAndFeel.Default.ActiveLookAndFeel, SystemColors.MenuHighlight);
                c2 = LookAndFeelHelper.GetSystemColor(UserLookAndFeel.Default.ActiveLookAndFeel, SystemColors.Control);
            }
            using (Brush brush = new LinearGradientBrush(e.Bounds, c1, c2, 0.0f))
            {
                e.Graphics.FillRectangle(brush, e.Bounds);
            }
            string s = e.Node.GetDisplayText(firstColumn.FieldName);
            if (!string.IsNullOrEmpty(s))
            {
                e.Graphics.DrawString(s, templateGroups.Font, e.Appearance.GetForeBrush(e.Cache), e.Bounds);
            }
        }

        /// <summary>
        /// Shared by templateName and GroupName; since only one editor is visible at a time, the
        /// text renames whichever node has focus.
        /// </summary>
        private void EditValueChanged(object sender, EventArgs e)
        {
            TextEdit edit = sender as TextEdit;
            if (edit == null)
                return;
            ChangeNodeName(templateGroups.FocusedNode, edit.Text);
            
        }

        /// <summary>
        /// Updates the displayed cell and the tagged model object. Only non-item nodes refresh the
        /// preview, since the preview shows groups.
        /// </summary>
        private void ChangeNodeName(DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.TreeListNode node, string newName)
        {
            if (node == null)
            {
                return;
            }
            node.SetValue(0, newName);
            AddLanguageIdForUpadte(LanguageID);
            TemplateItem ti = node.Tag as TemplateItem;
            if (ti != null)
            {
                ti.Name = newName;
            }
            else
            {
                Group gr = node.Tag as Group;
                if (gr != null)
                {
                    gr.Name = newName;
                }
                UpdateBrowser();
            }
        }

        /// <summary>
        /// The false argument moves the focused node up, matching the button's Move Up tooltip;
        /// ViewHelper also receives Groups to keep the model order.
        /// </summary>
        private void btnUp_Click(object sender, EventArgs e)
        {
            ViewHelper.InterchangeFocusedNode(templateGroups, false, Groups);
            AddLanguageIdForUpadte(LanguageID);
        }

        private void btnDown_Click(object sender, EventArgs e)
        {
            ViewHelper.InterchangeFocusedNode(templateGroups, true, Groups);
            AddLanguageIdForUpadte(LanguageID);
        }

        /// <summary>
        /// Chooses the editor from the focused node's tag type; nodes without a tag leave the
        /// current editor as it is.
        /// </summary>
        private void templateGroups_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            if (fillingGroups)
                return;
            TreeListNode node = e.Node;
            if (node == null || node.Tag == null)
            {
                return;
            }
            this.ShowInputPanel(node.Tag.GetType());
        }

        /// <summary>
        /// Any tag type other than Group opens the item editor.
        /// </summary>
        private void ShowInputPanel(Type type)
        {
            if (type == null)
                return;
            if (type == typeof(Group))
                ShowCategory();
            else
                ShowTemplateItem();
        }

        /// <summary>
        /// Removes the focused group from GroupElements, or the focused item from its parent
        /// group's Items, and then deletes the selected nodes from the tree.
        /// </summary>
        private void btnRemoveGroup_Click(object sender, EventArgs e)
        {
            TreeListNode node = templateGroups.FocusedNode;
            if (node == null)
            {
                return;
            }
            Group gr = node.Tag as Group;
            if (gr != null && Groups != null)
            {
                if (Groups.GroupElements != null)
                    Groups.GroupElements.Remove(gr);
            }
            else
            {
                TemplateItem action = node.Tag as TemplateItem;
                if (action != null)
                {
                    TreeListNode parent = node.ParentNode;
                    if (parent != null)
                    {
                        Group pgr = parent.Tag as Group;
                        if (pgr != null)
                        {
                            if (pgr.Items != null)
                                pgr.Items.Remove(action);
                        }
                    }
                }
            }            
            templateGroups.DeleteSelectedNodes();
            AddLanguageIdForUpadte(LanguageID);
        }

        /// <summary>
        /// The language id is recorded before the tag check, so typing while a group has focus
        /// still marks the language as edited.
        /// </summary>
        private void templateDescription_EditValueChanged(object sender, EventArgs e)
        {
            string text = templateDescription.Text;
            
            TreeListNode node = templateGroups.FocusedNode;
            if (node == null)
            {
                return;
            }
            AddLanguageIdForUpadte(LanguageID);
            TemplateItem gr = node.Tag as TemplateItem;
            if (gr == null)
            {
                return;
            }
            gr.Description = text;            
        }

        private void UpdateAltNode()
        {
            UpdateAltNode(null);
        }

        /// <summary>
        /// Clears the alternative rows under the previously remembered template and remembers the
        /// new one; the no-argument form only clears.
        /// </summary>
        private void UpdateAltNode(TreeListNode node)
        {
            if (lastExpnadedAltNode != null)
            {
                lastExpnadedAltNode.Nodes.Clear();
            }
            lastExpnadedAltNode = node;
        }

        /// <summary>
        /// Only templates with more than one data alternative respond. A second double-click
        /// toggles rows already built. Otherwise one row per alternative, labelled 0 to
        /// DataCount-1, is added. A row starts checked only when the template is checked, the item
        /// has a data name, and Indexes is null or contains it. Example: three alternatives with
        /// Indexes [0, 2] check rows 0 and 2 and leave row 1 unchecked.
        /// </summary>
        private void templatesList_DoubleClick(object sender, EventArgs e)
        {
            TreeListNode altNode = templatesList.FocusedNode;
            if (altNode == null)
            {
                return;
            }
            TemplateWrapper twr = altNode.Tag as TemplateWrapper;
            if (twr == null || twr.IsFolder || twr.DataCount <= 1)
            {
                return;
            }
            string tmplName = twr.Name;
            if (string.IsNullOrEmpty(tmplName))
                return;
            TreeListNode node = templateGroups.FocusedNode;
            if (node == null)
            {
                return;
            }
            TemplateItem ti = node.Tag as TemplateItem;
            if (ti == null)
            {
                return;
            }
            if (altNode.HasChildren)
            {
                altNode.Expanded = !altNode.Expanded;
                return;
            }
            List<int> ls = null;
            TemplateDataName dataName = ti.GetDataName(tmplName);
            if (dataName != null)
            {
                ls = dataName.Indexes;
            }
            for (int i = 0; i < twr.DataCount; i++)
            {
                TreeListNode childNode = templatesList.AppendNode(new object[] { i.ToString() }, altNode);
                
                childNode.Tag = new AlternativeWrapper(i);
                childNode.ImageIndex = 3;
                childNode.SelectImageIndex = 2;
                if (altNode.CheckState != CheckState.Checked || dataName == null)
                {
                    childNode.CheckState = CheckState.Unchecked;
                }
                else if (ls == null)
                {
                    childNode.CheckState = CheckState.Checked;
                }
                else if (ls.Contains(i))
                {
                    childNode.CheckState = CheckState.Checked;
                }
                else
                {
                    childNode.CheckState = CheckState.Unchecked;
                }
            }
            // Clears the previous template's alternative rows before this one is remembered.
            UpdateAltNode(altNode);
            altNode.Expanded = true;
        }

        
	}
}
