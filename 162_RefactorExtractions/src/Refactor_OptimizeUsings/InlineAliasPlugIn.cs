/*
 * Offers a CodeRush refactoring that replaces each use of a using-alias in the current file with
 * the name it aliases and then deletes the alias directive. InitializeComponent sets up one
 * RefactoringProvider and hooks its availability, apply and preview events to the handlers below.
 * Both the availability check and the apply step find the enclosing NamespaceReference and search
 * its file for references to what its first detail resolves to. The resolver and searcher are
 * built lazily and cached in fields, and the availability handler clears them before each check.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
namespace Refactor_OptimizeUsings {
    public class InlineAliasPlugIn : StandardPlugIn {
        // ZenmeRix-generated code...
        #region InitializePlugIn
        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }
        #endregion
        #region FinalizePlugIn
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }
        #endregion
        #region ZenmeRix-generated code
        #region InitializeComponent
        RefactoringProvider rpInlineAlias;
        private IContainer components;
        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            this.rpInlineAlias = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpInlineAlias)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpInlineAlias
            // 
            this.rpInlineAlias.ActionHintText = "$Inline Alias";
            this.rpInlineAlias.AutoActivate = true;
            this.rpInlineAlias.AutoUndo = true;
            this.rpInlineAlias.Description = "$Replaces all references to a type or namespace alias with the full name that i" +
    "t aliases.";
            this.rpInlineAlias.ProviderName = "Inline Alias";
            this.rpInlineAlias.Register = true;
            this.rpInlineAlias.SupportsAsyncMode = true;
            this.rpInlineAlias.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpInlineAlias_Apply);
            this.rpInlineAlias.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpInlineAlias_CheckAvailability);
            this.rpInlineAlias.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpInlineAlias_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.rpInlineAlias)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion
        #endregion

        public InlineAliasPlugIn() {
            InitializeComponent(); // Visual Studio component support

            // Runs after InitializeComponent so the localized name and description replace the
            // literal text set there.
            LoadUserInterfaceText();
        }
        public void LoadUserInterfaceText() {
            rpInlineAlias.DisplayName = DevExpress.Refactor.Core.UI.InlineAlias.Name;
            rpInlineAlias.Description = DevExpress.Refactor.Core.UI.InlineAlias.Description;
            rpInlineAlias.ActionHintText = DevExpress.Refactor.Core.UI.InlineAlias.Name;
        }
        /// <summary>
        /// True only when nothing is selected and the caret lies between the start of the alias
        /// name and the end of the aliased name, so in "using X = A.B;" any caret position from X
        /// through B counts.
        /// </summary>
        private bool IsValidSelection(bool selectionExists, SourcePoint caretPos, NamespaceReference active) {
            if ((active == null) || selectionExists) {
                return false;
            }
            SourceRange nameRange = new SourceRange(active.AliasNameRange.Start, active.NameRange.End);
            return nameRange.Contains(caretPos);
        }
        /// <summary>
        /// The checks run in order: a NamespaceReference must exist, be an alias, pass the caret
        /// test, and have at least one reference in the file; failing any one hides the
        /// refactoring.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
            NamespaceReference target = GetNamespaceReference(ea.Element);
            if (target == null) {
                return RefactoringAvailability.NotAvailable;
            }
            if (!target.IsAlias) {
                return RefactoringAvailability.NotAvailable;
            }
            if (!IsValidSelection(ea.SelectionExists, ea.Caret, target)) {
                return RefactoringAvailability.NotAvailable;
            }
            IElementCollection references = FindReferences(target.FirstDetail);
            if ((references == null) || (references.Count == 0)) {
                return RefactoringAvailability.NotAvailable;
            }
            return RefactoringAvailability.Available;
        }
        /// <summary>
        /// Returns an empty collection unless the detail is an ElementReferenceExpression. The
        /// search root is the element's file node, so references in other files are not found.
        /// </summary>
        private IElementCollection FindReferences(LanguageElement active) {
            if (!(active is ElementReferenceExpression)) {
                return IElementCollection.Empty;
            }
            IElement declaration = Resolver.FindFirstElementDeclaration(active);
            LanguageElement root = active.FileNode;
            return Searcher.FindLiteReferences(root, declaration);
        }
        /// <summary>
        /// Uses the element itself if it is a NamespaceReference, otherwise its nearest
        /// NamespaceReference ancestor, or null when there is none.
        /// </summary>
        NamespaceReference GetNamespaceReference(LanguageElement element) {
            if (element == null) {
                return null;
            }
            NamespaceReference result = element as NamespaceReference;
            if (result == null) {
                result = element.GetParent(LanguageElementType.NamespaceReference) as NamespaceReference;
            }
            return result;

        }
        private void RemoveAlias(TextDocument document, NamespaceReference active) {
            if ((document == null) || (active == null)) {
                return;
            }
            SourceRange range = active.GetCutRange();

            document.DeleteText(range);
        }
        /// <summary>
        /// Every reference that converts to a language element has its range replaced by the
        /// aliased name. References that do not convert are skipped.
        /// </summary>
        private void InlineAlias(TextDocument document, NamespaceReference active, IElementCollection references) {
            if ((document == null) || (active == null) || (references == null)) {
                return;
            }
            FileChangeCollection changes = new FileChangeCollection();
            foreach (IElement reference in references) {
                LanguageElement le = reference.ToLanguageElement();
                if (le != null) {
                    FileChange fc = new FileChange(document.FileNode.Name, le.Range, active.Name);
                    changes.Add(fc);
                }
            }
            // The reference edits are applied before the alias directive is cut, while the ranges
            // taken from the parsed tree still match the text.
            CodeRush.File.ApplyChanges(changes);
            RemoveAlias(document, active);
        }
        /// <summary>
        /// A null document or element is logged with a stack trace and nothing is changed.
        /// </summary>
        void ApplyRefactoring(TextDocument document, LanguageElement active) {
            if (document == null) {
                DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }
            if (active == null) {
                DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active element is null.");
                return;
            }
            NamespaceReference target = GetNamespaceReference(active);
            IElementCollection references = FindReferences(target.FirstDetail);
            InlineAlias(document, target, references);
        }
        // Performance-enhancing fields
        SourceTreeResolver _Resolver;
        ReferenceSearcher _Searcher;
        /// <summary>
        /// Dropping the cached instances makes the next Resolver or Searcher access build a new
        /// one.
        /// </summary>
        void InitializeFields() {
            _Searcher = null;
            _Resolver = null;
        }
        /// <summary>
        /// Created on first use with alias resolution turned on, so the alias's referenced element
        /// can be resolved to its declaration.
        /// </summary>
        SourceTreeResolver Resolver {
            get {
                if (_Resolver == null) {
                    _Resolver = new SourceTreeResolver();
                    _Resolver.Options.ResolveAliases = true;
                }
                return _Resolver;
            }
        }
        ReferenceSearcher Searcher {
            get {
                if (_Searcher == null) {
                    _Searcher = new ReferenceSearcher();
                }
                return _Searcher;
            }
        }
        private void rpInlineAlias_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
            InitializeFields(); // For performance
            ea.Availability = GetAvailability(ea);
        }
        private void rpInlineAlias_Apply(object sender, ApplyRefactoringEventArgs ea) {
            ApplyRefactoring(ea.TextDocument, ea.Element);
        }
        /// <summary>
        /// The preview puts an arrow at the end of the aliased name, strikes out the directive text
        /// before that name, and highlights the name itself.
        /// </summary>
        private void rpInlineAlias_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            NamespaceReference target = GetNamespaceReference(ea.Element);
            if (target == null) {
                return;
            }
            SourceRange declRange = target.Range.Clone();
            SourceRange nameRange = target.NameRange.Clone();
            ea.AddArrow90(nameRange.End);
            ea.AddStrikethrough(new SourceRange(declRange.Start, nameRange.Start));
            ea.AddBrushStrokeHighlighter(nameRange);
        }
    }
}
