/*
 * Backs up and restores the per-language templates file and its XML index, drives hover
 * highlighting and description hints in the template tree, and inserts text commands and string
 * providers into the expansion editor at the caret. Export uses the focused node's chain of
 * category names to wrap the hovered category in new ancestor categories, then serializes the
 * result to an XML file. Import first writes the tree back into the language's template collection
 * and stores it, then loads a file's first category and merges it in. The _TemplatesBackupExists
 * flag makes CreateTemplatesBackUp act once until RemoveTemplatesBackUp or RestoreTemplatesBackUp
 * clears it. Back and forward navigation moves nodes between two stacks.
 */
namespace CR_Templates {
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.Diagnostics;
    using DevExpress.CodeRush.Diagnostics.UserInterface;
    using DevExpress.CodeRush.UserControls;
    using DevExpress.CodeRush.Win32;
    using DevExpress.ZenmeRix.Controls.Rallador.SourceCode;
    using DevExpress.ZenmeRix.Controls.Utils;
    using DevExpress.ZenmeRix.Controls.XtraTreeList;
    using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
    using DevExpress.CodeRush.Common;
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    public partial class optTemplateEditor : OptionsPage {
        /// <summary>
        /// Both paths are built from the storage's display name combined with the language-specific
        /// templates file name: restoreToPath is the writable settings location and restoreFromPath
        /// the installed copy. Both are set to empty first so the out parameters have a value even
        /// if storage access throws, and the using block disposes the storage afterwards.
        /// </summary>
        private void GetTemplatesPaths( out string restoreToPath, out string restoreFromPath, String languageID ) {
            restoreToPath = String.Empty;
            restoreFromPath = String.Empty;
            DevExpress.CodeRush.Common.ZenmeRixPaths corePaths = new DevExpress.CodeRush.Common.ZenmeRixPaths();
            string fileName = GetFileNameWithLanguageID(TemplateLanguages.TemplatesFile, languageID);
            using(DecoupledStorage aStorage = Storage) {
                string storageName = aStorage.DisplayName;
                restoreToPath = corePaths.GetSettingsWritePath(Path.Combine(storageName, fileName));
                restoreFromPath = corePaths.GetInstalledFilePath(Path.Combine(storageName, fileName));
            }
        }

        /// <summary>
        /// Copies the templates file to its own name plus the backup extension, then does the same
        /// for the index file, whose name is the templates path with its extension changed to XML;
        /// existing backups are overwritten. A null or empty path does nothing, and once a backup
        /// is flagged later calls return early, so the first snapshot stays in place.
        /// </summary>
        private void CreateTemplatesBackUp( String backUpPath ) {
            if(backUpPath == null || backUpPath.Length < 1)
                return;
            if(_TemplatesBackupExists)
                return;
            try {
                string sourceFile = backUpPath;
                string backFile = backUpPath + STR_BakExtension;
                File.Copy(sourceFile, backFile, true);

                // the index file
                string indexFileName = Path.ChangeExtension(backUpPath, STR_XmlExtension);
                sourceFile = indexFileName;
                backFile = indexFileName + STR_BakExtension;
                File.Copy(sourceFile, backFile, true);
            }
            finally {
                // Set in finally, so after a copy throws no further backup is attempted and the
                // exception still reaches the caller.
                _TemplatesBackupExists = true;
            }
        }

        /// <summary>
        /// Uses the page's current language.
        /// </summary>
        private void RemoveTemplatesBackUp() {
            RemoveTemplatesBackUp(base.LanguageID);
        }

        /// <summary>
        /// Deletes the backup copies of the templates file and its index in the settings write path
        /// for the given language. It acts only while a backup is flagged, and backup files that
        /// are missing are skipped.
        /// </summary>
        private void RemoveTemplatesBackUp( string languageID ) {
            if(!_TemplatesBackupExists)
                return;
            string restoreToPath, restoreFromPath;
            GetTemplatesPaths(out restoreToPath, out restoreFromPath, languageID);
            try {
                // backup file
                string backFile = restoreToPath + STR_BakExtension;
                string backIndex = Path.ChangeExtension(restoreToPath, STR_XmlExtension) + STR_BakExtension;
                if(File.Exists(backFile))
                    File.Delete(backFile);
                if(File.Exists(backIndex))
                    File.Delete(backIndex);
            }
            finally {
                // Cleared in finally so that, even after a failed delete, the next
                // CreateTemplatesBackUp takes a fresh snapshot.
                _TemplatesBackupExists = false;
            }
        }

        /// <summary>
        /// Copies each backup that exists back over its original in the settings write path, then
        /// always deletes the backups and clears the flag through finally, so one backup is
        /// restored at most once.
        /// </summary>
        private void RestoreTemplatesBackUp() {
            if(!_TemplatesBackupExists)
                return;
            string restoreToPath, restoreFromPath;
            GetTemplatesPaths(out restoreToPath, out restoreFromPath);
            try {
                string backFile = restoreToPath + STR_BakExtension;
                string backIndex = Path.ChangeExtension(restoreToPath, STR_XmlExtension) + STR_BakExtension;
                if(File.Exists(backFile))
                    File.Copy(backFile, restoreToPath, true);
                if(File.Exists(backIndex))
                    File.Copy(backIndex, Path.ChangeExtension(restoreToPath, STR_XmlExtension), true);
            }
            finally {
                RemoveTemplatesBackUp();
            }
        }

        /// <summary>
        /// The separator and the collapse item are shown or hidden together, depending on
        /// CanCollapseNodes.
        /// </summary>
        private void SetCollapseNodesItemVisibility() {
            if(CanCollapseNodes()) {
                miCNSeparator.Visible = true;
                miCollapseNodes.Visible = true;
            }
            else {
                miCNSeparator.Visible = false;
                miCollapseNodes.Visible = false;
            }
        }

        /// <summary>
        /// Returns the text before the first "(" when a ")" follows it, so "Link(x)" gives "Link".
        /// Text with no parentheses, text that starts with "(" and text with no closing ")" after
        /// the "(" come back unchanged, and null gives an empty string.
        /// </summary>
        private String StripParameters( String text ) {
            if(text == null)
                return String.Empty;

            int argsStart = text.IndexOf("(");
            if(argsStart > 0) {
                int argsEnd = text.IndexOf(")", argsStart);
                if(argsStart > 0 && argsStart < argsEnd)
                    return text.Substring(0, argsStart);
            }
            return text;
        }

        /// <summary>
        /// Puts the previously highlighted category back to its normal folder image, 1 when
        /// expanded and 0 when collapsed, and repaints only that node. The field is cleared first
        /// so tlTemplates_GetSelectImage, which compares nodes against it, stops choosing the
        /// highlight images 4 and 5 for it.
        /// </summary>
        private void HideLastHighlightedCategory() {
            if(lastHighlightedCategoryNode == null)
                return;
            TreeListNode prevHighlightedCategoryNode = lastHighlightedCategoryNode;
            lastHighlightedCategoryNode = null;
            if(prevHighlightedCategoryNode.Expanded) {
                prevHighlightedCategoryNode.ImageIndex = 1;
            }
            else {
                prevHighlightedCategoryNode.ImageIndex = 0;
            }
            this.tlTemplates.InvalidateNode(prevHighlightedCategoryNode);
        }

        /// <summary>
        /// A hit counts as being in the folder only when the pointer is over the node's state
        /// image.
        /// </summary>
        private bool HitInFolder( TreeListHitInfo aHitInfo ) {
            return aHitInfo.HitInfoType == HitInfoType.StateImage;
        }

        /// <summary>
        /// Categories get 0 or 1 (collapsed or expanded), or 4 or 5 while they are the highlighted
        /// category. Templates get 2 or 3 when they have no child nodes and 6 or 7 when they do,
        /// using the first of each pair when focused. Nodes without a wrapper keep the default
        /// image.
        /// </summary>
        private void tlTemplates_GetSelectImage( object sender, DevExpress.ZenmeRix.Controls.XtraTreeList.GetSelectImageEventArgs e ) {
            TemplateWrapper wrapper = TemplateWrapper.FromNode(e.Node);
            if(wrapper != null) {
                if(wrapper.IsCategory) {
                    if(e.Node == lastHighlightedCategoryNode) {
                        e.NodeImageIndex = e.Node.Expanded ? 5 : 4;
                    }
                    else {
                        e.NodeImageIndex = e.Node.Expanded ? 1 : 0;
                    }
                }
                else {
                    if(e.FocusedNode) {
                        e.NodeImageIndex = e.Node.Nodes.Count == 0 ? 2 : 6;
                    }
                    else {
                        e.NodeImageIndex = e.Node.Nodes.Count == 0 ? 3 : 7;
                    }
                }
            }
        }

        /// <summary>
        /// Leaving the tree removes the hover highlight and hides any visible description hint.
        /// </summary>
        private void tlTemplates_MouseLeave( object sender, System.EventArgs e ) {
            HideLastHighlightedCategory();
            if(_DescriptionHint.Visible) {
                _DescriptionHint.Hide();
            }
        }

        /// <summary>
        /// A category becomes lastHighlightedCategoryNode, with image 4 or 5, only while the
        /// pointer is over its state image; in any other position the old highlight is removed. The
        /// handler also records the hovered category for export, re-arms mouse tracking, and hides
        /// the hint once the pointer moves away from where it was shown.
        /// </summary>
        private void tlTemplates_MouseMove( object sender, System.Windows.Forms.MouseEventArgs e ) {
            TreeList tl = sender as TreeList;
            TreeListHitInfo hitInfo = tl.CalcHitInfo(new Point(e.X, e.Y));
            TreeListNode nodeInRoot = null;
            bool highlightedNodeWasChanged = false;
            // Starts true whenever a category is highlighted and becomes false only when the
            // pointer is back on a category's state image, so it means the old highlight must be
            // removed.
            bool noNeedToHideLastHighlightedCategory = lastHighlightedCategoryNode != null;
            if(hitInfo.Node != null && hitInfo.Node.Tag != null) {
                // Hovering any part of a category row sets _LastCategoryHinted, which
                // GetCategoryToSave and GetExportFileName read. Hovering a template clears it,
                // while empty space leaves it unchanged.
                if(TemplateWrapper.FromNode(hitInfo.Node).IsCategory) {
                    nodeInRoot = hitInfo.Node;

                    if(HitInFolder(hitInfo)) {
                        if(nodeInRoot != lastHighlightedCategoryNode) {
                            HideLastHighlightedCategory();
                            lastHighlightedCategoryNode = nodeInRoot;
                            highlightedNodeWasChanged = true;
                        }
                        noNeedToHideLastHighlightedCategory = false;
                        int imageIndex = hitInfo.Node.Expanded ? 5 : 4;
                        // The image changes only when it differs, so staying on the same
                        // highlighted folder causes no extra refresh.
                        if(imageIndex != nodeInRoot.ImageIndex) {
                            nodeInRoot.ImageIndex = imageIndex;
                            highlightedNodeWasChanged = true;
                        }
                    }
                    if(_LastCategoryHinted != hitInfo.Node)
                        _LastCategoryHinted = hitInfo.Node;
                }
                else {
                    _LastCategoryHinted = null;
                }
            }

            // Re-registering the tree's handle on every move keeps hover and leave notifications
            // coming, because Win32 mouse tracking ends once such a message is posted.
            _TrackMouseEventRequestArgs.Window = tl.Handle;
            NativeMethods.TrackMouseEvent(ref _TrackMouseEventRequestArgs);

            // With no hint showing, or with the (-1,-1) position, the current point becomes the
            // anchor. Otherwise a move of more than 5 pixels on either axis hides the hint and
            // re-anchors. Example: anchor (100,40) and pointer (103,46) differ by 6 on Y, so the
            // hint hides.
            if(!_HintIsShown || (_CursorPos.X == -1 && _CursorPos.Y == -1)) {
                _CursorPos = new Point(e.X, e.Y);
            }
            else {
                if((Math.Abs(e.X - _CursorPos.X) > 5) || (Math.Abs(e.Y - _CursorPos.Y) > 5)) {
                    if(_DescriptionHint != null)
                        _DescriptionHint.Hide();
                    _HintIsShown = false;
                    _CursorPos = new Point(e.X, e.Y);
                }
            }

            if(noNeedToHideLastHighlightedCategory)
                HideLastHighlightedCategory();
            // The whole tree is repainted only when the highlight was set, changed or removed.
            if(highlightedNodeWasChanged || noNeedToHideLastHighlightedCategory)
                tl.Refresh();
        }

        /// <summary>
        /// When no hint is showing, looks up the node under the cursor and shows the category's
        /// Comments or the template's Comment in a hint 10 pixels right of and below the cursor, at
        /// most 300 pixels wide. Empty descriptions show nothing. _HintIsShown stays true until
        /// MouseMove sees the pointer leave the anchor, so further hovers do not reopen the hint.
        /// </summary>
        private void tlTemplates_MouseHover( object sender, System.EventArgs e ) {
            TreeList tl = (TreeList)sender;

            if(tl != null && tl.Nodes.Count > 0 && !_HintIsShown) {
                // Cursor.Position is in screen coordinates, so it is converted to tree client
                // coordinates before the hit test.
                Point cornerPoint = tl.PointToClient(Cursor.Position);
                TreeListHitInfo hitInfo = tl.CalcHitInfo(cornerPoint);
                TemplateWrapper wrapper = TemplateWrapper.FromNode(hitInfo.Node);

                if(hitInfo.Node == null || hitInfo.Node.Tag == null) {
                    return;
                }
                string description = String.Empty;
                if(wrapper.IsCategory && wrapper.Category != null) {
                    description = wrapper.Category.Comments;
                }
                else if(!wrapper.IsCategory && wrapper.Template != null) {
                    description = wrapper.Template.Comment;
                }
                if(DevExpress.CodeRush.Core.CodeRush.StrUtil.IsNullOrEmpty(description))
                    return;
                _HintIsShown = true;
                if(_DescriptionHint != null) {
                    _DescriptionHint.Hide();
                }
                _DescriptionHint.Location = new System.Drawing.Point(System.Windows.Forms.Cursor.Position.X + 10, System.Windows.Forms.Cursor.Position.Y + 10);
                _DescriptionHint.MaxWidth = 300;
                _DescriptionHint.Hint = description + " ";
                _DescriptionHint.DisplayTime = 10000;
                _DescriptionHint.Show();
            }
        }

        /// <summary>
        /// Each insert button formats one fixed command name. False means no parentheses are added,
        /// so the caret lands after the command.
        /// </summary>
        private void btnCmdCursor_Click( object sender, System.EventArgs e ) {
            InsertCommand("Caret", false);
        }

        private void btnCmdMarker_Click( object sender, System.EventArgs e ) {
            InsertCommand("Marker", false);
        }

        private void btnCmdPaste_Click( object sender, System.EventArgs e ) {
            InsertCommand("?Paste", false);
        }

        private void btnBlockAnchor_Click( object sender, System.EventArgs e ) {
            InsertCommand("BlockAnchor", false);
        }

        /// <summary>
        /// True makes InsertText add parentheses and leave the caret between them.
        /// </summary>
        private void btnLink_Click( object sender, System.EventArgs e ) {
            InsertCommand("Link", true);
        }

        /// <summary>
        /// Index 0 is the "(Select to insert)" item that FillCommandCombo prepends. Choosing a real
        /// command inserts it, with parentheses when it has parameters, and the combo is then reset
        /// to that item so the same command can be picked again. The index 0 check also makes the
        /// reset itself do nothing.
        /// </summary>
        private void cmbCommand_SelectedIndexChanged( object aSender, System.EventArgs ea ) {
            if(cmbCommand.SelectedIndex == 0)
                return;

            TextCommand textCommand = cmbCommand.SelectedItem as TextCommand;
            InsertText(CodeRush.TextCommands.Format(textCommand), HasParameters(textCommand));

            cmbCommand.SelectedIndex = 0;
        }

        /// <summary>
        /// Clears the combo and refills it from the current text command list, then puts the
        /// placeholder item first so that index 0 never refers to a command.
        /// </summary>
        private void FillCommandCombo() {
            object[] textCommands = CodeRush.Templates.GetTextCommands();

            DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ComboBoxItemCollection items = cmbCommand.Properties.Items;
            items.Clear();
            items.AddRange(textCommands);
            items.Insert(0, "(Select to insert)");
        }

        /// <summary>
        /// The expansion context menu items hand the standard clipboard and edit actions straight
        /// to the editor.
        /// </summary>
        private void miExpansionCopy_Click( object sender, System.EventArgs e ) {
            edExpansion.Copy();
        }

        private void miExpansionCut_Click( object sender, System.EventArgs e ) {
            edExpansion.Cut();
        }

        private void miExpansionDelete_Click( object sender, System.EventArgs e ) {
            edExpansion.ClearSelection();
        }

        private void miExpansionPaste_Click( object sender, System.EventArgs e ) {
            edExpansion.Paste();
        }

        private void miExpansionSelectAll_Click( object sender, System.EventArgs e ) {
            edExpansion.SelectAll();
        }

        private void miExpansionUndo_Click( object sender, System.EventArgs e ) {
            edExpansion.Undo();
        }

        /// <summary>
        /// Replaces the insert-command item in the editor context menu with a newly built command
        /// menu. History entries route to CommandHistoryClick and the select entry to
        /// CommandSelectClick. The field is passed by ref so the exchange can update which item it
        /// refers to.
        /// </summary>
        private void FillCommandMenu() {
            CodeRush.Templates.ExchangeMenus(cmEditor.MenuItems, ref miInsertCommand, CodeRush.Templates.CommandMenu(
                new EventHandler(CommandHistoryClick), new EventHandler(CommandSelectClick)));
        }

        /// <summary>
        /// A command with any parameters gets parentheses on insert, with the caret placed inside
        /// them.
        /// </summary>
        private bool HasParameters( TextCommand textCommand ) {
            return textCommand.Parameters.Count > 0;
        }

        private bool HasParameters( StringProviderBase stringProvider ) {
            return stringProvider.Parameters.Count > 0;
        }

        /// <summary>
        /// A command chosen in the picker is inserted and then added to history under its
        /// CommandName. That name is what CommandHistoryClick later looks up through the menu
        /// item's text.
        /// </summary>
        private void CommandSelectClick( object sender, System.EventArgs e ) {
            TextCommand textCommand = DevExpress.CodeRush.Core.CodeRush.Templates.SelectTextCommand();
            if(textCommand != null) {
                InsertText(CodeRush.TextCommands.Format(textCommand), HasParameters(textCommand));
                CodeRush.History.TextCommands.Add(textCommand.CommandName, textCommand);
            }
        }

        private void CommandHistoryClick( object sender, System.EventArgs e ) {
            // The clicked menu item's text is used as the history key.
            TextCommand textCommand = CodeRush.History.TextCommands[((MenuItem)sender).Text].Value as TextCommand;
            if(textCommand != null) {
                InsertText(CodeRush.TextCommands.Format(textCommand), HasParameters(textCommand));
            }
        }

        /// <summary>
        /// Same exchange as FillCommandMenu, for the string provider item and its history and
        /// select handlers.
        /// </summary>
        private void FillStringProviderMenu() {
            CodeRush.Templates.ExchangeMenus(cmEditor.MenuItems, ref miInsertStringProvider, CodeRush.Templates.StringProviderMenu(
                new EventHandler(StringProviderHistoryClick), new EventHandler(StringProviderSelectClick)));
        }

        /// <summary>
        /// A chosen provider is inserted, with parentheses when it has parameters, and recorded in
        /// history under its ProviderName for StringProviderHistoryClick.
        /// </summary>
        private void StringProviderSelectClick( object sender, System.EventArgs e ) {
            StringProviderBase stringProvider = CodeRush.Templates.SelectStringProvider("");
            if(stringProvider != null) {
                InsertText(CodeRush.Strings.Format(stringProvider), HasParameters(stringProvider));
                CodeRush.History.StringProviders.Add(stringProvider.ProviderName, stringProvider);
            }
        }

        private void StringProviderHistoryClick( object sender, System.EventArgs e ) {
            StringProviderBase stringProvider = CodeRush.History.StringProviders[((MenuItem)sender).Text].Value as StringProviderBase;
            if(stringProvider != null) {
                InsertText(CodeRush.Strings.Format(stringProvider), HasParameters(stringProvider));
            }
        }

        /// <summary>
        /// Wraps the bare command name in the text command syntax before inserting it.
        /// </summary>
        protected void InsertCommand( string commandName, bool addParens ) {
            string text = CodeRush.TextCommands.Format(commandName);
            InsertText(text, addParens);
        }

        /// <summary>
        /// Shifts the caret by delta columns on its current line, then nudges it left and right so
        /// that it settles at the new position.
        /// </summary>
        private void MoveCaret( int delta ) {
            edExpansion.Focus();
            TextPoint caretPos = edExpansion.Caret.Position;
            caretPos.Column += delta;
            edExpansion.Caret.SetPos(caretPos);
            edExpansion.Caret.MoveLeft(false);
            edExpansion.Caret.MoveRight(false);
        }

        /// <summary>
        /// Inserts leftText at the caret, moves the caret past it, inserts rightText there, then
        /// puts the caret back between the two. Only Column is advanced, so leftText is expected to
        /// stay on one line. Example: with the caret at column 4 and a 6-character leftText,
        /// rightText goes in at column 10 and the caret returns to column 10.
        /// </summary>
        private void InsertText( string leftText, string rightText ) {
            TextPoint caretPos = edExpansion.Caret.Position;
            DevExpress.CodeRush.Core.CodeRush.Templates.InsertSyntaxBoxText(edExpansion, leftText);
            caretPos.Column += leftText.Length;
            int horizontalPos = caretPos.Column;  // Remember the last horizontal position
            edExpansion.Caret.SetPos(caretPos);
            edExpansion.Caret.MoveLeft(false);
            edExpansion.Caret.MoveRight(false);
            // Inserting rightText can move the caret, which is why the column saved above is put
            // back next.
            DevExpress.CodeRush.Core.CodeRush.Templates.InsertSyntaxBoxText(edExpansion, rightText);
            caretPos.Column = horizontalPos;  // Reset horizontal position
            edExpansion.Caret.SetPos(caretPos);
            edExpansion.Focus();
            // The following awkwardness is a workaround for a ZenmeRix issue.
            edExpansion.Caret.MoveLeft(false);
            edExpansion.Caret.MoveRight(false);
        }

        /// <summary>
        /// When addParens is set and the formatted text ends with the command end character, that
        /// character is replaced by "(" on the left and moved after a ")" on the right. Example: a
        /// command text that ends in the end character E becomes "...(" plus ")E", with the caret
        /// placed between them. Otherwise the whole text goes in with nothing on the right.
        /// </summary>
        protected void InsertText( string text, bool addParens ) {
            string leftText = text;
            string rightText = String.Empty;

            if(addParens) {
                if(text.EndsWith(CodeRush.Constants.TextCommandEnd.ToString())) {
                    leftText = text.Substring(0, text.Length - 1) + "(";
                    rightText = ")" + CodeRush.Constants.TextCommandEnd.ToString();
                }
            }

            InsertText(leftText, rightText);
        }

        /// <summary>
        /// Deletes the selection, inserts text at the caret through the document, and puts the
        /// caret at the end point that the insert returns.
        /// </summary>
        private void InsertEditorText( string text ) {
            edExpansion.Selection.Delete();
            TextPoint point = edExpansion.Caret.Position;
            TextPoint endPoint = edExpansion.Document.InsertText(text, point.Column, point.Line);
            edExpansion.Caret.SetPos(endPoint);
            edExpansion.Focus();
            // The following awkwardness is a workaround for a ZenmeRix issue.
            edExpansion.Caret.MoveLeft(false);
            edExpansion.Caret.MoveRight(false);
        }

        /// <summary>
        /// An Enter key-down while the search box or the tree has focus is marked handled and not
        /// passed to base processing. All other keys take the normal path.
        /// </summary>
        protected override bool ProcessCmdKey( ref System.Windows.Forms.Message aMsg, System.Windows.Forms.Keys aKeyData ) {
            if(aMsg.Msg == WM_KEYDOWN) {
                if(aKeyData == Keys.Enter) {
                    if(edSearch.ContainsFocus || tlTemplates.ContainsFocus) {
                        aMsg.Result = IntPtr.Zero;
                        return true;
                    }
                }
            }
            return base.ProcessCmdKey(ref aMsg, aKeyData);
        }

        /// <summary>
        /// Builds syntax highlighting for the current language, adds highlighting for command
        /// syntax, takes its colors from the IDE and applies it to the expansion editor.
        /// </summary>
        public void InitExpansionDocument() {
            LanguageSyntaxExtension syntaxExtension = new LanguageSyntaxExtension(base.LanguageID);
            CodeRush.Templates.AddSyntaxExtensionsForCommands(syntaxExtension);
            syntaxExtension.UpdateColorsFromVisualStudio();
            syntaxExtension.ApplyTo(edExpansion);
        }

        /// <summary>
        /// Searches by name and passes true to DoSearch.
        /// </summary>
        public void JumpToAlias( string aAlias ) {
            DoSearch(aAlias, true, SearchType.Name);
        }

        /// <summary>
        /// Starts from the hovered category, or from a new empty category when the hovered node is
        /// a template. It then drops the last name of the focused node's category path and wraps
        /// the category in new categories named after the rest of the path. Example: path [A,B,C]
        /// becomes [A,B], and X is exported as A containing B containing X. With nothing hovered
        /// the collection is empty.
        /// </summary>
        public TemplateCategoryCollection GetCategoryToSave() {
            TemplateCategoryCollection templateCategories = new TemplateCategoryCollection();
            if(_LastCategoryHinted == null)
                return templateCategories;

            TemplateCategory category = new TemplateCategory();
            TemplateWrapper wrapper = TreeListUtils.GetTemplateWrapper(_LastCategoryHinted);
            if(wrapper.IsCategory) {
                category = wrapper.Category;
            }
            ArrayList categoriesPath = GetCategoriesPath();
            if(categoriesPath.Count > 0) {
                // Dropping the innermost name leaves only the names that become wrapper
                // categories.
                categoriesPath.RemoveAt(categoriesPath.Count-1);
            }
            if(categoriesPath.Count == 0) {
                // With no wrappers left, AddCategoryToCategory returns at once, so the category
                // itself must already be stored as the result.
                _CorrectedCategory = category;
            }
            AddCategoryToCategory(category, categoriesPath, 0);
            templateCategories.Add(_CorrectedCategory);
            return templateCategories;
        }

        /// <summary>
        /// Walks from the node up to the root, adding each category's name, so the list is
        /// innermost first. Template nodes add nothing but the walk goes on, and a node whose Tag
        /// is not a TemplateWrapper ends it.
        /// </summary>
        private void AddCategoriesToList( ArrayList list, TreeListNode node ) {
            if(list == null || node == null)
                return;
            if(!(node.Tag is TemplateWrapper))
                return;
            TemplateWrapper item = (TemplateWrapper)node.Tag;
            if(item.IsCategory) {
                list.Add(item.Category.Name);
            }
            AddCategoriesToList(list, node.ParentNode);
        }

        /// <summary>
        /// Reversed so the path reads from the root down. It is empty when no node is focused.
        /// </summary>
        private ArrayList GetCategoriesPath() {
            ArrayList categoriesPath = new ArrayList();
            if(_FocusedNode == null)
                return categoriesPath;
            AddCategoriesToList(categoriesPath, _FocusedNode);
            categoriesPath.Reverse();
            return categoriesPath;
        }

        /// <summary>
        /// With no category path, the name is the hovered category's own name. Otherwise it is the
        /// language ID followed by "_" and each path name with "/" turned into a space. Example:
        /// language "CSharp" with path [Loops, For/Each] gives "CSharp_Loops_For Each". The name is
        /// empty when nothing is hovered.
        /// </summary>
        public string GetExportFileName() {
            string fileName = String.Empty;
            if(_LastCategoryHinted == null)
                return fileName;
            ArrayList categoriesPath = GetCategoriesPath();
            if(categoriesPath == null || categoriesPath.Count == 0) {
                TemplateWrapper wrapper = TreeListUtils.GetTemplateWrapper(_LastCategoryHinted);
                if(wrapper.IsCategory)
                    return wrapper.Category.Name;
                return fileName;
            }

            fileName = LanguageID;
            for(int i = 0; i < categoriesPath.Count; i++) {
                string s = (string)categoriesPath[i];
                fileName += "_" + ValidateFileName(s);
            }
            return fileName;
        }

        /// <summary>
        /// Replaces each "/" with a space and keeps every other character; null gives an empty
        /// string.
        /// </summary>
        private string ValidateFileName(string fileName) {
            string name = String.Empty;
            if(fileName == null)
                return name;
            for(int i = 0; i < fileName.Length; i++) {
                char c = fileName[i];
                if(c == '/')
                    name += " ";
                else
                    name += c.ToString();
            }
            return name;
        }

        /// <summary>
        /// Returns Cancel when nothing is hovered. Otherwise it fills in the save dialog with the
        /// export name plus the XML extension.
        /// </summary>
        public DialogResult GetSaveDialogResult() {
            if(_LastCategoryHinted == null)
                return DialogResult.Cancel;
            string fileName = ValidateFileName(GetExportFileName() + STR_XmlExtension);
            dlgSave.FileName = fileName;
            return dlgSave.ShowDialog();
        }

        /// <summary>
        /// Adds the XML extension when it is missing and creates an empty file if none exists,
        /// closing the new file at once so it can be written to next. An empty name returns an
        /// empty string.
        /// </summary>
        public String CheckFileToSave( String fileName ) {
            if(fileName == string.Empty)
                return String.Empty;

            string file = fileName;
            if(!file.EndsWith(optTemplateEditor.STR_XmlExtension))
                file += optTemplateEditor.STR_XmlExtension;
            if(!File.Exists(file))
                File.Create(file).Close();
            return file;
        }

        /// <summary>
        /// A null collection or an empty file name means nothing is written.
        /// </summary>
        public void SaveCategoryToFile( TemplateCategoryCollection collection, string fileName ) {
            if(collection == null || fileName == String.Empty)
                return;
            string file = CheckFileToSave(fileName);
            CodeRush.Serialization.SmartSave(collection, file);
        }

        /// <summary>
        /// The wait cursor is shown while the category is built and saved, and any failure is
        /// reported in a message box instead of being rethrown.
        /// </summary>
        private void miExport_Click( object sender, System.EventArgs e ) {
            if(GetSaveDialogResult() == DialogResult.OK) {
                try {
                    using(CursorStateSaver.Create()) {
                        Cursor.Current = Cursors.WaitCursor;
                        TemplateCategoryCollection templateCategory = GetCategoryToSave();
                        SaveCategoryToFile(templateCategory, dlgSave.FileName);
                    }
                }
                catch {
                    MessageBox.Show("Error has occured while exporting templates.", "Export folder...", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Throws when the file is missing or holds no categories, and only the first category in
        /// the file is returned.
        /// </summary>
        private TemplateCategory LoadCategory( string fileName ) {
            if(!File.Exists(fileName))
                throw new Exception("Invalid file name");
            TemplateCategoryCollection collection = (TemplateCategoryCollection)CodeRush.Serialization.SmartLoad(fileName);
            if(collection == null || collection.Count == 0)
                throw new Exception("Import error");
            return collection[0];
        }

        /// <summary>
        /// Rebuilds the tree from the stored templates for the current language, then refills the
        /// command combo.
        /// </summary>
        private void UpdateTemplatesList() {
            TransferCollectionToTreeList(base.LanguageID);
            FillCommandCombo();
        }

        /// <summary>
        /// The array is sized to the number of root nodes. Names are packed from the start and
        /// nodes without a wrapper are skipped, so any unused slots at the end stay null.
        /// </summary>
        public String[] GetCategoryNames() {
            string[] names = new string[tlTemplates.Nodes.Count];
            int i = 0;
            for(int c = 0; c < tlTemplates.Nodes.Count; c++) {
                TreeListNode node = tlTemplates.Nodes[c];
                if(node != null) {
                    TemplateWrapper wrapper = TreeListUtils.GetTemplateWrapper(node);
                    if(wrapper != null)
                        names[i++] = wrapper.Category.Name;
                }
            }
            return names;
        }

        /// <summary>
        /// Uses a case-sensitive, culture-sensitive comparison. An empty array or an empty name
        /// returns false.
        /// </summary>
        private bool CheckForExistence( string[] categoryNames, string categoryName ) {
            if(categoryNames.Length == 0 || categoryName == string.Empty)
                return false;
            for(int i = 0; i < categoryNames.Length; i++) {
                string name = categoryNames[i];
                if(String.Compare(categoryName, name) == 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// At each step, names[Count-1-index] becomes a new parent holding the current category and
        /// is stored in _CorrectedCategory. The method then recurses with index+1 until every name
        /// has been used, so the last one stored is the outermost. Example: names [A,B] around X
        /// give B{X} and then A{B{X}}.
        /// </summary>
        private void AddCategoryToCategory( TemplateCategory categoryToAdd, ArrayList names, int index ) {
            if(categoryToAdd == null || names == null || names.Count == 0)
                return;
            if(index > names.Count - 1)
                return;
            int cn = names.Count - index - 1;
            TemplateCategory newCat = new TemplateCategory();
            newCat.Name = (string)names[cn];
            newCat.Categories.Add(categoryToAdd);
            _CorrectedCategory = newCat;
            AddCategoryToCategory(newCat, names, index + 1);
        }

        /// <summary>
        /// Wraps the category in the focused node's full category path and returns the outermost
        /// category. With no path the category comes back unchanged, and null gives null.
        /// </summary>
        private TemplateCategory CorrectCategoryPath( TemplateCategory category ) {
            if(category == null)
                return null;
            ArrayList categoriesPath = GetCategoriesPath();
            if(categoriesPath == null || categoriesPath.Count == 0)
                return category;
            _CorrectedCategory = category;
            TemplateCategory templCategory = category;
            AddCategoryToCategory(templCategory, categoriesPath, 0);
            return _CorrectedCategory;
        }

        /// <summary>
        /// When the current language already has a category with this name, the user is asked what
        /// to do. DontOverwrite cancels the import, RenameRootImportCategory applies the name the
        /// dialog returned, and any other answer imports under the original name.
        /// </summary>
        private void ImportTemplateCategory( TemplateCategory category ) {
            TemplateCategoryCollection templatesForCurrentLanguage = _AllTemplates[LanguageID];
            if(templatesForCurrentLanguage.FindCategory(category.Name) != null) {
                //importing a category with the same name
                string newCategoryName = category.Name;
                CategoryOverwriteResponse res
                    = FrmTemplateOverwrite.GetCategoryOverwriteResponse(GetCategoryNames(), ref newCategoryName);
                if(res == CategoryOverwriteResponse.DontOverwrite)
                    return;
                if(res == CategoryOverwriteResponse.RenameRootImportCategory)
                    category.Name = newCategoryName;
            }
            templatesForCurrentLanguage.ImportCategory(category);
        }

        /// <summary>
        /// The tree is first written back into the language's collection and stored, so that the
        /// import and the rebuilt tree start from the current edits. The file is then loaded and
        /// merged, the tree is refilled, and focus is restored. Any failure shows a message and
        /// logs the exception.
        /// </summary>
        private void miImport_Click( object sender, System.EventArgs e ) {
            if(dlgOpen.ShowDialog() != DialogResult.OK)
                return;
            try {
                using(CursorStateSaver.Create()) {
                    Cursor.Current = Cursors.WaitCursor;
                    // The node's path is kept instead of the node so focus can be found again
                    // after the tree is refilled.
                    string oldNodePath = TreeListWithInsideMargins.GetNodePath(_FocusedNode);

                    TemplateCategoryCollection categories = _AllTemplates[LanguageID];
                    categories.Clear();
                    NodesToCategories(tlTemplates.Nodes, null, categories);
                    _AllTemplates.Store();

                    TemplateCategory templateCategory = LoadCategory(dlgOpen.FileName);
                    ImportTemplateCategory(templateCategory);

                    UpdateTemplatesList();
                    tlTemplates.SetFocusedNode(oldNodePath);
                }
            }
            catch(Exception ex) {
                MessageBox.Show("Error has occured while importing templates.", "Import Templates...", MessageBoxButtons.OK, MessageBoxIcon.Error);
                LogBase<Log>.SendException(ex);
            }
        }

        /// <summary>
        /// Pops the last node off the back stack. If that node is still in the tree, the current
        /// focus is pushed onto the forward stack and the node is shown. A node that is no longer
        /// found is dropped, and the buttons are updated either way.
        /// </summary>
        private void btnBrowseBack_Click( object sender, System.EventArgs e ) {
            if(_BackHistory.Count <= 0)
                return;
            TreeListNode node = (TreeListNode)_BackHistory.Pop();
            if(node != null && tlTemplates.FindNodeByID(node.Id) != null) {
                _ForwardHistory.Push(tlTemplates.FocusedNode);
                ShowNode(node);
            }
            EnableBrowseButtons();
        }

        /// <summary>
        /// Mirror of btnBrowseBack_Click: a node that still exists moves from the forward stack
        /// into view and the current focus goes onto the back stack.
        /// </summary>
        private void btnBrowseForward_Click( object sender, System.EventArgs e ) {
            if(_ForwardHistory.Count <= 0)
                return;
            TreeListNode node = (TreeListNode)_ForwardHistory.Pop();
            if(node != null && tlTemplates.FindNodeByID(node.Id) != null) {
                _BackHistory.Push(tlTemplates.FocusedNode);
                ShowNode(node);
            }
            EnableBrowseButtons();
        }

        /// <summary>
        /// Runs a deep search for the search box text and passes false to DoSearch.
        /// </summary>
        private void btnSearchDeep_Click( object sender, System.EventArgs e ) {
            DoSearch(edSearch.Text, false, SearchType.Deep);
        }

        /// <summary>
        /// Escape closes the form that holds the page and marks the key handled. Without a form,
        /// the key is left for other handlers.
        /// </summary>
        private void edExpansion_KeyDown( object sender, KeyEventArgs e ) {
            if(e.KeyCode == Keys.Escape) {
                Form form = FindForm();
                if(form != null) {
                    form.Close();
                    e.Handled = true;
                }
            }
        }

        private void miCollapseNodes_Click( object sender, System.EventArgs e ) {
            tlTemplates.CollapseAll();
        }

        /// <summary>
        /// Setting Current pushes the new wrapper into the editing controls straight away.
        /// </summary>
        public TemplateWrapper Current {
            get { return _Current; }
            set {
                _Current = value; TransferCurrentToControls();
            }
        }

        /// <summary>
        /// Write-only static setter that is hidden from editor browsing.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Template SelectTemplate {
            set { _SelectTemplate = value; }
        }

        /// <summary>
        /// FinalTarget is inserted without parentheses, while Field below gets them so the caret
        /// lands inside.
        /// </summary>
        private void btnFinalTarget_Click( object sender, System.EventArgs e ) {
            InsertCommand("FinalTarget", false);
        }

        private void btnField_Click( object sender, System.EventArgs e ) {
            InsertCommand("Field", true);
        }
    }
}
