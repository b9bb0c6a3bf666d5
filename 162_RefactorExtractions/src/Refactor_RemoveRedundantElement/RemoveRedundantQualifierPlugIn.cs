/*
 * Provides two refactorings that delete a redundant 'this'/'base' qualifier ('Me'/'MyBase' in
 * Basic): one for the qualifier under the caret and one for every such qualifier in the file. Both
 * are offered only when the CodeRush content provider "Remove Redundant This Qualifier" or "Remove
 * Redundant Base Qualifier" reports the element as available. The file-wide refactoring keeps
 * state across calls. CheckAvailability records which provider name matched, PreparePreview
 * computes and caches the change set, and Apply reuses or builds that set, applies it, then clears
 * both fields. Apply does nothing unless CheckAvailability has stored a provider name first.
 */
using System.Collections.Generic;
using DevExpress.Refactor.Core;
using System.ComponentModel;
using System.Linq;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DocumentElement = DevExpress.CodeRush.StructuralParser.LanguageElement;

namespace Refactor_RemoveRedundantElement
{
    public partial class RemoveRedundantQualifierPlugIn : StandardPlugIn
    {
        /// <summary>
        /// SetHintText picks one of these four strings by language and by single or all; the C#
        /// single and all texts are also the providers' fixed descriptions.
        /// </summary>
        const string DescriptionCS = "Removes redundant 'this' or 'base' qualifier.";
        const string DescriptionVB = "Removes redundant 'Me' or 'MyBase' qualifier.";
        const string DescriptionAllCS = "Removes redundant 'this' or 'base' qualifiers in this file.";
        const string DescriptionAllVB = "Removes redundant 'Me' or 'MyBase' qualifiers in this file.";
        /// <summary>
        /// Written by rpRemoveQualifierAll_CheckAvailability and read by GetChanges and
        /// rpRemoveQualifierAll_Apply; set to null after each Apply.
        /// </summary>
        string providerName;
        /// <summary>
        /// Change set cached by the file-wide preview so Apply can apply the same edits, and set to
        /// null after each Apply.
        /// </summary>
        FileChangeCollection changes;
        private IContainer components;
        private DevExpress.Refactor.Core.RefactoringProvider rpRemoveQualifier;
        private DevExpress.Refactor.Core.RefactoringProvider rpRemoveQualifierAll;

        public RemoveRedundantQualifierPlugIn()
        {
            InitializeComponent();
            // Both providers claim the same four issue names, so either can be offered for those
            // issues.
            rpRemoveQualifier.SolvedIssues.Add("Redundant this qualifier");
            rpRemoveQualifier.SolvedIssues.Add("Redundant base qualifier");
            rpRemoveQualifier.SolvedIssues.Add("Redundant use of 'this' qualifier in the global context");
            rpRemoveQualifier.SolvedIssues.Add("Redundant Me qualifier");
            rpRemoveQualifierAll.SolvedIssues.Add("Redundant this qualifier");
            rpRemoveQualifierAll.SolvedIssues.Add("Redundant base qualifier");
            rpRemoveQualifierAll.SolvedIssues.Add("Redundant use of 'this' qualifier in the global context");
            rpRemoveQualifierAll.SolvedIssues.Add("Redundant Me qualifier");
        }

        protected override void Dispose(bool disposing)
        {
            // Both providers were constructed with this container, so disposing it disposes them
            // too.
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            rpRemoveQualifier = new DevExpress.Refactor.Core.RefactoringProvider(components);
            rpRemoveQualifierAll = new DevExpress.Refactor.Core.RefactoringProvider(components);
            ((ISupportInitialize)(rpRemoveQualifier)).BeginInit();
            ((ISupportInitialize)(rpRemoveQualifierAll)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();
            rpRemoveQualifier.ActionHintText = "Remove Qualifier";
            rpRemoveQualifier.AutoActivate = true;
            rpRemoveQualifier.AutoUndo = true;
            rpRemoveQualifier.Description = DescriptionCS;
            rpRemoveQualifier.ProviderName = "Remove Redundant Qualifier";
            rpRemoveQualifier.Register = true;
            rpRemoveQualifier.SupportsAsyncMode = false;
            rpRemoveQualifier.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(rpRemoveQualifier_Apply);
            rpRemoveQualifier.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(rpRemoveQualifier_CheckAvailability);
            rpRemoveQualifier.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(rpRemoveQualifier_PreparePreview);
            rpRemoveQualifierAll.ActionHintText = "Remove Qualifier (remove all)";
            rpRemoveQualifierAll.AutoActivate = true;
            rpRemoveQualifierAll.AutoUndo = true;
            rpRemoveQualifierAll.Description = DescriptionAllCS;
            rpRemoveQualifierAll.ProviderName = "Remove Redundant Qualifier (All)";
            rpRemoveQualifierAll.Register = true;
            rpRemoveQualifierAll.SupportsAsyncMode = false;
            rpRemoveQualifierAll.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(rpRemoveQualifierAll_Apply);
            rpRemoveQualifierAll.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(rpRemoveQualifierAll_CheckAvailability);
            rpRemoveQualifierAll.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(rpRemoveQualifierAll_PreparePreview);
            ((ISupportInitialize)(rpRemoveQualifier)).EndInit();
            ((ISupportInitialize)(rpRemoveQualifierAll)).EndInit();
            ((ISupportInitialize)(this)).EndInit();
        }

        #region InitializePlugIn/FinalizePlugIn
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion

        /// <summary>
        /// The range runs from the start of the qualifier to the start of its parent's name, so it
        /// covers the qualifier plus whatever lies between, such as the dot. For "this.Value"
        /// deleting it leaves "Value". Each failure path returns SourceRange.Empty.
        /// </summary>
        private SourceRange GetQualifierRange(IElement elem)
        {
            LanguageElement le = LanguageElementRestorer.ConvertToLanguageElement(elem);
            if (le == null)
                return SourceRange.Empty;

            Expression qualifier = GetActiveQualifier(le);
            if (qualifier == null)
                return SourceRange.Empty;

            if (qualifier.Parent == null)
                return SourceRange.Empty;

            // The parent is cast to LanguageElement here to reach its NameRange.
            return new SourceRange(qualifier.Range.Start, ((DocumentElement)qualifier.Parent).NameRange.Start);
        }

        /// <summary>
        /// 'This' is tested before 'Base', so the first one available wins, and null means neither
        /// applies.
        /// </summary>
        private string GetAvailableContentProviderName(IElement element)
        {
            if (CodeRush.Content.IsAvailable("Remove Redundant This Qualifier", element))
                return "Remove Redundant This Qualifier";
            if (CodeRush.Content.IsAvailable("Remove Redundant Base Qualifier", element))
                return "Remove Redundant Base Qualifier";
            return null;
        }

        bool IsValidElement(CheckContentAvailabilityEventArgs ea)
        {
            Expression qualifier = GetActiveQualifier(ea.Element);
            // With a selection, it must match the qualifier's range exactly; with no selection,
            // finding a qualifier is enough.
            if (qualifier == null || (ea.SelectionExists && (ea.SelectionRange != qualifier.Range)))
                return false;
            return true;
        }

        void rpRemoveQualifier_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            // Set false first so every early return leaves the refactoring hidden.
            ea.Available = false;
            if (string.IsNullOrEmpty(GetAvailableContentProviderName(ea.Element)))
                return;
            if (!IsValidElement(ea))
                return;
            SetHintText(ea);
            ea.Available = true;
        }

        private void SetHintText(CheckContentAvailabilityEventArgs ea, bool removeAll = false)
        {
            string language = ea.ActiveLanguage;
            // Basic languages get the 'Me'/'MyBase' wording, and every other language gets the
            // 'this'/'base' wording.
            if (CodeRush.Language.IsBasicLanguage(language))
            {
                ea.HintText = removeAll ? DescriptionAllVB : DescriptionVB;
                return;
            }
            ea.HintText = removeAll ? DescriptionAllCS : DescriptionCS;
        }

        void rpRemoveQualifier_Apply(object sender, ApplyContentEventArgs ea)
        {
            ea.TextDocument.DeleteText(GetQualifierRange(ea.Element));
        }

        void rpRemoveQualifier_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            SourceRange qualifierRange = GetQualifierRange(ea.Element);
            ea.AddStrikethrough(qualifierRange);
        }

        /// <summary>
        /// Any provider name other than the 'This' one selects base reference expressions. The
        /// result is a lazy query that filters each element by the content service's availability
        /// for that provider.
        /// </summary>
        IEnumerable<IElement> GetAvailableElements(string providerName, IElement scope)
        {
            var elementType = providerName == "Remove Redundant This Qualifier" ? typeof(IThisReferenceExpression) : typeof(IBaseReferenceExpression);
            return scope
                .GetElementEnumerator(new ElementTypeFilter(elementType))
                .Where(x => ParserServices.ContentService.IsAvailable(providerName, null, x));
        }

        /// <summary>
        /// Builds one FileChange per qualifying element, replacing its qualifier range with empty
        /// text. The result is never null but may be empty. It relies on providerName having been
        /// set by CheckAvailability.
        /// </summary>
        FileChangeCollection GetChanges(RefactoringEventArgs ea)
        {
            string path = ea.TextDocument.FullName;
            var list = GetAvailableElements(providerName, ea.TextDocument.FileNode);
            var ranges = list.Select(x => GetQualifierRange(x));
            var changes = ranges.Select(x => new FileChange(path, x, string.Empty));
            var result = new FileChangeCollection();
            foreach (FileChange change in changes)
                result.Add(change);
            return result;
        }

        void rpRemoveQualifierAll_Apply(object sender, ApplyContentEventArgs ea)
        {
            // Without a provider name recorded by CheckAvailability there is nothing to compute.
            if (string.IsNullOrEmpty(providerName))
                return;
            try
            {
                // Reuses the set computed during preview when one exists, otherwise scans the file
                // now.
                if (changes == null)
                    changes = GetChanges(ea);
                if (changes == null)
                    return;
                CodeRush.File.ApplyChanges(changes);
            }
            finally
            {
                // Cleared in finally so a later invocation starts fresh even if ApplyChanges
                // throws.
                providerName = null;
                changes = null;
            }
        }

        void rpRemoveQualifierAll_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            // Stored in the field so the following Apply applies exactly what was previewed.
            changes = GetChanges(ea);
            if (changes == null || changes.Count == 0)
                return;

            ea.AddPreviewForChanges(changes);
        }

        void rpRemoveQualifierAll_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            ea.Available = false;
            // Kept in the field for the later PreparePreview and Apply calls.
            providerName = GetAvailableContentProviderName(ea.Element);
            if (string.IsNullOrEmpty(providerName))
                return;
            if (!IsValidElement(ea))
                return;
            IElement scope = ea.TextDocument.FileNode;
            int counter = 0;
            // The predicate turns true only on the second element, so Any stops there and reports
            // at least two matches. With one redundant qualifier in the file, counter reaches 1,
            // Any returns false and the file-wide refactoring stays hidden.
            bool any = GetAvailableElements(providerName, scope).Any(x => ++counter > 1);
            if (any)
            {
                ea.Available = true;
                SetHintText(ea, true);
            }
        }
    }
}
