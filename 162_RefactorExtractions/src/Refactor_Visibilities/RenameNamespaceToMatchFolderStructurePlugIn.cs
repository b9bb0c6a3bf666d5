/*
 * Registers a refactoring that renames a namespace to the name derived from the file's folder
 * location, along with a code-issue provider that flags namespaces whose name does not match the
 * folders, for C# and Visual Basic. Availability depends on a flag that is set when a solution
 * finishes parsing and cleared after a solution closes. While the flag is false, the refactoring
 * is not marked available. Applying collects the namespace's top-level types and moves them, via
 * Helper.MoveToNamespace, into the folder-derived namespace. The preview strikes out the current
 * name and shows the new one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using static DevExpress.Refactor.Core.UI;

namespace Refactor_Visibilities
{
    public class RenameNamespaceToMatchFolderStructurePlugIn : StandardPlugIn
    {
        // ZenmeRix-generated code...
        #region InitializePlugIn
        private RefactoringProvider rpRenameNamespaceToMatchFolderStructure;
        private IContainer components;
        public RenameNamespaceToMatchFolderStructurePlugIn()
        {
            InitializeComponent();
            // Must run after InitializeComponent, because it overwrites the provider texts set
            // there, including the CodeIssueMessage the designer leaves null.
            LoadUserInterfaceText();
        }

        public void LoadUserInterfaceText()
        {
            // The display texts come from the RenameNamespaceToMatchFolderStructure entry reached
            // through the static UI import, replacing the "$"-prefixed designer strings.
            rpRenameNamespaceToMatchFolderStructure.DisplayName = RenameNamespaceToMatchFolderStructure.Name;
            rpRenameNamespaceToMatchFolderStructure.Description = RenameNamespaceToMatchFolderStructure.Description;
            rpRenameNamespaceToMatchFolderStructure.ActionHintText = RenameNamespaceToMatchFolderStructure.ActionHintText;
            rpRenameNamespaceToMatchFolderStructure.CodeIssueMessage = @"Namespace name does not correspond to folder structure";
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
            // SolutionParsed is a static event, so the handler stays attached until FinalizePlugIn
            // removes it.
            DevExpress.CodeRush.Core.EventNexus.SolutionParsed += EventNexus_SolutionParsed;
        }

        public override void FinalizePlugIn()
        {
            DevExpress.CodeRush.Core.EventNexus.SolutionParsed -= EventNexus_SolutionParsed;
            base.FinalizePlugIn();
        }

        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Required by designer
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RenameNamespaceToMatchFolderStructurePlugIn));
            this.rpRenameNamespaceToMatchFolderStructure = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.cipNamespaceNameDoesNotCorrespondToFolderStructure = new DevExpress.CodeRush.Core.IssueProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpRenameNamespaceToMatchFolderStructure)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipNamespaceNameDoesNotCorrespondToFolderStructure)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpRenameNamespaceToMatchFolderStructure
            // 
            this.rpRenameNamespaceToMatchFolderStructure.ActionHintText = "$Rename Namespace";
            this.rpRenameNamespaceToMatchFolderStructure.ApplicationSphere.CodeMoving = false;
            this.rpRenameNamespaceToMatchFolderStructure.ApplicationSphere.CodeSimplification = false;
            this.rpRenameNamespaceToMatchFolderStructure.ApplicationSphere.MemberSignature = false;
            this.rpRenameNamespaceToMatchFolderStructure.AutoActivate = true;
            this.rpRenameNamespaceToMatchFolderStructure.AutoUndo = false;
            this.rpRenameNamespaceToMatchFolderStructure.BeginGroup = false;
            this.rpRenameNamespaceToMatchFolderStructure.CodeIssueMessage = null;
            this.rpRenameNamespaceToMatchFolderStructure.Description = "$Renames the namespace to match the folder structure, updating references as nec" +
                "essary.";
            this.rpRenameNamespaceToMatchFolderStructure.Image = null;
            this.rpRenameNamespaceToMatchFolderStructure.NeedsSelection = false;
            this.rpRenameNamespaceToMatchFolderStructure.ParentMenu = null;
            this.rpRenameNamespaceToMatchFolderStructure.ProviderName = "Rename Namespace to Match Folder Structure";
            this.rpRenameNamespaceToMatchFolderStructure.Register = true;
            this.rpRenameNamespaceToMatchFolderStructure.RequiresSubMenuChoice = false;
            this.rpRenameNamespaceToMatchFolderStructure.SupportsAsyncMode = false;
            this.rpRenameNamespaceToMatchFolderStructure.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpRenameNamespaceToMatchFolderStructure_CheckAvailability);
            this.rpRenameNamespaceToMatchFolderStructure.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpRenameNamespaceToMatchFolderStructure_Apply);
            this.rpRenameNamespaceToMatchFolderStructure.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpRenameNamespaceToMatchFolderStructure_PreparePreview);
            // 
            // cipNamespaceNameDoesNotCorrespondToFolderStructure
            // 
            this.cipNamespaceNameDoesNotCorrespondToFolderStructure.DefaultIssueType = DevExpress.CodeRush.Core.CodeIssueType.Hint;
            this.cipNamespaceNameDoesNotCorrespondToFolderStructure.DefaultMetricType = DevExpress.CodeRush.Core.MetricType.Information;
            this.cipNamespaceNameDoesNotCorrespondToFolderStructure.DefaultMetricWeight = 20D;
            this.cipNamespaceNameDoesNotCorrespondToFolderStructure.Description = resources.GetString("cipNamespaceNameDoesNotCorrespondToFolderStructure.Description");
            this.cipNamespaceNameDoesNotCorrespondToFolderStructure.ProviderName = "Namespace name does not correspond to folder structure";
            this.cipNamespaceNameDoesNotCorrespondToFolderStructure.Register = true;
            this.cipNamespaceNameDoesNotCorrespondToFolderStructure.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.cipNamespaceNameDoesNotCorrespondToFolderStructure_LanguageSupported);
            this.cipNamespaceNameDoesNotCorrespondToFolderStructure.CheckCodeIssues += new DevExpress.CodeRush.Core.CheckCodeIssuesEventHandler(this.cipNamespaceNameDoesNotCorrespondToFolderStructure_CheckCodeIssues);
            // 
            // RenameNamespaceToMatchFolderStructurePlugIn
            // 
            this.AfterClosingSolution += RenameNamespaceToMatchFolderStructurePlugIn_AfterClosingSolution;
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpRenameNamespaceToMatchFolderStructure)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cipNamespaceNameDoesNotCorrespondToFolderStructure)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion
        private IssueProvider cipNamespaceNameDoesNotCorrespondToFolderStructure;

        /// <summary>
        /// Starts false, becomes true on SolutionParsed and goes back to false after a solution
        /// closes; CheckAvailability reads it.
        /// </summary>
        private bool _CanStartRefactoring;

        #region Helpers
        /// <summary>
        /// Accepts only an empty selection with the caret inside the namespace name, for example
        /// the caret on "Bar" in "namespace Foo.Bar".
        /// </summary>
        private bool IsValidSelection(Namespace namespaceElement, DevExpress.CodeRush.Core.TextViewSelection selection, SourcePoint caret)
        {
            if (namespaceElement == null || selection == null)
                return false;
            if (selection.Exists)
                return false;
            return namespaceElement.NameRange.Contains(caret);
        }
        private bool IsAvailable(CheckAvailabilityEventArgs ea)
        {
            if (ea == null)
                return false;
            Namespace namespaceElement = ea.Element as Namespace;
            if (namespaceElement == null)
                return false;
            if (!IsValidSelection(namespaceElement, ea.TextView.Selection, ea.Caret))
                return false;
            // The final decision comes from the searcher, given the namespace together with its
            // file node.
            return NamespaceNameDoesNotCorrespondToFolderStructureSearcher.IsAvailable(namespaceElement, namespaceElement.FileNode);
        }
        /// <summary>
        /// Returns the nearest enclosing namespace; for a type declared directly in a file it
        /// returns the SourceFile, and for a null type or any other parent it returns null.
        /// </summary>
        private LanguageElement GetParentNamespaceOrFile(TypeDeclaration type)
        {
            LanguageElement language = null;
            if (type == null)
                return language;
            language = type.GetParentNamespace();
            if (language == null)
                language = type.Parent as SourceFile;
            return language;
        }
        private void ApplyRefactoring(TextDocument document, Namespace namespaceElement)
        {
            if (document == null || namespaceElement == null)
                return;
            // Computes the target name the same way the preview does.
            string actualNamespaceName = NamespaceNameDoesNotCorrespondToFolderStructureSearcher.GetNamespaceNameFromFolderStructure(namespaceElement, namespaceElement.FileNode, false);
            // Get types in namespace
            List<TypeDeclaration> typesList = new List<TypeDeclaration>();
            foreach (IElement type in namespaceElement.AllTypes)
            {
                // Only top-level types are collected, because nested types sit inside a
                // declaration that is already in the list.
                if(type.IsNestedType)
                    continue;

                // AllTypes yields IElement, so entries that are not TypeDeclaration instances are
                // dropped.
                TypeDeclaration declaration = type as TypeDeclaration;
                if (declaration != null)
                    typesList.Add(declaration);
            }
            // Move types
            Helper.MoveToNamespace(document, typesList, namespaceElement, actualNamespaceName, rpRenameNamespaceToMatchFolderStructure.DisplayName, false);
        }
        
        #endregion
        #region Refactorings
        #region rpRenameNamespaceToMatchFolderStructure
        private void rpRenameNamespaceToMatchFolderStructure_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            // Before the solution is parsed, it returns without setting Available.
            if(!_CanStartRefactoring)
                return;

            ea.Available = IsAvailable(ea);
        }
        private void rpRenameNamespaceToMatchFolderStructure_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            // A non-namespace element becomes null, and ApplyRefactoring then returns without
            // editing.
            Namespace namespaceElement = ea.Element as Namespace;
            // Apply 
            ApplyRefactoring(ea.TextDocument, namespaceElement);
        }
        #endregion
        #endregion
        private void EventNexus_SolutionParsed(object sender, EventArgs e)
        {
            _CanStartRefactoring = true;
        }

        private void RenameNamespaceToMatchFolderStructurePlugIn_AfterClosingSolution()
        {
            _CanStartRefactoring = false;
        }

        private void rpRenameNamespaceToMatchFolderStructure_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            var element = ea.Element as Namespace;
            if(element == null)
                return;

            string actualNamespaceName = NamespaceNameDoesNotCorrespondToFolderStructureSearcher.GetNamespaceNameFromFolderStructure(element, element.FileNode, false);
            // Works on a copy of the name's range, so the preview marks do not use the element's
            // own range object.
            SourceRange range = element.NameRange.Clone();
            ea.AddStrikethrough(range);
            // The strikethrough is always added, but the replacement text is shown only when a
            // folder-derived name exists.
            if(!string.IsNullOrEmpty(actualNamespaceName))
                ea.AddCodePreview(range.Top, actualNamespaceName);
        }

        private void cipNamespaceNameDoesNotCorrespondToFolderStructure_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            // Only the "CSharp" and "Basic" language IDs are handled; every other language is left
            // unclaimed.
            ea.Handled = ea.LanguageID == "CSharp" ||
                ea.LanguageID == "Basic";
        }

        private void cipNamespaceNameDoesNotCorrespondToFolderStructure_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            // A new searcher is created for every issue check.
            NamespaceNameDoesNotCorrespondToFolderStructureSearcher searcher = new NamespaceNameDoesNotCorrespondToFolderStructureSearcher();
            searcher.CheckCodeIssues(ea);
        }
    }
}
