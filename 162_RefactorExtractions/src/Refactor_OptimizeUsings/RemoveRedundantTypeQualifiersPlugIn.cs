/*
 * Offers two refactorings that strip redundant qualifiers from type references: one bounded by a
 * user-chosen scope option, and one that covers the whole enclosing namespace or file.
 * Availability checks, previews and applies all go through GetQualifierRanges. It scans a scope
 * with RedundantTypeQualifierHelper and stores the namespace and source reference names in fields
 * that later steps read. Applying builds a CodeReplacer that rewrites each range to an alias
 * prefix or to empty text. It then runs the changes at once or starts an interactive review, and
 * afterwards may declare the namespace and clears per-operation state.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.Refactor.Core;
using static DevExpress.Refactor.Core.UI;

namespace Refactor_OptimizeUsings
{
    public class RemoveRedundantTypeQualifiersPlugIn : StandardPlugIn
    {
        // ZenmeRix-generated code...
        #region InitializePlugIn

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        #endregion
        #region FinalizePlugIn
        #region FinalizePlugIn
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion

        #endregion

        #region Component Designer generated code

        private IContainer components = null;
        private RefactoringProvider rpRemoveTypeQualifier;
        private RefactoringProvider rpRemoveTypeQualifierRemoveAll;

        StringCollection _ReferencesCollection;
        /// <summary>
        /// Lazily created by the Resolver property and dropped by ClearFields.
        /// </summary>
        SourceTreeResolver _Resolver;
        /// <summary>
        /// Holds the active document from the first TextDocument read; InitializeFields resets it
        /// before each availability check so a new check picks up the current document.
        /// </summary>
        TextDocument _TextDocument;
        CodeReplacer _CodeReplacer;

        /// <summary>
        /// Loaded on first access to Options and reloaded when this plug-in's options page changes.
        /// </summary>
        RemoveRedundantTypeOptions _Options;

        /// <summary>
        /// Written by every GetQualifierRanges call; read by ShouldDeclareReference,
        /// GetAvailability, GetTypeQualifierChangeText, AmbiguityValidated and
        /// DeclareNamespaceReference, so a range scan must precede them.
        /// </summary>
        string _NamespaceReferenceFullName;
        /// <summary>
        /// Compared with an existing alias name so a qualifier that already is the alias is left
        /// alone.
        /// </summary>
        string _SourceReferenceFullName;
        /// <summary>
        /// Set by GetTypeQualifierChangeText: true when no alias reference exists, which makes
        /// DeclareNamespaceReference add the namespace after the edits.
        /// </summary>
        bool _ShouldDeclareReference;

        private InteractiveChangeRepresentor crRemoveTypeQualifier;
        
        #endregion

        /// <summary>
        /// InitializeComponent must run first because LoadUserInterfaceText writes onto the
        /// providers it creates.
        /// </summary>
        public RemoveRedundantTypeQualifiersPlugIn()
        {
            InitializeComponent();
            LoadUserInterfaceText();
        }

        private void LoadUserInterfaceText()
        {
            // Replaces the placeholder texts set in InitializeComponent with those from UI.
            rpRemoveTypeQualifier.Description = RemoveTypeQualifier.Description;
            rpRemoveTypeQualifier.DisplayName = RemoveTypeQualifier.Name;
            rpRemoveTypeQualifier.ActionHintText = RemoveTypeQualifier.ActionHintText;
            rpRemoveTypeQualifierRemoveAll.Description = RemoveTypeQualifierRemoveAll.Description;
            rpRemoveTypeQualifierRemoveAll.DisplayName = RemoveTypeQualifierRemoveAll.Name;
            rpRemoveTypeQualifierRemoveAll.ActionHintText = RemoveTypeQualifierRemoveAll.ActionHintText;

            // Both providers list the same two issue names, so either can resolve those code
            // issues.
            rpRemoveTypeQualifier.SolvedIssues.Add("Redundant type qualifier");
            rpRemoveTypeQualifier.SolvedIssues.Add("Can remove type qualifier");
            rpRemoveTypeQualifierRemoveAll.SolvedIssues.Add("Redundant type qualifier");
            rpRemoveTypeQualifierRemoveAll.SolvedIssues.Add("Can remove type qualifier");
        }
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.rpRemoveTypeQualifier = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.crRemoveTypeQualifier = new DevExpress.Refactor.Core.InteractiveChangeRepresentor();
            this.rpRemoveTypeQualifierRemoveAll = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpRemoveTypeQualifier)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.crRemoveTypeQualifier)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpRemoveTypeQualifierRemoveAll)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpRemoveTypeQualifier
            // 
            this.rpRemoveTypeQualifier.ActionHintText = "$Remove Qualifier";
            this.rpRemoveTypeQualifier.AutoActivate = true;
            this.rpRemoveTypeQualifier.AutoUndo = true;
            this.rpRemoveTypeQualifier.Description = "$Removes redundant type qualifier";
            this.rpRemoveTypeQualifier.ProviderName = "Remove Type Qualifier";
            this.rpRemoveTypeQualifier.Register = true;
            this.rpRemoveTypeQualifier.SupportsAsyncMode = true;
            this.rpRemoveTypeQualifier.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpRemoveTypeQualifier_Apply);
            this.rpRemoveTypeQualifier.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpRemoveTypeQualifier_CheckAvailability);
            this.rpRemoveTypeQualifier.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpRemoveTypeQualifier_PreparePreview);
            // 
            // crRemoveTypeQualifier
            // 
            this.crRemoveTypeQualifier.IsPaused = false;
            this.crRemoveTypeQualifier.LeaveMarkers = false;
            this.crRemoveTypeQualifier.PrepareForStart += new DevExpress.CodeRush.PlugInCore.ChangeRepresentorPrepareEventHandler(this.crRemoveTypeQualifier_PrepareForStart);
            this.crRemoveTypeQualifier.Stopped += new System.EventHandler(this.crRemoveTypeQualifier_Stopped);
            // 
            // rpRemoveTypeQualifierRemoveAll
            // 
            this.rpRemoveTypeQualifierRemoveAll.ActionHintText = "$Remove Qualifier";
            this.rpRemoveTypeQualifierRemoveAll.AutoActivate = true;
            this.rpRemoveTypeQualifierRemoveAll.AutoUndo = true;
            this.rpRemoveTypeQualifierRemoveAll.Description = "$Removes redundant type qualifier";
            this.rpRemoveTypeQualifierRemoveAll.ProviderName = "Remove Type Qualifier (remove all)";
            this.rpRemoveTypeQualifierRemoveAll.Register = true;
            this.rpRemoveTypeQualifierRemoveAll.SupportsAsyncMode = true;
            this.rpRemoveTypeQualifierRemoveAll.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpRemoveTypeQualifierRemoveAll_Apply);
            this.rpRemoveTypeQualifierRemoveAll.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpRemoveTypeQualifierRemoveAll_CheckAvailability);
            this.rpRemoveTypeQualifierRemoveAll.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpRemoveTypeQualifierRemoveAll_PreparePreview);
            // 
            // RemoveTypeQualifierPlugIn
            // 
            this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.RemoveTypeQualifierPlugIn_OptionsChanged);
            ((System.ComponentModel.ISupportInitialize)(this.rpRemoveTypeQualifier)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.crRemoveTypeQualifier)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpRemoveTypeQualifierRemoveAll)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        #region Private Methods

        /// <summary>
        /// Any selection disables both refactorings; otherwise cached document state is reset
        /// before the scan.
        /// </summary>
        private RefactoringAvailability GetCommonAvailability(CheckAvailabilityEventArgs ea, bool removeAll)
        {
            if (ea.SelectionExists)
                return RefactoringAvailability.None;

            InitializeFields();

            SourceRange textViewRange = ea.TextViewRange;
            // Code-issue checks use an empty range so the scan is not limited to the visible text
            // view.
            if (ea.IsCodeIssuesCheck)
                textViewRange = SourceRange.Empty;

            return GetAvailability(ea.CodeActive, textViewRange, removeAll);
        }
        /// <summary>
        /// Returns false when no namespace was recorded, when an alias reference for it exists, or
        /// when the active namespace lies inside it. For example, active namespace "A.B.C" with
        /// reference "A.B" and operator "." starts with "A.B.", so no declaration is needed.
        /// </summary>
        private bool ShouldDeclareReference
        {
            get
            {
                if (string.IsNullOrEmpty(_NamespaceReferenceFullName))
                    return false;

                string belongsToNamespaceName = CodeRush.Source.ActiveNamespaceName;
                if (!CodeRush.StrUtil.IsNullOrEmpty(belongsToNamespaceName))
                {
                    if (belongsToNamespaceName.StartsWith(_NamespaceReferenceFullName + CodeRush.Language.TypeAccessOperator))
                        return false;
                }

                NamespaceReference reference = RedundantTypeQualifierHelper.FindAliasNamespaceReference(_NamespaceReferenceFullName);
                if (reference != null)
                    return false;

                return true;
            }
        }
        /// <summary>
        /// Runs the cheapest rejections first (null element, Razor view, XML doc comment), then the
        /// range scan, then the checks that depend on the names the scan stored.
        /// </summary>
        private RefactoringAvailability GetAvailability(LanguageElement element, SourceRange textViewRange, bool removeAll)
        {
            if (element == null)
                return RefactoringAvailability.None;

            if (CodeRush.Language.IsRazorView)
                return RefactoringAvailability.None;

            // If we are inside a XmlDocComment element, don't allow the quailifier
            // to be removed (or it will not be able to resolve the context).
            if (element.GetParent(LanguageElementType.XmlDocComment) != null)
                return RefactoringAvailability.None;

            // Setting onlyOne without resolving types keeps the check light, since one redundant
            // qualifier is enough to offer the refactoring.
            SourceRange[] result = GetQualifierRanges(element, textViewRange, removeAll, true, false);
            if (result == null || result.Length == 0)
                return RefactoringAvailability.None;

            NamespaceReference aliasReference = RedundantTypeQualifierHelper.FindAliasNamespaceReference(_NamespaceReferenceFullName);
            // When the qualifier text already equals the alias name, removing it would change
            // nothing, so nothing is offered.
            if (aliasReference != null && aliasReference.AliasName == _SourceReferenceFullName)
                return RefactoringAvailability.None;

            string languageId = CodeRush.Language.GetLanguageID(element);
            LanguageExtensionBase langClass = CodeRush.Language.GetLanguageExtension(languageId);
            // The file-wide ambiguity check runs only when a new namespace reference would be
            // added.
            if (ShouldDeclareReference)
                if (!AmbiguityValidated(element, !langClass.IsCaseSensitive))
                    return RefactoringAvailability.None;

            if (HasDeclaration(element))
                return RefactoringAvailability.None;

            return RefactoringAvailability.Available;
        }
        /// <summary>
        /// Detects a case where removing the qualifier would rebind the name to a member. It
        /// temporarily inserts an implicit variable initialized with the parent's name just before
        /// the enclosing statement, resolves that expression, then removes the variable. A non-type
        /// member, such as a field with the type's name, yields true, which blocks the refactoring.
        /// </summary>
        private bool HasDeclaration(LanguageElement element)
        {
            if (element.Parent.ElementType != LanguageElementType.TypeReferenceExpression)
                return false;

            ImplicitVariable dummyVariable = new ImplicitVariable("testasdfasdfasdfa", new ElementReferenceExpression(element.Parent.Name));
            LanguageElement parentStatement = element.GetParentStatementOrVariable();
            if (parentStatement == null)
                return false;

            int index = parentStatement.Index;

            // Inserting at the statement's own index puts the probe in the same scope; it is
            // removed right after resolving, before any return.
            parentStatement.Parent.InsertNode(index, dummyVariable);
            Expression dummyExpression = dummyVariable.Expression;

            IElementCollection declarations = new SourceTreeResolver().FindDeclarationForExpression(dummyExpression);

            parentStatement.Parent.RemoveNode(dummyVariable);

            if (declarations == null || declarations.Count < 1)
                return false;

            IElement declared = declarations[0];
            if (declared is IMemberElement && !(declared is ITypeElement))
                return true;

            return false;
        }
        /// <summary>
        /// Collects type references across the whole file with a filter keyed to the recorded
        /// namespace; an element with no file node counts as validated.
        /// </summary>
        private bool AmbiguityValidated(LanguageElement element, bool ignoreCase)
        {
            SourceFile file = element.FileNode;
            if (file == null)
                return true;

            TypeReferenceFilter filter = new TypeReferenceFilter(new SourceTreeResolver(), _NamespaceReferenceFullName);
            ElementCollector.Collect(file, filter);
            return filter.AmbiguityValidated;
        }
        /// <summary>
        /// Besides returning the ranges, which may be null or empty, this overwrites the two
        /// reference-name fields from the helper.
        /// </summary>
        private SourceRange[] GetQualifierRanges(LanguageElement active, SourceRange textViewRange, bool removeAll, bool onlyOne, bool resolveTypes)
        {
            LanguageElement scope = GetReferencesScope(active, removeAll);

            RedundantTypeQualifierHelper helper = new RedundantTypeQualifierHelper();
            SourceRange[] result = helper.GetRedundantQualifiers(scope, textViewRange, active as Expression, onlyOne, resolveTypes, false, true);

            _NamespaceReferenceFullName = helper.NamespaceReference;
            _SourceReferenceFullName = helper.SourceReference;

            return result;
        }
        /// <summary>
        /// With removeAll the scope is the parent namespace, or the file when there is none.
        /// Otherwise the RemoveTypeMethod option decides: OnlyCurrent takes the narrowest
        /// container, Scope takes the member or type, and every other value, Manual included, takes
        /// the namespace or file.
        /// </summary>
        private LanguageElement GetReferencesScope(LanguageElement active, bool removeAll)
        {
            LanguageElement scope = active;
            if (active == null)
                return scope;

            if (removeAll)
            {
                if (active.GetParentNamespace() != null)
                    return active.GetParentNamespace();

                else
                    return active.FileNode;
            }

            switch (Options.RemoveTypeMethod)
            {
                case RemoveTypeMethod.OnlyCurrent:
                    // The fallbacks run from narrowest to widest: statement or variable, parenting
                    // statement, parameter, code block.
                    scope = active.GetParentStatementOrVariable();
                    if (scope == null)
                        scope = active.GetParentParentingStatement();

                    if (scope == null)
                    {
                        Param referencingElement = active.GetParent(LanguageElementType.Param) as Param;
                        if (referencingElement != null)
                            scope = referencingElement;
                        else
                            scope = active.GetParentCodeBlock();
                    }

                    if (scope == null)
                    {
                        scope = active;
                        // As a last resort it climbs while the parent is an expression, so the
                        // scope becomes the outermost expression around the active element.
                        while (active.Parent is Expression)
                        {
                            scope = active.Parent;
                            active = scope;
                        }
                    }

                    break;

                case RemoveTypeMethod.Scope:
                    scope = active.GetParentMethodOrPropertyOrEvent();
                    if (scope == null)
                        scope = active.GetParentClassInterfaceStructOrModule();

                    break;

                default:
                    if (active.GetParentNamespace() != null)
                        return active.GetParentNamespace();

                    scope = active.FileNode;
                    break;
            }

            return scope;
        }
        /// <summary>
        /// Returns empty text when no alias reference exists, which deletes the qualifier and marks
        /// the namespace for declaration. With alias "Alias" and operator ".", each range becomes
        /// "Alias.". It returns empty when the source reference already is that alias.
        /// </summary>
        private string GetTypeQualifierChangeText()
        {
            _ShouldDeclareReference = true;
            string result = string.Empty;

            NamespaceReference reference = RedundantTypeQualifierHelper.FindAliasNamespaceReference(_NamespaceReferenceFullName);
            if (reference == null)
                return result;

            _ShouldDeclareReference = false;

            if (_SourceReferenceFullName == reference.AliasName)
                return string.Empty;

            return reference.AliasName + CodeRush.Language.TypeAccessOperator;
        }
        /// <summary>
        /// Source updates are bracketed by BeginUpdate and EndUpdate.
        /// </summary>
        private void RemoveQualifiers(CodeReplacer replacer, bool removeAll)
        {
            CodeRush.Source.BeginUpdate();

            // Only the scoped provider under the Manual option reviews changes one by one;
            // remove-all always applies directly.
            bool reviewFirst = Options.RemoveTypeMethod == RemoveTypeMethod.Manual && !removeAll;

            try
            {
                if (reviewFirst)
                {
                    // The early return still passes through finally, which ends the update but
                    // defers the namespace declaration to the Stopped handler.
                    crRemoveTypeQualifier.Start(replacer.ValidDocChangeElements);
                    return;
                }

                replacer.ExecuteAllChanges();
            }
            finally
            {
                if (!reviewFirst)
                    DeclareNamespaceReference();

                CodeRush.Source.EndUpdate();
            }
        }
        /// <summary>
        /// Repeats the nested-namespace test from ShouldDeclareReference, but is gated by the flag
        /// GetTypeQualifierChangeText set for this apply.
        /// </summary>
        private void DeclareNamespaceReference()
        {
            if (!_ShouldDeclareReference)
                return;

            string belongsToNamespaceName = CodeRush.Source.ActiveNamespaceName;
            if (!CodeRush.StrUtil.IsNullOrEmpty(belongsToNamespaceName))
            {
                if (belongsToNamespaceName.StartsWith(_NamespaceReferenceFullName + CodeRush.Language.TypeAccessOperator))
                    return;
            }

            CodeRush.Source.DeclareNamespaceReference(_NamespaceReferenceFullName);
        }
        private void ApplyRefactoring(LanguageElement element, SourceRange textViewRange, bool removeAll)
        {
            try
            {
                // Unlike the availability check, this collects every range and resolves types.
                SourceRange[] changeRanges = GetQualifierRanges(element, textViewRange, removeAll, false, true);
                CodeReplacer replacer = GetCodeReplacer(changeRanges);
                RemoveQualifiers(replacer, removeAll);
            }
            finally
            {
                // Clearing fields after each direct apply, or when a manual review stops, keeps the
                // namespace name from leaking into a later availability check or apply.
                if (Options.RemoveTypeMethod != RemoveTypeMethod.Manual || removeAll)
                    ClearFields();
            }
        }
        /// <summary>
        /// Builds one change element per range, all sharing one replacement text. An empty range
        /// array yields a replacer with no changes.
        /// </summary>
        private CodeReplacer GetCodeReplacer(SourceRange[] ranges)
        {
            CodeReplacer result = new CodeReplacer();
            // Computed once before the loop; the call also sets _ShouldDeclareReference for the
            // later declaration step.
            string replaceText = GetTypeQualifierChangeText();
            for (int i = 0; i < ranges.Length; i++)
            {
                DocChangeElement docElement = new DocChangeElement(TextDocument);
                SetTextChange change = new SetTextChange(docElement, ranges[i], replaceText);
                docElement.AddChange(change);
                result.AddChangeElement(docElement);
            }
            return result;
        }
        private SourceTreeResolver GetResolver()
        {
            // Caches elements loaded from assemblies between resolves.
            return new SourceTreeResolver(
                new SourceTreeResolverOptions { CacheElementsFromAssemblies = true },
                CodeRush.Language);
        }
        /// <summary>
        /// Unlike ClearFields, this keeps the resolver and the recorded namespace name.
        /// </summary>
        private void InitializeFields()
        {
            _TextDocument = null;
            _ReferencesCollection = null;
            _CodeReplacer = null;
        }
        /// <summary>
        /// Run after direct applies and when a review stops.
        /// </summary>
        private void ClearFields()
        {
            _Resolver = null;
            _TextDocument = null;
            _CodeReplacer = null;
            _NamespaceReferenceFullName = null;
        }
        private void LoadOptions()
        {
            _Options = OptRemoveRedundantType.LoadOptions();
        }
        #endregion

        #region Refactoring Provider Routines

        /// <summary>
        /// Each pair of provider handlers differs only in the removeAll flag passed to the shared
        /// routine.
        /// </summary>
        private void rpRemoveTypeQualifier_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            ea.Availability = GetCommonAvailability(ea, false);
        }
        private void rpRemoveTypeQualifier_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            ApplyRefactoring(ea.CodeActive, ea.TextViewRange, false);
        }
        private void rpRemoveTypeQualifierRemoveAll_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            ea.Availability = GetCommonAvailability(ea, true);
        }
        private void rpRemoveTypeQualifierRemoveAll_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            ApplyRefactoring(ea.CodeActive, ea.TextViewRange, true);
        }
        private void crRemoveTypeQualifier_PrepareForStart(object sender, out IDocChangeElementCollection docChanges)
        {
            docChanges = _CodeReplacer.ValidDocChangeElements;
        }
        /// <summary>
        /// Fires when an interactive review ends: it performs the namespace declaration deferred by
        /// RemoveQualifiers, then resets state.
        /// </summary>
        private void crRemoveTypeQualifier_Stopped(object sender, EventArgs e)
        {
            DeclareNamespaceReference();
            ClearFields();
        }
        #endregion

        #region Preview

        /// <summary>
        /// Strikes through each range the scan finds; if there are none, the preview is left empty.
        /// </summary>
        private void PreparePreview(PrepareContentPreviewEventArgs ea, bool removeAll)
        {
            SourceRange[] result = GetQualifierRanges(ea.CodeActive, ea.TextViewRange, removeAll, true, true);

            if (result == null || result.Length == 0)
                return;

            for (int i = 0; i < result.Length; i++)
                ea.AddStrikethrough(result[i]);
        }
        private void rpRemoveTypeQualifier_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            PreparePreview(ea, false);
        }

        private void rpRemoveTypeQualifierRemoveAll_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            PreparePreview(ea, true);
        }
        #endregion
        #region Property Methods
        /// <summary>
        /// Creates the resolver on first use and reuses it until ClearFields drops it.
        /// </summary>
        private SourceTreeResolver Resolver
        {
            get
            {
                if (_Resolver == null)
                    _Resolver = GetResolver();

                return _Resolver;
            }
        }
        private StringCollection ReferencesCollection
        {
            get
            {
                if (_ReferencesCollection == null)
                    _ReferencesCollection = new StringCollection();

                return _ReferencesCollection;
            }
        }
        public RemoveRedundantTypeOptions Options
        {
            get
            {
                if (_Options == null)
                    LoadOptions();

                return _Options;
            }
        }
        /// <summary>
        /// Takes the active document on first read within an operation.
        /// </summary>
        private TextDocument TextDocument
        {
            get
            {
                if (_TextDocument == null)
                    _TextDocument = CodeRush.Documents.ActiveTextDocument;

                return _TextDocument;
            }
        }
        #endregion
        /// <summary>
        /// Reloads options only when this plug-in's own page is among the changed pages.
        /// </summary>
        private void RemoveTypeQualifierPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
        {
            if (ea.OptionsPages.Contains(typeof(OptRemoveRedundantType)))
                LoadOptions();
        }
    }
}
