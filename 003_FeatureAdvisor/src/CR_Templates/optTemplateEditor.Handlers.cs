/*
 * Event handlers for a template editor options page, which shows one language's templates in a
 * tree list and edits them. Each tree node's tag is a TemplateWrapper that marks it as a category,
 * a template, or a data node holding one alternate expansion, and most handlers start from
 * tlTemplates.FocusedNode and that wrapper. Edits change both the tree and the category and
 * template collections under _AllTemplates. PreparePage and HandleOptionsChanged fill the page
 * through Reload, CommitChanges writes the tree back and stores it, and CancelChanges restores the
 * backup. The flags _ResizingOnOpen and _ChangingSplitterInternally keep the SizeChanged handler
 * from moving the splitter while the page itself is positioning it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.UserControls;           // For ContextPicker.
using DevExpress.ZenmeRix.Controls.Data;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

namespace CR_Templates
{
    public partial class optTemplateEditor : OptionsPage
    {

        //=======================================================
        private void Reload(DecoupledStorage storage)
        {
            // Set before anything else so that the first SizeChanged after opening is ignored;
            // optTemplateEditor_SizeChanged clears the flag on that first call.
            _ResizingOnOpen = true;
            InitializeContextPicker();
            InitializeKeyLabels();
            // A new TemplateLanguages replaces any collection held from an earlier load, so the
            // tree below is rebuilt from it.
            _AllTemplates = new TemplateLanguages(this);
            // The storage must point at the current language before reading, because
            // "SelectedNode" and the splitter values are read per language.
            storage.LanguageID = LanguageID;
            // The saved node path is read into _SelectNodePath before the tree is filled.
            _SelectNodePath = storage.ReadString("Options", "SelectedNode", "");
            TransferCollectionToTreeList(LanguageID);
            FillCommandCombo();
            InitExpansionDocument();
            _TemplatesBackupExists = false;
            // The splitter's current position is the default, so a missing setting leaves the
            // layout as designed.
            int nTemp = storage.ReadInt32("Options", "SplitterPosition", splitter2.SplitPosition);
            // The flag wraps the assignment so that optTemplateEditor_SizeChanged, which does
            // nothing while it is set, does not adjust the panels during it.
            _ChangingSplitterInternally = true;
            splitter2.SplitPosition = nTemp;
            _ChangingSplitterInternally = false;
            int treeSplitterPosition = storage.ReadInt32("Options", "TreeSplitterPosition", splitter1.SplitPosition);
            splitter1.SplitPosition = treeSplitterPosition;
            ClearHistory();
            EnableBrowseButtons();
            // Recorded only after the tree has been rebuilt, so it refers to a node of the new
            // tree.
            _LastFocusedNode = tlTemplates.FocusedNode;
        }
        //=======================================================
        protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
        {
            // Another page or source changed the options, so the whole page is reloaded from the
            // supplied storage.
            Reload(ea.Storage);
        }
        //=======================================================
        private void BindingChanged(object sender, EventArgs e)
        {
            // Each bound control change is copied at once into the wrapper being edited
            // (_Current).
            TransferControlsToCurrent();
        }
        //=======================================================
        private void btnDeleteExpansion_Click(object sender, EventArgs e)
        {
            // Removes one alternate expansion. The focus may be on a data node or on the template
            // node itself.
            TemplateWrapper currentGuy = FocusedNodeWrapper();
            if ((currentGuy == null) || (currentGuy.Template == null)) return;
			TreeListNode currentNode = this.tlTemplates.FocusedNode;
            TemplateWrapper currentNodeWrapper = TemplateWrapper.FromNode(currentNode);
            // When the focus is on a data node, the work moves up to its template node so that the
            // item count and the children are the template's.
            if( currentNodeWrapper.IsData )
                currentNode = currentNode.ParentNode;
            currentNodeWrapper = TemplateWrapper.FromNode(currentNode);
            // A template keeps at least one expansion, so a template with a single item is left
            // unchanged.
            if( currentNodeWrapper.Template.Items.Count == 1 )
                return; //can't delete last one
			// On a data node the focused node is deleted. On a template node its first data child
			// is deleted instead.
			this.tlTemplates.DeleteNode(currentGuy.IsData ? this.tlTemplates.FocusedNode : currentNode.Nodes[0]);
            currentNodeWrapper.RemoveData(currentNode, currentGuy.Data);
            // A template with one expansion is shown without data children. For example, deleting
            // one of two expansions leaves one child, and that child is removed here too.
            if (currentNode.Nodes.Count == 1)
            {
                this.tlTemplates.DeleteNode(currentNode.Nodes[0]);
            }
        }
		//=======================================================
		private void btnDeleteNode_Click(object sender, System.EventArgs e)
		{
			TreeListNode currentNode = this.tlTemplates.FocusedNode;
			if (currentNode == null)
				return;
			TemplateWrapper currentNodeWrapper = TemplateWrapper.FromNode(currentNode);
			if (currentNodeWrapper == null)
				return;
			string msg;
            string title;
			// The confirmation text depends on what will be removed: a whole category subtree, a
			// template with its alternates, or a single template or expansion.
			if(currentNodeWrapper.IsCategory)
			{
				msg = "Delete the selected category and everything below it?";
                title = "Delete Category";
			}
			else if (currentNodeWrapper.IsParentOfAlternateExpansions)
			{
				msg = "Delete the selected template and its alternate expansions?";
                title = "Delete Template";
			}
			else
			{
				msg = "Delete the selected template?";
                title = "Delete Template";
			}
			if (MessageBox.Show(this.Parent, msg, title, MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
                // The deleted node must not stay referenced as the last highlighted category.
                if( lastHighlightedCategoryNode == currentNode )
                    lastHighlightedCategoryNode = null;
                // A wrapper without a parent category is a root category, which lives directly in
                // the collection for the current language.
                if (currentNodeWrapper.ParentCategory == null)
                {
                    _AllTemplates[LanguageID].Remove(currentNodeWrapper.Category);
                }
                else if (currentNodeWrapper.IsCategory)
                {
                    currentNodeWrapper.ParentCategory.Categories.Remove(currentNodeWrapper.Category);
                }
                else
                {
                    // A data node removes only its expansion, and the count is read after the
                    // removal. If one item is left, every sibling data node is deleted, the
                    // focused one included, and the template shows its single expansion itself. If
                    // more are left, only the node tagged with this wrapper goes. Both loops run
                    // backwards so that deleting does not shift indexes still to be visited.
                    if( currentNodeWrapper.IsData )
                    {
                        currentNodeWrapper.RemoveData(currentNode, currentNodeWrapper.Data);
                        int datacount = currentNodeWrapper.Template.Items.Count;
                        if( datacount == 1 )
                        {
                            TreeListNode parentNode = currentNode.ParentNode;
                            for(int n = parentNode.Nodes.Count - 1; n >= 0; n--)
                            {
                                this.tlTemplates.DeleteNode(parentNode.Nodes[n]);
                            }
                        }
                        else if( datacount > 1 )
                        {
                            TreeListNode parentNode = currentNode.ParentNode;
                            for(int n = parentNode.Nodes.Count - 1; n >= 0; n--)
                            {
                                if( parentNode.Nodes[n].Tag == currentNodeWrapper)
                                {
                                    this.tlTemplates.DeleteNode(parentNode.Nodes[n]);
                                    break;
                                }
                            }
                        }
                        this.tlTemplates.Focus();
                        // The early return skips the check reset and the DeleteNode call below,
                        // because the data nodes were already removed above.
                        return;
                    }
                    currentNodeWrapper.ParentCategory.Templates.Remove(currentNodeWrapper.Template);
                }
				// SetFamilyCheck runs between BeginUpdate and EndUpdate so the tree repaints once,
				// and the finally block ends the update even if it throws.
				this.tlTemplates.BeginUpdate();
				try
				{
					SetFamilyCheck(currentNode, CheckOption.Selected, false);
				}
				finally
				{
					this.tlTemplates.EndUpdate();
				}
                this.tlTemplates.DeleteNode(currentNode);
                this.tlTemplates.Focus();
			}
		}
		//=======================================================
        private void btnLowerPriority_Click(object sender, EventArgs e)
        {
            TreeListNodes nodeContainer;
            int index;
            // On a data node the sibling list and the focused node's position in it are used. On a
            // template node its children are used and index 0 is taken as the current expansion.
            if (_Current.IsData)
            {
                nodeContainer = TreeListUtils.GetNodeContainer(this.tlTemplates.FocusedNode);
                index = nodeContainer.IndexOf(this.tlTemplates.FocusedNode);
            }
            else
            {
                nodeContainer = this.tlTemplates.FocusedNode.Nodes;
                index = 0;
            }
            // Moving to a lower priority means a higher number. The comparison with Count - 1
            // assumes that priorities equal node positions 0..Count-1. For example, with three
            // expansions and the current one at 1, it swaps with the node at index 2: the current
            // one becomes 2 and the other becomes 1. ResortTemplates then reorders the tree.
            if (_Current.Data.Priority < nodeContainer.Count - 1)
            {
                TemplateWrapper wrapper = TemplateWrapper.FromNode(nodeContainer[index + 1]);
                int workspace = wrapper.Data.Priority;
                wrapper.Data.Priority = _Current.Data.Priority;
                _Current.Data.Priority = workspace;
                ResortTemplates();
            }
        }
		//=======================================================
		private void btnNewCategory_Click(object sender, System.EventArgs e)
		{
			TreeListNode parentNode = this.tlTemplates.FocusedNode;
			// Climbs past expansion nodes to the enclosing category node.
			while ((parentNode != null) && (TemplateWrapper.FromNode(parentNode).IsExpansion) )
				parentNode = parentNode.ParentNode;
			// Inside the Misc category a new category is created at root level instead, so no
			// categories are nested under Misc.
			if ((parentNode != null) && (TemplateWrapper.FromNode(parentNode).Category.Name == STR_MiscCategory))
				parentNode = null;
			CreateCategory(parentNode);

			this.tlTemplates.Focus();
		}
		//=======================================================
        private void btnNewExpansion_Click(object sender, System.EventArgs e)
        {
            CreateExpansion("");
        }
		//=======================================================
        private TreeListNode GetNewTemplateParent()
        {
            TreeListNode parentNode = this.tlTemplates.FocusedNode;
            // Climbs from an expansion node to the category that will hold the new template. With
            // nothing focused, the Misc category node is used, and EnsureMiscCategoryNode supplies
            // it.
            while ((parentNode != null) && (TemplateWrapper.FromNode(parentNode).IsExpansion))
                parentNode = parentNode.ParentNode;
            if (parentNode == null)
            {
                parentNode = EnsureMiscCategoryNode();
            }
            return parentNode;
        }
		//=======================================================
        static private string GetNewTemplateName(TreeListNode parent, string prompt)
        {
            // Asks until the name differs from every template directly under parent. The
            // comparison is case-sensitive, and nested categories are not checked. After a
            // duplicate the dialog opens again with the rejected name, because result is passed by
            // ref. Cancel returns string.Empty, which callers take as cancellation.
            string result = string.Empty;
            bool uniqueName = false;
            TreeListNodes nodeList = parent.Nodes;
            while (!uniqueName)
            {
                if (!NewItemForm.AskFor("Template", TemplateWrapper.FromNode(parent).Category.Name, prompt, ref result, false))
                {
                    result = string.Empty;
                    break;
                }
                uniqueName = true;
                for (int n = 0; n < nodeList.Count; n++)
                {
                    TemplateWrapper currentWrapper = TemplateWrapper.FromNode(nodeList[n]);
                    if ((currentWrapper != null) && (currentWrapper.Template != null) && (currentWrapper.Template.Name == result))
                    {
                        MessageBox.Show("A template with that name already exists. Please try again.", "Information");
                        uniqueName = false;
                    }
                }
            }
            return result;
        }
		//=======================================================
        private void CreateNewTemplate(TreeListNode parent, string expansion, string newName)
        {
            // The template is added to the tree and collection first, and its name is then passed
            // to CodeRush.Feature.AddTemplate and Enable.
            CreateTemplate(newName, expansion, parent);
            CodeRush.Feature.AddTemplate(newName);
            CodeRush.Feature.Enable(newName);
            this.tlTemplates.Focus();
        }
		//=======================================================
        private void CreateNewTemplate()  //with default expansion
        {
            TreeListNode parentNode = GetNewTemplateParent();
            string newName = GetNewTemplateName(parentNode, "New template:");
            // An empty name means the user cancelled the name dialog.
            if (newName == string.Empty)
                return;
            CreateNewTemplate(parentNode, string.Empty, newName);
        }
		//=======================================================
        private void btnNewTemplate_Click(object sender, EventArgs e)
        {
            CreateNewTemplate();
        }
		//=======================================================
		private void btnNextExpansion_Click(object sender, System.EventArgs e)
		{
			// Browsing applies only to data nodes. Focus moves to the next sibling and stops at
			// the last one without wrapping.
			if (!FocusedNodeWrapper().IsData)
				return;

			TreeListNodes nodeContainer = TreeListUtils.GetNodeContainer(this.tlTemplates.FocusedNode);
			int index = nodeContainer.IndexOf(this.tlTemplates.FocusedNode);
			if (index < nodeContainer.Count - 1)
			{
				SetFocusedNode(nodeContainer[index + 1]);
			}
		}
		//=======================================================
        private void btnPrevExpansion_Click(object sender, System.EventArgs e)
        {
            // Counterpart of btnNextExpansion_Click: focus moves to the previous sibling and stops
            // at the first one.
            if (!FocusedNodeWrapper().IsData)
                return;

            TreeListNodes nodeContainer = TreeListUtils.GetNodeContainer(this.tlTemplates.FocusedNode);
            int index = nodeContainer.IndexOf(this.tlTemplates.FocusedNode);
            if (index > 0)
            {
                SetFocusedNode(nodeContainer[index - 1]);
            }
        }
		//=======================================================
        private void btnRaisePriority_Click(object sender, EventArgs e)
    	{
    		// Priority 0 is already the highest. Otherwise the current expansion swaps priorities
    		// with the sibling just above it, which relies on priorities equal to node positions.
    		if (_Current.Data.Priority > 0)
    		{
    			TreeListNodes nodeContainer = TreeListUtils.GetNodeContainer(this.tlTemplates.FocusedNode);
    			int index = nodeContainer.IndexOf(this.tlTemplates.FocusedNode);
    			TemplateWrapper wrapper = TemplateWrapper.FromNode(nodeContainer[index - 1]);
    			int workspace = wrapper.Data.Priority;
    			wrapper.Data.Priority = _Current.Data.Priority;
    			_Current.Data.Priority = workspace;
    			ResortTemplates();
    		}
    	}
		//=======================================================
        private void btnSearch_Click(object sender, EventArgs e)
        {
            DoSearch();
        }
		//=======================================================
        private void btnTestActionHint_Click(object sender, EventArgs e)
        {
            string hintText = edActionHint.Text;
            // An empty hint text is replaced with "Test" so the preview still shows something.
            if (hintText == "")
                hintText = "Test";
            // The hint is previewed with the chosen color and points at the test button.
            actHntTest.Color = cbActionHintColor.Color;
            actHntTest.Text = hintText;
            actHntTest.PointTo(btnTestActionHint);
        }
		//=======================================================
		private void btnUsing_Click(object sender, System.EventArgs e)
		{
			// The using clause object of the current expansion is handed to the editing form.
			EditUsingForm.EditUsing(_Current.Data.UsingClause);
		}
		//=======================================================
        private void cmExpansion_Popup(object sender, EventArgs e)
        {
            // Menu items are enabled from the editor's current state. Cut, copy, delete and
            // extract need a valid selection, and paste needs text on the clipboard.
            miExpansionUndo.Enabled = edExpansion.CanUndo;
            bool selValid = edExpansion.Selection.IsValid;
            miExtractTemplate.Enabled = selValid;
            miExpansionCopy.Enabled = selValid;
            miExpansionCut.Enabled = selValid;
            miExpansionPaste.Enabled = CodeRush.Clipboard.HasText;
            miExpansionDelete.Enabled = selValid;
            // The jump-to list, the command combo and both command menus are rebuilt on every
            // popup so that they match the current expansion text.
            FillJumpTo();
            FillCommandCombo();
            FillCommandMenu();
            FillStringProviderMenu();
        }
		//=======================================================
		private void cmTreeview_Popup(object sender, System.EventArgs e)
		{
			TemplateWrapper wrapper = FocusedNodeWrapper();
			if (wrapper == null)
				return;
			// Categories and templates get opposite sets of menu items. Move to Root appears only
			// for nested categories, because a root category has no parent to leave.
			if (wrapper.IsCategory)
			{
				miNewCategory.Visible = true;
				miEnabled.Visible = true;
				miCreateAlias.Visible = false;
				miDuplicate.Visible = false;
				miEnabled.Checked = wrapper.Category.Enabled;
                miMoveTo.Visible = false;
                miCopyContext.Visible = false;
                miMoveToRoot.Visible = (wrapper.ParentCategory != null);
				miExport.Visible = true;
                SetCollapseNodesItemVisibility();
            }
            if (wrapper.Template != null)
			{
                miNewCategory.Visible = false;
				miEnabled.Visible = false;
				miCreateAlias.Visible = true;
				miDuplicate.Visible = true;
                miMoveTo.Visible = true;
                miCopyContext.Visible = true;
				miMoveToRoot.Visible = false;
				miExport.Visible = false;
                miCNSeparator.Visible = false;
                miCollapseNodes.Visible = false;
            }
            // Paste Context is enabled only when a context has been copied.
            miPasteContext.Enabled = (ContextPicker.Clipboard != null);
        }
		//=======================================================
		private void edSearch_TextChanged(object sender, EventArgs e)
		{
			// Turning the timer off and on again restarts its interval, so DoSearch runs only once
			// typing pauses for a full interval. SearchTimer_Tick stops the timer and runs the
			// search.
			SearchTimer.Enabled =  false;
			SearchTimer.Enabled =  true;
		}
		//=======================================================
        private void miCommand_Click(object sender, EventArgs e)
        {
            // _CommandMenuLookup maps each generated menu item to its command. A text command and
            // a string provider are formatted differently, and any other object inserts an empty
            // string.
            object command = _CommandMenuLookup[sender];
            string formattedCommand = string.Empty;
            if (command is TextCommand)
            {
                formattedCommand = CodeRush.TextCommands.Format(command as TextCommand);
            }
            else if (command is StringProviderBase)
            {
                formattedCommand = CodeRush.Strings.Format(command as StringProviderBase);
            }
            CodeRush.Templates.InsertSyntaxBoxText(edExpansion, formattedCommand);
        }
		//=======================================================
		private void miContextCopyContext_Click(object sender, System.EventArgs e)
		{
			// The editor context menu and the tree context menu both use CopyContext.
			CopyContext();
		}
		//=======================================================
        private void miCopyContext_Click(object sender, EventArgs e)
        {
			CopyContext();
        }
		//=======================================================
        private void miCreateAlias_Click(object sender, EventArgs e)
        {
			// The wrapper is taken before climbing. When the focus is on a data node, the alias
			// later gets that expansion's context.
			TreeListNode parentNode = this.tlTemplates.FocusedNode;
            TemplateWrapper sourceTemplateWrapper = TemplateWrapper.FromNode(parentNode);
			while( (parentNode != null) && (TemplateWrapper.FromNode(parentNode).IsExpansion) )
				parentNode = parentNode.ParentNode;
			if (parentNode == null)
				return;
            string templateName = sourceTemplateWrapper.Template.Name;

            string newName = "";
            bool uniqueName = false;
            TreeListNodes nodeList = parentNode.Nodes;
            int n;
			// Same uniqueness loop as GetNewTemplateName, but cancelling leaves the method at
			// once.
			while (!uniqueName)
			{
				if (!NewAliasForm.AskFor("Template", TemplateWrapper.FromNode(parentNode).Category.Name, templateName, ref newName, false))
					return;
				uniqueName = true;
				for(n = 0; n < nodeList.Count; n++)
				{
					if ((TemplateWrapper.FromNode(nodeList[n]).Template != null) && (TemplateWrapper.FromNode(nodeList[n]).Template.Name == newName))
					{
						MessageBox.Show("A template with that name already exists. Please try again.");
						uniqueName = false;
					}
				}
			}
            // The alias is a new template whose expansion is a text command made of
            // TextCommandBegin, ":", the source template's name and TextCommandEnd, so expanding
            // it expands the source template.
            DevExpress.CodeRush.Core.Template aliasTemplate = CreateTemplate(newName, CodeRush.Constants.TextCommandBegin.ToString() + ":" + templateName + CodeRush.Constants.TextCommandEnd.ToString(), parentNode);
			// The alias copies the source expansion's context so that it applies where the source
			// applies.
			aliasTemplate.Items[0].SetContext(sourceTemplateWrapper.Data.Context);
        }
		//=======================================================
        private void miDuplicate_Click(object sender, EventArgs e)
        {
            // templateNode keeps the original focus, and FocusedNode is reused as the enclosing
            // category node.
            TreeListNode FocusedNode = this.tlTemplates.FocusedNode;
            TreeListNode templateNode = FocusedNode;
            string originalName = TemplateWrapper.FromNode(FocusedNode).Template.Name;
            while ((TemplateWrapper.FromNode(FocusedNode).IsExpansion)&&(FocusedNode != null))
                FocusedNode = FocusedNode.ParentNode;
            if (FocusedNode == null)
                return;

            string newName = originalName;
            TreeListNodes nodeList = FocusedNode.Nodes;
            // The name dialog starts with the source template's name. The answer selects one of
            // three outcomes below.
            if (!NewItemForm.AskFor("Template", TemplateWrapper.FromNode(FocusedNode).Category.Name, "New template:", ref newName, false))
                return;
            bool doExpansionDuplicate = false;
            DevExpress.CodeRush.Core.Template changed = null;
            TemplateWrapper currentWrapper = TemplateWrapper.FromNode(templateNode);
            TreeListNode changedNode = null;
            for (int n = 0; n < nodeList.Count; n++)
            {
                TemplateWrapper currentTemplateWrapper = TemplateWrapper.FromNode(nodeList[n]);
                if (currentTemplateWrapper.Template != null)
                {
                    // If the name was left unchanged, the source expansion is added as a new
                    // alternate expansion of the same template. This test does not depend on n, so
                    // it fires at the first child that holds a template.
                    if (currentWrapper.Template.Name == newName)
                    {
                        doExpansionDuplicate = true;
                        break;
                    }
                    // If another template in the category already has the name, the expansions are
                    // merged into it instead of creating a new template.
                    if (currentTemplateWrapper.Template.Name == newName)
                    {
                        changedNode = nodeList[n];
                        changed = currentTemplateWrapper.Template;
                        break;
                    }
                }
            }
            if (doExpansionDuplicate)
            {
                string expansion = TemplateWrapper.FromNode(templateNode).Data.Expansion;
                CreateExpansion(expansion);
                return;
            }

            if (changed == null)
            {
                // A template with alternates is cloned whole. A single focused expansion is cloned
                // by its DataIndex.
                if (currentWrapper.IsParentOfAlternateExpansions)
                    changed = currentWrapper.Template.Clone();
                else
                    changed = currentWrapper.Template.Clone(currentWrapper.DataIndex);
                TemplateWrapper newWrapper = new TemplateWrapper();
                newWrapper.Template = changed;
                newWrapper.Template.Name = newName;
                newWrapper.Template.Category = TemplateWrapper.FromNode(FocusedNode).Category;
                newWrapper.Data = changed.Items[0];
                newWrapper.ParentCategory = TemplateWrapper.FromNode(FocusedNode).Category;
                newWrapper.ParentCategory.Templates.Add(newWrapper.Template);
                changedNode = this.tlTemplates.AppendNode(new Object[] { newWrapper.Template.Name }, FocusedNode);
                // Image indexes 3 and 2 mark a single-expansion template, and 7 and 6 mark a
                // template with alternates, as set below.
                changedNode.ImageIndex = 3;
                changedNode.SelectImageIndex = 2;
                changedNode.Tag = newWrapper;
                int numExpansions = changed.Items.Count;
                if (numExpansions > 1)
                {
                    changedNode.ImageIndex = 7;
                    changedNode.SelectImageIndex = 6;
                    // Each item of a multi-expansion clone gets its own data node, labelled with
                    // its readable context and tagged with a wrapper that records its index.
                    for(int n = 0; n < numExpansions; n++)
                    {
                        TemplateWrapper newDataWrapper = new TemplateWrapper();
                        newDataWrapper.IsData = true;
                        newDataWrapper.DataIndex = n;
                        newDataWrapper.Template = changed;
                        newDataWrapper.Data = changed.Items[n];
                        newDataWrapper.ParentCategory = changed.Category;
                        TreeListNode dataNode = this.tlTemplates.AppendNode(new Object[] { changed.Items[n].ReadableContext }, changedNode);
                        dataNode.ImageIndex = 3;
                        dataNode.SelectImageIndex = 2;
                        dataNode.Tag = newDataWrapper;
                    }
                    changedNode.Expanded = true;
                }
            }
            else
            {
                // The item count is taken before copying so that only the new items get data
                // nodes.
                int existingItems = changed.Items.Count;
                changed.CopyExpansionsFrom(currentWrapper.Template);
                int numExpansions = changed.Items.Count;
                if (numExpansions > 1)
                {
                    changedNode.ImageIndex = 7;
                    changedNode.SelectImageIndex = 6;
                    // A template with one item had no data child nodes, so the loop starts at 0
                    // and creates a node for that item too. For example, 1 existing plus 2 copied
                    // gives 3 items and 3 new nodes, while 2 existing plus 1 copied gives a single
                    // new node at index 2.
                    if( existingItems == 1 )
                        existingItems = 0;
                    for (int n = existingItems; n < numExpansions; n++)
                    {
                        TemplateWrapper newDataWrapper = new TemplateWrapper();
                        newDataWrapper.IsData = true;
                        newDataWrapper.DataIndex = n;
                        newDataWrapper.Template = changed;
                        newDataWrapper.Data = changed.Items[n];
                        newDataWrapper.ParentCategory = changed.Category;
                        TreeListNode dataNode = this.tlTemplates.AppendNode(new Object[] { changed.Items[n].ReadableContext }, changedNode);
                        dataNode.ImageIndex = 3;
                        dataNode.SelectImageIndex = 2;
                        dataNode.Tag = newDataWrapper;
                    }
                    changedNode.Expanded = true;
                }
            }
            // ResortTemplates runs first and focus is set afterwards, so the focus lands on the
            // node in its sorted place.
            ResortTemplates();
            SetFocusedNode(changedNode);
        }
		//=======================================================
		private void miEnabled_Click(object sender, System.EventArgs e)
		{
			TemplateWrapper wrapper = FocusedNodeWrapper();
			if (wrapper == null)
				return;
			// Only categories carry an Enabled flag here, and the menu check mark follows the new
			// value.
			if (wrapper.IsCategory)
			{
				wrapper.Category.Enabled = !wrapper.Category.Enabled;
				miEnabled.Checked = wrapper.Category.Enabled;
			}
		}
		//=======================================================
        private void miInsertAlias_Click(object sender, EventArgs e)
        {
			//prepare query
            TemplateCategoryCollection allTemplates = new TemplateCategoryCollection();
			// Copies the tree's current state into a temporary collection so that the selection
			// dialog lists unsaved edits too.
			NodesToCategories(this.tlTemplates.Nodes, null, allTemplates);

			//load query
            SelectTemplateForm selFrm = new SelectTemplateForm();
			// The dialog's tree is filled between BeginUnboundLoad and EndUnboundLoad, and the
			// finally block ends the load even if filling throws.
			selFrm.tlTemplates.BeginUnboundLoad();
			try
			{
				selFrm.tlTemplates.ClearNodes();
				CategoriesToNodes(null, allTemplates, selFrm.tlTemplates, null, false, false, false);
			}
			finally
			{
				selFrm.tlTemplates.EndUnboundLoad();
			}

			//execute query
			if (selFrm.ShowDialog(this) == DialogResult.OK)
			{
				// The chosen template is inserted as an alias reference in the same format
				// miCreateAlias_Click builds.
				string alias = CodeRush.Constants.TextCommandBegin.ToString() + ":" + selFrm.Result + CodeRush.Constants.TextCommandEnd.ToString();

				InsertText(alias, false);
			}
        }
		//=======================================================
        private void miJumpTo_Click(object sender, EventArgs e)
        {
            // The single Jump To item uses the stored _SingleJumpTo name, and submenu items use
            // their own text as the alias name.
            if (sender == _miJumpTo)
                JumpToAlias(_SingleJumpTo);
            else
                JumpToAlias((sender as MenuItem).Text);
        }
		//=======================================================
        private void miMoveTo_Click(object sender, EventArgs e)
        {
            // MoveToItems maps each generated menu item to its target node. After MoveNode,
            // nodeToMove.ParentNode is the target, and MoveNodeData moves the data there.
            TreeListNode mtNode = MoveToItems[sender] as TreeListNode;
			TreeListNode nodeToMove = this.tlTemplates.FocusedNode;
			this.tlTemplates.MoveNode(nodeToMove, mtNode);
			MoveNodeData(nodeToMove, nodeToMove.ParentNode);
			// Builds a backslash path of column-0 values from the root down, for example
			// "CSharp\Loops", and uses it as the history key and menu text.
			TreeListNode mtNode2 = mtNode;
			string path = (string)mtNode2.GetValue(0);
            while (mtNode2.ParentNode != null)
            {
                mtNode2 = mtNode2.ParentNode;
                path = mtNode2.GetValue(0) + "\\" + path;
            }

            _LastMoveTo.Add(path, mtNode);
        }
		//=======================================================
        private void miMoveTo_Popup(object sender, EventArgs e)
        {
            // The submenu is rebuilt on each popup: recent targets first, a separator when there
            // are any, then the whole tree.
            miMoveTo.MenuItems.Clear();
            for (int n = 0; n < _LastMoveTo.Count; n++)
            {
                MenuItem mi = new MenuItem(_LastMoveTo[n].Name, new EventHandler(miMoveToHistory_Click));
                miMoveTo.MenuItems.Add(mi);
            }
            if (_LastMoveTo.Count > 0)
                miMoveTo.MenuItems.Add(new MenuItem("-"));

            WalkTreeToMenu(this.tlTemplates.Nodes, miMoveTo.MenuItems);
        }
		//=======================================================
        private void miMoveToHistory_Click(object sender, EventArgs e)
        {
            // The menu text is the stored path, so it finds the target node in _LastMoveTo. The
            // path is added again after the move.
            MenuItem menuItem = sender as MenuItem;
			string path = menuItem.Text;
            TreeListNode historyNode = _LastMoveTo[path].Value as TreeListNode;
            TreeListNode nodeToMove = this.tlTemplates.FocusedNode;
            this.tlTemplates.MoveNode(nodeToMove, historyNode);
            MoveNodeData(nodeToMove, nodeToMove.ParentNode);
            _LastMoveTo.Add(path, historyNode);
        }
		//=======================================================
        private void miMoveToRoot_Click(object sender, EventArgs e)
        {
            TreeListNode nodeToMove = this.tlTemplates.FocusedNode;
            TemplateWrapper wrapper = TemplateWrapper.FromNode(nodeToMove);
            // Passing null as the new parent moves the node to the top level of the tree.
            this.tlTemplates.MoveNode(nodeToMove, null);
            // A root category has no parent node to hand to MoveNodeData; it belongs to the
            // language's collection, as in CreateCategory.
            wrapper.ParentCategory.Categories.Remove(wrapper.Category);
            _AllTemplates[LanguageID].Add(wrapper.Category);
            wrapper.ParentCategory = null;
        }
		//=======================================================
        private void miNewRootCategory_Click(object sender, EventArgs e)
        {
            CreateCategory(null);
        }
		//=======================================================
        private void miPasteContext_Click(object sender, EventArgs e)
        {
            TemplateWrapper wrapper = FocusedNodeWrapper();

            if (wrapper.IsCategory == true)
            {
                if (MessageBox.Show("Paste context to all templates in this category and all subcategories?", "Paste context", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                    return;
                // _OverwriteAll is reset to DialogResult.None before each category paste, and
                // PasteTemplateContexts then walks the category and its subcategories.
                _OverwriteAll = DialogResult.None;
                PasteTemplateContexts(wrapper.Category);
                // The category's child nodes are cleared and rebuilt from the updated collection
                // so that their labels show the new contexts.
                this.tlTemplates.FocusedNode.Nodes.Clear();
				CategoriesToNodes(wrapper.Category, wrapper.Category.Categories, tlTemplates, this.tlTemplates.FocusedNode, true, true, true);
                return;
            }

            else
            {
                // A single template or expansion takes the clipboard context directly. A data
                // node's label is its readable context, so the label is refreshed.
                wrapper.Data.SetContext(ContextPicker.Clipboard);
                if (wrapper.IsData)
                {
                    this.tlTemplates.FocusedNode.SetValue("Name", wrapper.Data.ReadableContext);
                }

                TransferCurrentToControls();
            }
        }
		//=======================================================
        private void optTemplateEditor_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
        {
			// The tree must be written back to the collection before Store, or edits made in the
			// tree are not saved.
			TransferTreeListToCollection(LanguageID);
			_AllTemplates.Store();
			// The selected node path and splitter positions are saved under the current language
			// for the next Reload.
			string path = NodePath(this.tlTemplates.FocusedNode);
            ea.Storage.LanguageID = LanguageID;
			ea.Storage.WriteString("Options", "SelectedNode", path);
            ea.Storage.WriteInt32("Options", "SplitterPosition", splitter2.SplitPosition);
            ea.Storage.WriteInt32("Options", "TreeSplitterPosition", splitter1.SplitPosition);
            // After a commit the backup is discarded, so a later cancel does not roll back what
            // was committed.
            RemoveTemplatesBackUp();
		}
		//=======================================================
        private void optTemplateEditor_LanguageChange(object sender, LanguageChangedEventArgs ea)
        {
            // The tree still shows the old language, so it is saved under ea.OldLanguageID before
            // anything is reloaded.
            TransferTreeListToCollection(ea.OldLanguageID);		// same as commit changes
            using (DecoupledStorage storage = Storage)
            {
                // The storage language is switched twice: once to save the old language's
                // selection and once to read the new language's. Disposing the storage ends the
                // using block.
                storage.LanguageID = ea.OldLanguageID;
                string path = NodePath(this.tlTemplates.FocusedNode);
                storage.WriteString("Options", "SelectedNode", path);
                storage.LanguageID = LanguageID;
                _SelectNodePath = storage.ReadString("Options", "SelectedNode", "");
            }
            RemoveTemplatesBackUp(ea.OldLanguageID);
            TransferCollectionToTreeList(LanguageID);
            FillCommandCombo();
            ClearHistory();
            EnableBrowseButtons();
            InitExpansionDocument();
        }
        //  The expansion editor takes the background color currently configured in Visual Studio,
        //  so it stays in line with the editor settings.
        private void InitializeColorSettingsForExpansionEditor()
        {
            edExpansion.BackColor = CodeRush.VSSettings.BackgroundColor;
        }
        private void optTemplateEditor_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            InitializeColorSettingsForExpansionEditor();
            Reload(ea.Storage);
        }
        //=======================================================
        private void optTemplateEditor_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            string templatesFile;
            string sourceFile;
            GetTemplatesPaths(out templatesFile, out sourceFile);
            // The backup is taken before the files are overwritten, and RestoreTemplatesBackUp
            // uses it on cancel.
            CreateTemplatesBackUp(templatesFile);
            try
            {
                // Both the templates file and its companion XML file are replaced; copy errors are
                // reported and the page reloads whatever is on disk.
                File.Copy(sourceFile, templatesFile, true);
                // Setting the attributes to Archive alone replaces every other attribute, ReadOnly
                // included, so the copied files can be written later.
                File.SetAttributes(templatesFile, FileAttributes.Archive);
                sourceFile = Path.ChangeExtension(sourceFile, STR_XmlExtension);
                templatesFile = Path.ChangeExtension(templatesFile, STR_XmlExtension);
                File.Copy(sourceFile, templatesFile, true);
                File.SetAttributes(templatesFile, FileAttributes.Archive);
            }
            catch (Exception ex)
            {
                MessageBox.Show("The default templates could not be restored: " + ex.Message, "Restore Defaults");
            }
            // The collection and the tree are rebuilt even after a copy error, so they match
            // whatever files are on disk.
            _AllTemplates = new TemplateLanguages(this);
            TransferCollectionToTreeList(LanguageID);
            FillCommandCombo();
        }

		//=======================================================
        private void optTemplateEditor_CancelChanges(object sender, OptionsPageStorageEventArgs ea)
        {
            // Cancelling clears the history and restores the backed-up templates.
            ClearHistory();
            RestoreTemplatesBackUp();
        }
        private void optTemplateEditor_Resize(object sender, EventArgs e)
        {
        }
        private void optTemplateEditor_SizeChanged(object sender, EventArgs e)
        {
            // Skipped during the page's own splitter changes and on the first resize after
            // opening.
            if (_ChangingSplitterInternally == false && !_ResizingOnOpen)
            {
                _ChangingSplitterInternally = true;
                // SuspendLayout and ResumeLayout make the panel and splitter changes take effect
                // in one layout pass.
                SuspendLayout();
                // Keeps the lower panel at least splitter2.MinExtra tall. For example, with
                // pnlTemplate at 500 and MinExtra at 100, the split moves to 400, panel1 becomes
                // 400, and panel4 becomes 100 plus the splitter's height.
                if (panel4.Height < splitter2.MinExtra)
                {
                    splitter2.SplitPosition = pnlTemplate.Height - splitter2.MinExtra;
                    panel1.Height = splitter2.SplitPosition;
                    panel4.Height = splitter2.MinExtra + splitter2.Height;
                    panel4.Visible = true;
                }
                ResumeLayout();
                _ChangingSplitterInternally = false;
            }
            // _ResizingOnOpen is cleared after the first call, so only that one resize is skipped.
            if (_ResizingOnOpen)
            {
                _ResizingOnOpen = false;
            }
        }
        private void pnlExpansionBorder_Paint(object aSender, PaintEventArgs ea)
        {
            Rectangle rect = pnlExpansionBorder.ClientRectangle;
            // DrawRectangle covers width + 1 by height + 1 pixels, so without the decrements the
            // right and bottom edges would fall outside the client area.
            rect.Height--;
            rect.Width--;
            ea.Graphics.DrawRectangle(SystemPens.ControlDark, rect);
        }
        private void SearchTimer_Tick(object sender, EventArgs e)
        {
            // The timer is stopped first so that each burst of typing runs the search once.
            SearchTimer.Enabled = false;
            DoSearch();
        }
    }
}
