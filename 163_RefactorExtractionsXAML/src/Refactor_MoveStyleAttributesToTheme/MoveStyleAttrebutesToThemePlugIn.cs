/*
 * Offers a CodeRush refactoring that moves styling attributes from the server control at the caret
 * into a skin file in the page's theme folder. The availability check builds a list of
 * MoveAttributesRefactoringInfo options in _RefactoringInfos and shows each one as a submenu item.
 * Preview and Apply find the chosen option in that list by its submenu name, so they depend on an
 * earlier availability check. Apply first creates or finds the skin file in one compound action.
 * In a second compound action it rewrites the active control, writes the merged skin control,
 * copies a Register directive if one is needed, and links the resulting SkinID ranges.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.Interop.OLE.Helpers;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.UserControls;

using DevExpress.ZenmeRix.TextBuffers;

using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.ASP;

namespace Refactor_MoveStyleAttributesToTheme
{
    public class MoveStyleAttrebutesToThemePlugIn : StandardPlugIn
    {
        /// <summary>
        /// Replaced with a new list on every availability check. It stays null until the first
        /// check, and FindRefactoringInfo returns null in that case.
        /// </summary>
        private List<MoveAttributesRefactoringInfo> _RefactoringInfos;

        /// <summary>
        /// Owns the refactoring provider created in InitializeComponent and is disposed with the
        /// plug-in.
        /// </summary>
        private IContainer components;

        private RefactoringProvider rpMoveStyleAttributesToTheme;

        private StyleProperties styleprops = new StyleProperties();

        public MoveStyleAttrebutesToThemePlugIn()
        {
            // Must run first, because LoadUserInterfaceText sets properties on the provider that
            // InitializeComponent creates; in the other order that field would still be null.
            InitializeComponent();
            LoadUserInterfaceText();
        }

        public void LoadUserInterfaceText()
        {
            // Overwrites the "$"-prefixed texts assigned in InitializeComponent with the ones held
            // by the UI MoveStyleAttributesToTheme class.
            rpMoveStyleAttributesToTheme.Description = DevExpress.Refactor.Core.UI.MoveStyleAttributesToTheme.Description;
            rpMoveStyleAttributesToTheme.DisplayName = DevExpress.Refactor.Core.UI.MoveStyleAttributesToTheme.Name;
            rpMoveStyleAttributesToTheme.ActionHintText = DevExpress.Refactor.Core.UI.MoveStyleAttributesToTheme.ActionHintText;
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the container and provider inside BeginInit/EndInit and wires the four provider
        /// events. NeedsSelection is false, so the action is offered at the caret and a selection
        /// only narrows the attributes. AutoUndo is false because Apply opens its own compound
        /// actions.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            rpMoveStyleAttributesToTheme = new RefactoringProvider(components);
            ((ISupportInitialize)rpMoveStyleAttributesToTheme).BeginInit();
            ((ISupportInitialize)this).BeginInit();
            rpMoveStyleAttributesToTheme.ActionHintText = "$MoveStyleAttributesToTheme";
            rpMoveStyleAttributesToTheme.AutoActivate = true;
            rpMoveStyleAttributesToTheme.AutoUndo = false;
            rpMoveStyleAttributesToTheme.CodeIssueMessage = null;
            rpMoveStyleAttributesToTheme.Description = "$Moves styling attributes from the active control to a theme.";
            rpMoveStyleAttributesToTheme.NeedsSelection = false;
            rpMoveStyleAttributesToTheme.ProviderName = "Move Syle Attributes to Theme";
            rpMoveStyleAttributesToTheme.Register = true;
            rpMoveStyleAttributesToTheme.SupportsAsyncMode = false;
            rpMoveStyleAttributesToTheme.CheckAvailability += new CheckAvailabilityEventHandler(rpMoveStyleAttributesToTheme_CheckAvailability);
            rpMoveStyleAttributesToTheme.LanguageSupported += new LanguageSupportedEventHandler(rpMoveStyleAttributesToTheme_LanguageSupported);
            rpMoveStyleAttributesToTheme.Apply += new ApplyRefactoringEventHandler(rpMoveStyleAttributesToTheme_Apply);
            rpMoveStyleAttributesToTheme.PreparePreview += new PrepareRefactoringPreviewEventHandler(rpMoveStyleAttributesToTheme_PreparePreview);
            ((ISupportInitialize)rpMoveStyleAttributesToTheme).EndInit();
            ((ISupportInitialize)this).EndInit();
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        /// <summary>
        /// Returns the element itself or its nearest enclosing ServerControlElement as found by
        /// AspHelper. The result is null for a null element.
        /// </summary>
        private ServerControlElement GetActiveServerControl(LanguageElement element)
        {
            if(element == null) {
                return null;
            }
            return AspHelper.GetHtmlElementOrParent<ServerControlElement>(element);
        }

        /// <summary>
        /// Matches on the option Name that was used as the submenu item name. If names repeat, the
        /// first option in list order wins. The result is null when nothing matches or no check has
        /// run.
        /// </summary>
        private MoveAttributesRefactoringInfo FindRefactoringInfo(string name)
        {
            if(_RefactoringInfos == null) {
                return null;
            }
            return _RefactoringInfos.Find(info => {
                if(info.Name == name) {
                    return true;
                }
                return false;
            });
        }

        /// <summary>
        /// Returns null for a null or empty SkinID. Otherwise it builds a double-quoted SkinID
        /// attribute, for example SkinID="Big".
        /// </summary>
        private HtmlAttribute BuildSkinIdAttribute(string skinID)
        {
            if(string.IsNullOrEmpty(skinID)) {
                return null;
            }
            HtmlAttribute attribute = new HtmlAttribute();
            attribute.Name = "SkinID";
            attribute.Value = skinID;
            attribute.AttributeQuoteType = QuoteType.DoubleQuote;
            return attribute;
        }

        /// <summary>
        /// Searches the project that is active in CodeRush.
        /// </summary>
        private VSProjectItem GetThemeFolder(ServerControlElement control)
        {
            return GetThemeFolder(control, CodeRush.Project.Active);
        }

        /// <summary>
        /// The theme name comes from the control's page. Every project item is searched recursively
        /// for a folder with exactly that name. A result is returned only when exactly one folder
        /// matches; zero or several matches give null, and callers then offer nothing.
        /// </summary>
        private VSProjectItem GetThemeFolder(ServerControlElement control, Project proj)
        {
            if(control == null) {
                return null;
            }
            if(proj == null) {
                return null;
            }
            string themeName = AspHelper.GetPageThemeName(control);
            if(string.IsNullOrEmpty(themeName)) {
                return null;
            }
            var themeFolders =
                new List<VSProjectItem>(proj.EnumerateProjectItems(true, item => {
                    if(item == null) {
                        return false;
                    }
                    if(item.IsFolder && item.Name == themeName)
                        return true;
                    return false;
                }));
            if(themeFolders == null || themeFolders.Count != 1) {
                return null;
            }
            return themeFolders[0];
        }

        /// <summary>
        /// An empty string means the control has no SkinID, which callers treat as the default skin
        /// for its control type. A null control gives the same result.
        /// </summary>
        private string GetSkinID(ServerControlElement control)
        {
            if(control == null) {
                return string.Empty;
            }
            HtmlAttribute skinIDAttribute = control.Attributes["SkinID"];
            if(skinIDAttribute == null) {
                return string.Empty;
            }
            return skinIDAttribute.Value;
        }

        /// <summary>
        /// The returned list is never null. It is empty when there is no control or no single theme
        /// folder.
        /// </summary>
        private List<SourceFile> GetSkinFiles(ServerControlElement control)
        {
            var files = new List<SourceFile>();
            if(control == null) {
                return files;
            }
            VSProjectItem themeFolder = GetThemeFolder(control);
            if(themeFolder == null) {
                return files;
            }
            // Skin files are collected recursively under the theme folder by their ".skin"
            // extension. Items that cannot be turned into source files are dropped; the others
            // give their parsed tree (a project's disk file holds no elements).
            var skinVSFiles = new List<VSProjectItem>(themeFolder.EnumerateProjectItems(true, item => {
                if(item == null) {
                    return false;
                }
                if(item.IsPhysicalFile && Path.GetExtension(item.FullPath) == ".skin") {
                    return true;
                }
                return false;
            }));
            foreach(VSProjectItem vsFile in skinVSFiles) {
                SourceFile sourceFile = vsFile.ToSourceFile();
                if(sourceFile != null) {
                    files.Add(sourceFile.ParsedTree);
                }
            }
            return files;
        }

        /// <summary>
        /// The returned enumerable is filtered lazily and keeps controls whose Name equals that of
        /// the active control. With an empty activeSkinID every SkinID passes; otherwise only an
        /// equal SkinID passes. For example, an active Button with SkinID "Big" matches only skin
        /// Buttons marked "Big".
        /// </summary>
        private IEnumerable GetControlsInSkinFile(SourceFile file, ServerControlElement activeControl, string activeSkinID)
        {
            return new ElementEnumerable(file,
                        new PredicateElementFilter(element => {
                            ServerControlElement control = element as ServerControlElement;
                            if(control == null) {
                                return false;
                            }
                            if(control.Name != activeControl.Name) {
                                return false;
                            }
                            if(!String.IsNullOrEmpty(activeSkinID) && GetSkinID(control) != activeSkinID) {
                                return false;
                            }
                            return true;
                        }));
        }

        private void CollectControlsInFile(List<HtmlElement> collection, ServerControlElement activeControl, string activeSkinID, SourceFile file)
        {
            // The cast in the foreach cannot fail, because the filter passes only
            // ServerControlElement instances.
            foreach(ServerControlElement control in GetControlsInSkinFile(file, activeControl, activeSkinID)) {
                collection.Add(control);
            }
        }

        /// <summary>
        /// Matches are gathered from all skin files in the order GetSkinFiles returns them.
        /// </summary>
        private List<HtmlElement> GetSkinControls(ServerControlElement control, string activeControlSkinID)
        {
            List<SourceFile> skinFiles = GetSkinFiles(control);
            var elements = new List<HtmlElement>();
            if(skinFiles != null) {
                foreach(SourceFile file in skinFiles) {
                    CollectControlsInFile(elements, control, activeControlSkinID, file);
                }
            }
            return elements;
        }

        /// <summary>
        /// Flattens the deletions of the top-level info and of its direct inner infos; null lists
        /// are skipped. Inner infos nested deeper are not visited.
        /// </summary>
        private List<HtmlAttribute> GetAttributesToDelete(AttributeConsolidationInfo consolidationInfo)
        {
            var attributesToDelete = new List<HtmlAttribute>();
            if(consolidationInfo.AttributesToDelete != null) {
                attributesToDelete.AddRange(consolidationInfo.AttributesToDelete);
            }
            foreach(AttributeConsolidationInfo innerInfo in consolidationInfo.InnerConsolidationInfos) {
                if(innerInfo.AttributesToDelete != null) {
                    attributesToDelete.AddRange(innerInfo.AttributesToDelete);
                }
            }
            return attributesToDelete;
        }

        /// <summary>
        /// Appends one option for each possible target. There can be one for each matching existing
        /// skin control, plus new-skin options when the control has no SkinID yet. For example,
        /// take a control without a SkinID and skin entries for a default Button and a Button with
        /// SkinID "Big". The result can then hold existing-default, existing-"Big" and new-SkinID
        /// options, but no new default skin.
        /// </summary>
        private void CollectAvailableRefactorings(CheckAvailabilityEventArgs ea, List<MoveAttributesRefactoringInfo> refactoringInfos)
        {
            ServerControlElement control = GetActiveServerControl(ea.Element);
            if(control == null) {
                return;
            }
            VSProjectItem themeFolder = GetThemeFolder(control, CodeRush.Project.Active);
            if(themeFolder == null) {
                return;
            }
            Predicate<HtmlAttribute> filter = null;
            // With a selection, only attributes whose whole range lies inside the selection are
            // considered.
            if(ea.SelectionExists) {
                filter = (element => {
                    if(element == null) {
                        return false;
                    }
                    return ea.SelectionRange.Contains(element.Range);
                });
            }
            HtmlElementStyleAttributesInfo attributesInfo = new HtmlElementStyleAttributesInfo(control, filter);
            // Nothing is offered when the control has no themeable attributes left after the
            // filter.
            if(!attributesInfo.HasThemeableAttributes) {
                return;
            }
            List<HtmlElement> skinControls = GetSkinControls(control, attributesInfo.ControlSkinID);
            // Set to false as soon as a matching skin control has no SkinID. True therefore means
            // no default skin exists yet, and that gates the new-common-skin option below.
            bool hasCommonSkin = true;
            if(skinControls != null && skinControls.Count > 0) {
                foreach(HtmlElement skinControl in skinControls) {
                    string skinID = GetSkinID(skinControl as ServerControlElement);
                    bool isCommonSkin = string.IsNullOrEmpty(skinID);
                    if(isCommonSkin) {
                        hasCommonSkin = false;
                    }
                    var consolidationInfo = attributesInfo.Consolidate(skinControl, skinID);
                    if(consolidationInfo.Consolidated) {
                        if(isCommonSkin) {
                            // An existing default skin is offered only if merging would remove at
                            // least one attribute from the control. An existing SkinID skin is
                            // offered whenever merging succeeds.
                            if(consolidationInfo.AttributesToDelete != null && consolidationInfo.AttributesToDeleteCount > 0) {
                                refactoringInfos.Add(MoveAttributesRefactoringInfo.GetExistingCommonSkinInfo(attributesInfo, skinControl));
                            }
                        } else {
                            refactoringInfos.Add(MoveAttributesRefactoringInfo.GetExistingSkinIDInfo(skinID, attributesInfo, skinControl));
                        }
                    }
                }
            }
            // New-skin options appear only when the control has no SkinID. The new SkinID value is
            // derived from the skin controls already found.
            if(!attributesInfo.ControlHasSkinID) {
                if(hasCommonSkin) {
                    refactoringInfos.Add(MoveAttributesRefactoringInfo.GetNewCommonSkinInfo(attributesInfo, null));
                }
                refactoringInfos.Add(MoveAttributesRefactoringInfo.GetNewSkinIDInfo(attributesInfo.GetSkinIdAttributeValue(skinControls), attributesInfo, null));
            }
        }

        /// <summary>
        /// Recomputes the merge for the chosen option, so the preview matches what Apply would do.
        /// Attributes that will be removed are struck through.
        /// </summary>
        private void PreparePreview(PrepareContentPreviewEventArgs ea)
        {
            ServerControlElement control = GetActiveServerControl(ea.Element);
            if(control == null) {
                return;
            }
            SubMenuItem subMenuItem = ea.SelectedSubMenuItem;
            if(subMenuItem == null) {
                return;
            }
            MoveAttributesRefactoringInfo info = FindRefactoringInfo(subMenuItem.Name);
            if(info == null) {
                return;
            }
            HtmlElementStyleAttributesInfo attributesInfo = info.AttributesInfo;
            if(attributesInfo == null) {
                return;
            }
            AttributeConsolidationInfo consolidationInfo = attributesInfo.Consolidate(info.ExistingSkinControl, info.ActiveSkinID);
            if(!consolidationInfo.Consolidated) {
                return;
            }
            foreach(HtmlAttribute attribute in GetAttributesToDelete(consolidationInfo)) {
                ea.AddStrikethrough(attribute.Range);
            }
            //Add skin id attribute if needed...
            if(!string.IsNullOrEmpty(info.ActiveSkinID) && control.Attributes.Count > 0) {
                // The new attribute is previewed at the start of the first existing attribute. A
                // control with no attributes gets no SkinID preview.
                SourcePoint point = control.Attributes[0].Range.Start;
                HtmlAttribute attribute = BuildSkinIdAttribute(info.ActiveSkinID);
                attribute.AttributeQuoteType = QuoteType.DoubleQuote;
                if(attribute == null) {
                    return;
                }
                string code = CodeRush.Language.GenerateElement(attribute);
                ea.AddCodePreview(point, code);
            }
        }

        /// <summary>
        /// Looks only at the folder's direct children, not recursively. It returns true on the
        /// first item whose Name equals fileName exactly.
        /// </summary>
        private bool FolderContainsFile(string fileName, VSProjectItem folder)
        {
            foreach(VSProjectItem item in folder.EnumerateProjectItems(false, item => { if(item == null) { return false; } if(item.Name == fileName) return true; return false; })) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A negative prefix adds no number. For example, ("Button", -1) gives "Button.skin" and
        /// ("Button", 0) gives "Button0.skin".
        /// </summary>
        private string GetNewSkinFileName(string controlTagName, int prefix)
        {
            string prefixString = string.Empty;
            if(prefix >= 0) {
                prefixString = prefix.ToString();
            }
            return controlTagName + prefixString + ".skin";
        }

        private string GetNewSkinFilePath(VSProjectItem themeFolder, ServerControlElement control)
        {
            if(themeFolder == null) {
                return string.Empty;
            }
            string fileName = string.Empty;
            string folderName = themeFolder.FullPath;
            // Starts at -2 so that the first loop pass tries -1, the unnumbered name. For example,
            // if Button.skin and Button0.skin exist, the loop stops at 1 and returns Button1.skin
            // inside the theme folder.
            int i = -2;
            do {
                ++i;
                fileName = GetNewSkinFileName(control.TagName, i);
            } while(FolderContainsFile(fileName, themeFolder));
            return Path.Combine(folderName, fileName);
        }

        /// <summary>
        /// Returns null when there is no active project or no single theme folder.
        /// </summary>
        private SourceFile CreateNewSkinFile(ServerControlElement control)
        {
            Project project = CodeRush.Project.Active;
            if(project == null) {
                return null;
            }
            VSProjectItem themeFolder = GetThemeFolder(control, project);
            if(themeFolder == null) {
                return null;
            }
            string filePath = GetNewSkinFilePath(themeFolder, control);
            // Each undo unit is pushed just before its step, one for creating the file on disk and
            // one for adding it to the project.
            CreatedFileUndoUnit undoUnit1 = new CreatedFileUndoUnit(filePath, string.Empty);
            CodeRush.UndoStack.Add(undoUnit1);
            // Creates an empty file and closes its stream right away, so the file is not held open
            // when the project adds it.
            File.CreateText(filePath).Dispose();
            AddedProjectFileUndoUnit undoUnit2 = new AddedProjectFileUndoUnit(project.Name, filePath);
            CodeRush.UndoStack.Add(undoUnit2);
            project.AddFile(filePath);
            // Looks up the new file by path in the active project. The caller treats a null result
            // as a reason to stop.
            return CodeRush.Source.ActiveProject.FindDiskFile(filePath);
        }

        private SourceFile GetSkinFile(ServerControlElement activeControl, MoveAttributesRefactoringInfo refactoringInfo)
        {
            SourceFile skinFile = null;
            // The options named "NewCommonSkin" and "UseNewSkinID" get a newly created skin file.
            // Any other option reuses the file holding its existing skin control, and gets null
            // when there is none.
            if(refactoringInfo.Name == "NewCommonSkin" || refactoringInfo.Name == "UseNewSkinID") {
                skinFile = CreateNewSkinFile(activeControl);
            } else if(refactoringInfo.ExistingSkinControl != null) {
                skinFile = refactoringInfo.ExistingSkinControl.FileNode;
            }
            return skinFile;
        }

        /// <summary>
        /// Replaces the whole range of the active control with the generated merged control, which
        /// no longer has the moved attributes. It does nothing if any argument is missing.
        /// </summary>
        private void CollectChangesForActiveControlAttributes(FileChangeCollection fileChanges, AttributeConsolidationInfo consolidationInfo, ServerControlElement control, string activeFilePath)
        {
            if(fileChanges == null || consolidationInfo == null || control == null || string.IsNullOrEmpty(activeFilePath)) {
                return;
            }
            string code = CodeRush.Language.GenerateElement(consolidationInfo.ConsolidatedControl);
            FileChange change = new FileChange(activeFilePath, control.Range, code);
            if(change != null) {
                fileChanges.Add(change);
            }
        }

        private void CollectChangesForRegisterDerictives(ServerControlElement control, FileChangeCollection fileChanges, SourceFile skinFile)
        {
            if(control == null || fileChanges == null || skinFile == null) {
                return;
            }
            // Nothing is added when the skin file already registers the control's tag prefix, or
            // when the page has no Register directive for the control.
            if(AspHelper.FindRegisterDirectiveInScope(skinFile, control.TagPrefix) != null) {
                return;
            }
            RegisterDirective registerDirective = AspHelper.FindControlRegisterDirective(control);
            if(registerDirective == null) {
                return;
            }
            SourcePoint point;
            string code = CodeRush.Language.GenerateElement(registerDirective);
            AspDirective lastDirective = AspHelper.GetLastStartOfScopeAspDirective(skinFile);
            if(lastDirective != null) {
                point = lastDirective.Range.End;
                code = "\r\n" + code;
            } else {
                point = new SourcePoint(1, 1);
            }
            FileChange change = new FileChange(skinFile.FilePath, point, code);
            if(change != null) {
                fileChanges.Add(change);
            }
        }

        /// <summary>
        /// Builds the edit that writes the merged skin control, followed by a line break.
        /// </summary>
        private void CollectChangesForSkinControl(FileChangeCollection fileChanges, AttributeConsolidationInfo consolidationInfo, MoveAttributesRefactoringInfo refactoringInfo, SourceFile skinFile)
        {
            if(fileChanges == null || consolidationInfo == null || refactoringInfo == null || skinFile == null) {
                return;
            }
            HtmlElement oldSkinControl = refactoringInfo.ExistingSkinControl;
            string code = CodeRush.Language.GenerateElement(consolidationInfo.ConsolidatedSkinControl) + "\r\n";
            SourceRange range;
            // A new skin control is inserted through an empty range at the start of the first
            // server control in the skin file, or at 1,1 in a file that has none. An existing skin
            // control has its range replaced.
            if(oldSkinControl == null) {
                ServerControlElement element = AspHelper.GetFirstServerControlInScope(skinFile);
                if(element != null) {
                    range = new SourceRange(element.Range.Start, element.Range.Start);
                } else {
                    range = new SourceRange(1, 1, 1, 1);
                }
            } else {
                range = oldSkinControl.Range;
            }
            FileChange change = new FileChange(skinFile.FilePath, range, code);
            if(change != null) {
                fileChanges.Add(change);
            }
        }

        /// <summary>
        /// Puts every ApplyChanges result whose Data holds exactly one non-empty range into one
        /// multi-document link container. The range in the file whose name matches the active
        /// document's file is selected; if none matches, SourceRange.Empty is selected.
        /// </summary>
        private void SetUpLinks(FileSourceRangeCollection fileRanges, TextDocument document)
        {
            if(document != null) {
                IMultiDocumentLinkedIdentifierContainter allLinks = CodeRush.LinkedIdentifiers.NewMultiDocumentContainer();
                SourceRange targetFileRange = SourceRange.Empty;
                foreach(FileSourceRange fileRange in fileRanges) {
                    SourceFile sourceFile = fileRange.File;
                    if(sourceFile != null && fileRange.Data != null) {
                        SourceRange[] ranges = fileRange.Data as SourceRange[];
                        if(ranges != null && ranges.Length == 1) {
                            SourceRange range = ranges[0];
                            if(!range.IsEmpty) {
                                allLinks.Add(new FileSourceRange(sourceFile, range));
                                if(sourceFile.Name == document.FileNode.Name) {
                                    targetFileRange = range;
                                }
                            }
                        }
                    }
                }
                document.SelectText(targetFileRange);
                CodeRush.LinkedIdentifiers.Invalidate(document);
            }
        }

        /// <summary>
        /// Each early return makes the refactoring do nothing. Once the skin file exists, all text
        /// edits are collected first and then applied together in one ApplyChanges call.
        /// </summary>
        private void Apply(ApplyRefactoringEventArgs ea)
        {
            ServerControlElement control = GetActiveServerControl(ea.Element);
            if(control == null) {
                return;
            }
            SubMenuItem subMenuItem = ea.SelectedSubMenuItem;
            if(subMenuItem == null) {
                return;
            }
            MoveAttributesRefactoringInfo info = FindRefactoringInfo(subMenuItem.Name);
            if(info == null) {
                return;
            }
            HtmlElementStyleAttributesInfo attributesInfo = info.AttributesInfo;
            if(attributesInfo == null) {
                return;
            }
            if(!string.IsNullOrEmpty(info.ActiveSkinID)) {
                // Wraps the SkinID in the MultiLink text command before merging, so the code
                // generated for the control and for the skin carries it. This changes the stored
                // option itself.
                info.ActiveSkinID = DevExpress.ZenmeRix.Constants.TextCommands.MultiLink(info.ActiveSkinID);
            }
            AttributeConsolidationInfo consolidationInfo = attributesInfo.Consolidate(info.ExistingSkinControl, info.ActiveSkinID);
            if(!consolidationInfo.Consolidated) {
                return;
            }
            FileChangeCollection fileChanges = new FileChangeCollection();
            SourceFile skinFile;
            // Creating the skin file gets its own compound action, separate from the text edits.
            // The finally block closes it even if creation throws.
            ICompoundAction compoundAction = CodeRush.TextBuffers.NewMultiFileCompoundAction(rpMoveStyleAttributesToTheme.DisplayName + " Add Skin File", true);
            try {
                skinFile = GetSkinFile(control, info);
            } finally {
                compoundAction.Close();
            }
            // The second compound action covers all edits in both files. The early returns inside
            // the try still close it through finally.
            compoundAction = CodeRush.TextBuffers.NewMultiFileCompoundAction(rpMoveStyleAttributesToTheme.DisplayName, true);
            try {
                if(skinFile == null) {
                    return;
                }
                SourceFile activeFile = control.FileNode;
                if(activeFile == null) {
                    return;
                }
                string activeFilePath = activeFile.FilePath;
                // The edits are collected in this order: the active control, the skin control,
                // then the Register directive.
                CollectChangesForActiveControlAttributes(fileChanges, consolidationInfo, control, activeFilePath);
                CollectChangesForSkinControl(fileChanges, consolidationInfo, info, skinFile);
                CollectChangesForRegisterDerictives(control, fileChanges, skinFile);
                FileSourceRangeCollection fileRanges = CodeRush.File.ApplyChanges(fileChanges, true, new DefaultFileChangeProcessor());
                TextDocument document = ea.TextDocument;
                SetUpLinks(fileRanges, document);
            } finally {
                compoundAction.Close();
            }
        }

        private void rpMoveStyleAttributesToTheme_Apply(Object sender, ApplyRefactoringEventArgs ea)
        {
            Apply(ea);
        }

        private void rpMoveStyleAttributesToTheme_CheckAvailability(Object sender, CheckAvailabilityEventArgs ea)
        {
            // If CollectAvailableRefactorings throws, this leaves the action unavailable.
            ea.Available = false;

            // A fresh list replaces the options from any earlier check. Preview and Apply then
            // read from it.
            _RefactoringInfos = new List<MoveAttributesRefactoringInfo>();
            CollectAvailableRefactorings(ea, _RefactoringInfos);
            ea.Available = _RefactoringInfos.Count > 0;
            foreach(MoveAttributesRefactoringInfo info in _RefactoringInfos) {
                // The submenu item name is the option Name, which FindRefactoringInfo later
                // matches.
                ea.AddSubMenuItem(info.Name, info.Caption, info.HintText);
            }
        }

        private void rpMoveStyleAttributesToTheme_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            PreparePreview(ea);
        }

        private void rpMoveStyleAttributesToTheme_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            // Limits the provider to web languages as judged by AspHelper.
            ea.Handled = AspHelper.IsWebLanguage(ea.LanguageID);
        }
    }
}
