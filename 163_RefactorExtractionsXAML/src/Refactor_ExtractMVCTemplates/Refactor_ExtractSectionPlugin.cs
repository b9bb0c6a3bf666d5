/*
 * Adds an "Extract Section" refactoring for Razor views and layouts in MVC projects: it wraps the
 * selected markup in a uniquely named @section block and moves that block to a place the user
 * picks. The steps run in a fixed order and pass state through fields. CheckAvailability picks the
 * section name. Preview and Apply each build the section text and the range to remove. Apply then
 * starts the target picker, whose TargetSelected handler edits the file, reparses it and links the
 * new section name so it can be renamed straight away. Every event handler catches exceptions and
 * sends them to Log instead of letting them escape.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;

using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.ASP;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.Diagnostics;
using DevExpress.ZenmeRix.TextBuffers;

namespace Refactor_ExtractMVCTemplates {
    public class Refactor_ExtractSectionPlugin : StandardPlugIn {
        private System.ComponentModel.IContainer components;
        private RefactoringProvider rpExtractSection;
        private BlockTargetPicker targetPicker;
        /// <summary>
        /// Set by CheckAvailability and read later by the preview, by Apply and by TargetSelected;
        /// it is only current after an availability check has run.
        /// </summary>
        string _SectionName = string.Empty;
        /// <summary>
        /// Filled by PrepareExtracting on each preview and apply, then used by TargetSelected as
        /// the text to insert.
        /// </summary>
        string _Code = string.Empty;
        /// <summary>
        /// The span of the selected nodes; it is struck out in the preview and deleted when the
        /// target is chosen.
        /// </summary>
        SourceRange _StrikeOutRange = SourceRange.Empty;

        public Refactor_ExtractSectionPlugin() {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Refactor_ExtractSectionPlugin));
            InsertionPoint insertionPoint1 = new DevExpress.CodeRush.Core.InsertionPoint();
            this.rpExtractSection = new RefactoringProvider(this.components);
            this.targetPicker = new BlockTargetPicker(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpExtractSection)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.targetPicker)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpExtractSection
            // 
            this.rpExtractSection.ActionHintText = "";
            this.rpExtractSection.AutoActivate = true;
            this.rpExtractSection.AutoUndo = false;
            this.rpExtractSection.CodeIssueMessage = null;
            this.rpExtractSection.Description = "Wraps selected content to Razor Section Declaration and moves it to the end of the active page";
            this.rpExtractSection.NeedsSelection = false;
            this.rpExtractSection.ProviderName = "Extract Section";
            this.rpExtractSection.Register = false;
            this.rpExtractSection.RequiresSubMenuChoice = false;
            this.rpExtractSection.SupportsAsyncMode = false;
            this.rpExtractSection.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpExtractSection_CheckAvailability);
            this.rpExtractSection.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpExtractSection_Apply);
            this.rpExtractSection.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpExtractSection_PreparePreview);
            // 
            // targetPicker
            // 
            this.targetPicker.BigHint = null;
            this.targetPicker.Code = null;
            this.targetPicker.ConstraintRange = ((DevExpress.CodeRush.StructuralParser.SourceRange)(resources.GetObject("targetPicker.ConstraintRange")));
            insertionPoint1.ArrowFillColor = Color.Red;
            insertionPoint1.ArrowFillOpacity = 30;
            insertionPoint1.ArrowLineColor = Color.Red;
            insertionPoint1.LineColor = Color.Red;
            insertionPoint1.LineOpacity = 200;
            this.targetPicker.InsertionPoint = insertionPoint1;
            this.targetPicker.IsModalMode = false;
            this.targetPicker.IterationMode = DevExpress.CodeRush.PlugInCore.IterationMode.Recursive;
            this.targetPicker.ShortcutsHint = null;
            this.targetPicker.IterateElement += new DevExpress.CodeRush.PlugInCore.IterateElementEventHandler(this.targetPicker_IterateElement);
            this.targetPicker.TargetSelected += new DevExpress.CodeRush.PlugInCore.TargetSelectedEventHandler(this.targetPicker_TargetSelected);
            ((System.ComponentModel.ISupportInitialize)(this.rpExtractSection)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.targetPicker)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion

        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }
        /// <summary>
        /// The checks go from cheap to costly: selection, existing sections, document, file type,
        /// MVC project. Only then are all project files scanned to pick a name.
        /// </summary>
        private bool CheckAvailability(CheckContentAvailabilityEventArgs ea) {
            if (!ea.SelectionExists || ea.SelectedNodes == null)
            {
                return false;
            }
            // A selection for which ExtractingHelper.CheckForRazorSections returns true is
            // refused.
            if (ExtractingHelper.CheckForRazorSections(ea.SelectedNodes))
            {
                return false;
            }
            if (ea.TextDocument == null)
            {
                return false;
            }
            if (ea.Element == null)
            {
                return false;
            }
            SourceFile sourceFile = ea.TextDocument.FileNode as SourceFile;
            if (sourceFile == null)
            {
                return false;
            }
            // The file must be a Razor file or a view or layout; passing either test is enough.
            if (!SourceModelUtils.IsRazorFile(sourceFile) && !SourceModelUtils.IsViewOrLayout(sourceFile))
            {
                return false;
            }
            ProjectElement activeProject = sourceFile.Project as ProjectElement;
            if (activeProject == null || !activeProject.IsMvcProject)
            {
                return false;
            }
            // As a side effect, this stores the name that the later preview and apply steps will
            // use.
            _SectionName = GetUniqueSectionName(activeProject);
            if (string.IsNullOrEmpty(_SectionName))
            {
                return false;
            }
            return ExtractingHelper.IsValidSelection(ea.SelectedNodes, ea.SelectionRange, ea.TextDocument);
        }
        void rpExtractSection_CheckAvailability(object sender, DevExpress.CodeRush.Core.CheckContentAvailabilityEventArgs ea) {
            try { 
                // If CheckAvailability throws, the exception is logged and ea.Available keeps
                // whatever value it already had.
                ea.Available = CheckAvailability(ea);
            } catch (Exception e) {
                Log.SendException(e);
            }
            
        }
        #region GetSectionDeclarations
        /// <summary>
        /// Only direct children of the file are examined, so a section nested inside another
        /// element is not found; a null file gives an empty list.
        /// </summary>
        List<RazorSection> GetSectionDeclarations(SourceFile sourceFile)
        {
            List<RazorSection> sectionDeclarations = new List<RazorSection>();
            if (sourceFile == null)
            {
                return sectionDeclarations;
            }
            for (int childIndex = 0; childIndex < sourceFile.NodeCount; childIndex++)
            {
                RazorSection section = sourceFile.Nodes[childIndex] as RazorSection;
                if (section != null)
                {
                    sectionDeclarations.Add(section);
                }
            }
            return sectionDeclarations;
        }
        #endregion
        #region GetAllRazorSectionDeclarationNames
        /// <summary>
        /// Only views and layouts are scanned. Each name is added once, in the order first seen, so
        /// the list is used as a set of taken names.
        /// </summary>
        List<string> GetAllRazorSectionDeclarationNames(ProjectElement activeProject)
        {
            if (activeProject == null)
            {
                return null;
            }
            List<string> sectionNames = new List<string>();
            for (int i = 0; i < activeProject.AllFilesCount; i++)
            {
                SourceFile sourceFile = activeProject.AllFiles[i] as SourceFile;
                if (sourceFile == null || !SourceModelUtils.IsViewOrLayout(sourceFile))
                {
                    continue;
                }
                List<RazorSection> sectionDeclarations = GetSectionDeclarations(sourceFile);
                if (sectionDeclarations == null || sectionDeclarations.Count == 0)
                {
                    continue;
                }
                foreach (RazorSection section in sectionDeclarations)
                {
                   if (!sectionNames.Contains(section.Name))
                    {
                        sectionNames.Add(section.Name);
                    }
                }
            }
            return sectionNames;
        }
        #endregion     
        #region GetRazorSection
        /// <summary>
        /// The section carries both the generated code text and deep clones of the extracted nodes,
        /// not the nodes themselves.
        /// </summary>
        RazorSection GetRazorSection(string embeddingCode, LanguageElementCollection nodes, string sectionName)
        {
            RazorSection section = new RazorSection();
            section.Name = sectionName;

            section.Code = embeddingCode;
            section.AddNodes(nodes.DeepClone() as LanguageElementCollectionBase);
            return section;
        }
        #endregion 
        #region GetUniqueSectionName
        /// <summary>
        /// The name gets the smallest free numeric suffix: if "NewSection" and "NewSection1" are
        /// taken, the result is "NewSection2". The caller must pass a non-null project, which
        /// CheckAvailability makes sure of before calling.
        /// </summary>
        string GetUniqueSectionName(ProjectElement activeProject)
        {
            string defSectionName = "NewSection";
            int suffix = 0;
            List<string> allSectionDeclarationNames = GetAllRazorSectionDeclarationNames(activeProject);
            while (allSectionDeclarationNames.Contains(defSectionName))
            {
                suffix++;
                defSectionName = "NewSection" + suffix;
            }
            return defSectionName;
        }
        #endregion
        #region PrepareExtracting

        /// <summary>
        /// The range covers all selected nodes. Its text is put through PlaneIndents and then
        /// IncreaseIndent at the view's tab size, and set into a RazorSection together with the
        /// extraction nodes. The section is generated as HTML and the trailing line terminator is
        /// dropped, so inserting it adds no extra blank line.
        /// </summary>
        public void PrepareExtracting(RefactoringEventArgs ea, string sectionName, out SourceRange strikeOutRange, out string code, out LanguageElementCollection extractedNodes)
        {
            strikeOutRange = ExtractingHelper.GetRangeUnion(new List<IElement>(ea.SelectedNodes));
            code = ea.TextDocument.GetText(strikeOutRange);
            code = ExtractingHelper.PlaneIndents(code, ea.TextView.TabSize);
            code = ExtractingHelper.IncreaseIndent(code, ea.TextView.TabSize);
            extractedNodes = AspHelper.GetExtractionNodes(ea.TextDocument.FileNode, ea.Selection, false);
            RazorSection section = GetRazorSection(code, extractedNodes, sectionName);
            code = CodeRush.Language.GenerateElement(section, "HTML");
            code = CodeRush.StrUtil.RemoveLastLineTerminator(code);
        }
        void rpExtractSection_PreparePreview(object sender, DevExpress.CodeRush.Core.PrepareContentPreviewEventArgs ea)
        {
            try
            {
                LanguageElementCollection extractedNodes;
                // The results are stored in the fields, so the preview shows exactly the text that
                // TargetSelected will later insert.
                PrepareExtracting(ea, _SectionName, out _StrikeOutRange, out _Code, out extractedNodes);
                ea.AddStrikethrough(_StrikeOutRange);
                // The preview shows the new code where the selection begins, although the real
                // insertion point is picked later with the target picker.
                ea.AddCodePreview(_StrikeOutRange.Start, _Code, true);
            }
            catch (Exception e)
            {
                Log.SendException(e);
            }
        }
        #endregion
        #region GetTargets
        LanguageElement GetTargets(SourceFile fileNode)
        {
            // The file is cloned first, so the removals below do not change the live parse tree.
            LanguageElement copyFileNode = fileNode.Clone() as LanguageElement;
            // The loop runs backwards, so removing a node does not shift the indexes of nodes
            // still to be visited.
            for (int nodeIndex = copyFileNode.NodeCount - 1; nodeIndex >= 0; nodeIndex--)
            {
                LanguageElement node = copyFileNode.Nodes[nodeIndex] as LanguageElement;
                if (node.ElementType != LanguageElementType.RazorSection)
                {
                    copyFileNode.RemoveNode(node);
                }
            }
            // This is the first remaining Razor section, or null when the file has none.
            return copyFileNode.FirstChild;
        }
        #endregion
  
        void rpExtractSection_Apply(object sender, DevExpress.CodeRush.Core.ApplyContentEventArgs ea) {
            try
            {
                LanguageElementCollection extractedNodes;
                // Apply recomputes the extraction itself instead of relying on an earlier preview
                // having run.
                PrepareExtracting(ea, _SectionName, out _StrikeOutRange, out _Code, out extractedNodes);
                SourceFile fileNode = ea.Element.FileNode;
                LanguageElement targets = GetTargets(fileNode);
                // With no sections in the file, the picker starts inside the file, after its last
                // child. Otherwise it moves recursively over the existing sections and inserts
                // before the one chosen.
                if (targets == null)
                {
                    targetPicker.IterationMode = DevExpress.CodeRush.PlugInCore.IterationMode.Inside;
                    targetPicker.Start(ea.TextView, fileNode.LastChild, InsertCode.After);
                }
                else
                {
                    targetPicker.IterationMode = DevExpress.CodeRush.PlugInCore.IterationMode.Recursive;
                    targetPicker.Start(ea.TextView, targets, InsertCode.Before);
                }
             }
             catch (Exception e)
             {
                Log.SendException(e);
            }
        }
        void targetPicker_TargetSelected(object sender, TargetSelectedEventArgs ea) {
            // The edits below are grouped under the refactoring's display name; the action is
            // closed in the finally block, even on the early returns.
            ICompoundAction compoundAction = CodeRush.TextBuffers.NewMultiFileCompoundAction(this.rpExtractSection.DisplayName, true);

            try
            {
                TextView activeView = CodeRush.TextViews.Active;
                if (activeView == null) return;

                SourceFile sourceFile = activeView.FileNode as SourceFile;
                if (sourceFile == null) return;

                FileChangeCollection fileChanges = new FileChangeCollection();
                // The later of the two edits in the text is applied first, so the positions of the
                // other edit are still valid when it is applied.
                SourcePoint targetPoint = ea.Location.SourcePoint;
                int nameLine = targetPoint.Line;
                // A target at or after the end of the selection counts as after it, so the
                // insertion is done first and the deletion's range stays valid.
                bool targetAfterSelection = targetPoint.Line > _StrikeOutRange.End.Line || (targetPoint.Line == _StrikeOutRange.End.Line && targetPoint.Offset >= _StrikeOutRange.End.Offset);
                if (targetAfterSelection)
                {
                    fileChanges.Add(new FileChange(sourceFile.Name, targetPoint, _Code));
                    CodeRush.File.ApplyChanges(fileChanges, true, false);
                    fileChanges.Clear();
                    nameLine -= _StrikeOutRange.End.Line - _StrikeOutRange.Start.Line;
                }
                fileChanges.Add(new FileChange(sourceFile.Name, _StrikeOutRange, string.Empty));
                CodeRush.File.ApplyChanges(fileChanges, true, false);
                fileChanges.Clear();

                // When the target lies before the selection, the deletion is done first; it cannot
                // move the target point, which is earlier in the text.
                if (!targetAfterSelection)
                {
                    fileChanges.Add(new FileChange(sourceFile.Name, targetPoint, _Code));
                    CodeRush.File.ApplyChanges(fileChanges, true, false);
                }

                // The file is reparsed so the parse tree matches the edited text before markers
                // and links are added.
                sourceFile.Document.FullParse();
                // A marker is left where the extracted content used to begin.
                ExtractingHelper.DropMarker(_StrikeOutRange.Start);
                FileSourceRangeCollection ranges = new FileSourceRangeCollection();
                const string LNG___SectionMarker = "@section ";
                // "@section " is 9 characters long, so the name starts at column 10 and runs for
                // the length of _SectionName on the section's first line.
                int startPos = LNG___SectionMarker.Length + 1;
                SourceRange nameRange = new SourceRange(nameLine, startPos, nameLine, startPos + _SectionName.Length);
                ranges.Add(new FileSourceRange(sourceFile, nameRange));
                // Linking the name range lets the user rename the new section right after the
                // edit.
                CodeRush.ConfirmChanges.LinkRanges(rpExtractSection, ranges);
            }
            catch (Exception e)
            {
                Log.SendException(e);
            }
            finally
            {
                compoundAction.Close();
            }                        
        }

        void targetPicker_IterateElement(object sender, DevExpress.CodeRush.PlugInCore.IterateElementEventArgs ea) {
            // The picker only stops on Razor sections, so it offers only positions next to
            // existing sections.
            ea.CanIterate = ea.Element is RazorSection;
        }
   }
}
