/*
 * Code refactoring that renames the namespace declaration at the caret to a name built from the
 * project's default namespace and the document's folder path. It also rewrites code across the
 * solution that depends on that namespace. RefactoringIsAvailable decides whether the action is
 * offered. ApplyRefactoring uses SymbolFinder to collect the directives, declarations and
 * references into a DocumentsContainers, then Visit applies them through CodeManager.
 * ProjectService and CodeManager are settable properties, and both are read during these calls.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.IO;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.FindSymbols;
using DevExpress.CodeAnalysis.Refactorings;
using DevExpress.CodeAnalysis.Refactorings.Actions;
using DevExpress.CodeAnalysis.Workspaces.Refactorings.RenameNamespaceToMatchFolderStructure;

namespace DevExpress.CodeAnalysis.Workspaces.Refactorings.RenameNamespaceToMatchFolderStructure
{

    [ExportCodeRefactoring]
    public class RenameNamespaceToMatchFolderStructureRefactoring : RefactoringAction
    {
        public RenameNamespaceToMatchFolderStructureRefactoring()
        {
        }

        /// <summary>
        /// Collection order: the namespace's own name, then the directives that reference the
        /// namespace symbol, then the declarations and references of each type inside it. Nothing
        /// is edited until Visit.
        /// </summary>
        protected override async Task<DevExpress.CodeAnalysis.Refactorings.RefactoringResult> ApplyRefactoring(RefactoringContext context)
        {
            var service = NamespaceToMatchFolderLanguageService.GetLanguageHelper(context);
            var namespaceDeclaration = await GetNamespace(context).ConfigureAwait(false);
            var declarationNode = await GetNamespaceName(context).ConfigureAwait(false);
            DocumentsContainers containers = new DocumentsContainers();
            // The name of the namespace under the caret is the first declaration node; it is
            // renamed to the declaration namespace name.
            containers.AddDeclarationNode(context.Document, declarationNode);
            IEnumerable<ReferencedSymbol> symbols = await SymbolFinder.FindReferencesAsync(context.Semantic?.GetDeclaredSymbol(namespaceDeclaration), context.Solution, context.CancellationToken).ConfigureAwait(false);
            foreach (var group in symbols)
                foreach (ReferenceLocation reference in group.Locations)
                {
                    // For each reference to the namespace, the helper looks up the directive that
                    // contains it; AddUsingOrImport drops null results.
                    var usingOrImport = await service.GetUsingsOrImports(reference).ConfigureAwait(false);
                    containers.AddUsingOrImport(reference.Document, usingOrImport);
                }
            // Each type declared inside the namespace contributes both its declaration sites and
            // its usages.
            var typeDeclarations = namespaceDeclaration.GetAllChildNodes(service.TypeDeclarationType);
            foreach (var declaration in typeDeclarations)
            {
                var declSym = context.Semantic?.GetDeclaredSymbol(declaration);
                if (declSym != null)
                {
                    IEnumerable<ReferencedSymbol> typeReferences = await SymbolFinder.FindReferencesAsync(declSym, context.Solution, context.CancellationToken).ConfigureAwait(false);
                    foreach (ReferencedSymbol typeReference in typeReferences)
                        if (typeReference.Definition is ITypeSymbol)
                        {
                            // Every source location of the type adds the namespace identifier at
                            // that location, so the namespace name is renamed in each file where
                            // the type is declared; locations without a document in the solution
                            // are skipped.
                            foreach (var loc in typeReference.Definition.Locations)
                            {
                                Document doc = context.Solution?.GetDocument(loc.SourceTree);
                                if (doc != null)
                                {
                                    var identifier = await service.GetNamespaceIdentifierReference(context.Solution, loc).ConfigureAwait(false);
                                    containers.AddDeclarationNode(doc, identifier);
                                }
                            }
                            foreach (ReferenceLocation reference in typeReference.Locations)
                                if (reference.CandidateReason != CandidateReason.Ambiguous)
                                {
                                    var node = await service.GetTypeReference(reference).ConfigureAwait(false);
                                    containers.AddReferenceNode(reference.Document, node);
                                }
                        }
                }
            }
            // References and declarations get separate target names because each starts from a
            // different default namespace; both are then extended by the folder path.
            var namespaceName = GetNamespaceToMatchFolderStructure(context, ProjectService);
            var declarationNamespaceName = GetDeclarationNamespaceToMatchFolderStructure(context, ProjectService);
            var result = await containers.Visit(context.Solution, namespaceName, declarationNamespaceName, CodeManager).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// Takes the token at the caret's start and returns its nearest ancestor-or-self whose type
        /// is exactly the helper's namespace type, or null when the caret is outside a namespace.
        /// The root is read again on every call.
        /// </summary>
        async Task<SyntaxNode> GetNamespace(RefactoringContext context)
        {
            var service = NamespaceToMatchFolderLanguageService.GetLanguageHelper(context);
            var root = await context.Document.GetSyntaxRootAsync(context.CancellationToken).ConfigureAwait(false);
            var node = root.FindToken(context.TextSpan.Start).Parent;
            return node.FirstAncestorOrSelf<SyntaxNode>(n => n.GetType() == service?.NamespaceType, true);
        }
        async Task<SyntaxNode> GetNamespaceName(RefactoringContext context)
        {
            var service = NamespaceToMatchFolderLanguageService.GetLanguageHelper(context);
            return service?.GetName(await GetNamespace(context).ConfigureAwait(false));
        }
        string GetDeclarationNamespaceToMatchFolderStructure(RefactoringContext context, IProjectOperationsService projectService)
        {
            var service = NamespaceToMatchFolderLanguageService.GetLanguageHelper(context);
            return GetNamespaceToMatchFolderStructureCore(context, service.GetDeclarationDefaultNamespace(context.Document.Project, projectService));
        }
        string GetNamespaceToMatchFolderStructure(RefactoringContext context, IProjectOperationsService projectService)
        {
            var service = NamespaceToMatchFolderLanguageService.GetLanguageHelper(context);
            return GetNamespaceToMatchFolderStructureCore(context, service.GetDefaultNamespace(context.Document.Project, projectService));
        }
        /// <summary>
        /// Appends the folders to the default namespace, adding a dot only when the builder is not
        /// empty, and then strips all whitespace. For example, default "App" with folders Views,
        /// Main gives "App.Views.Main", and an empty default gives "Views.Main".
        /// </summary>
        string GetNamespaceToMatchFolderStructureCore(RefactoringContext context, string defaultNamespace)
        {
            var sb = new System.Text.StringBuilder(defaultNamespace ?? string.Empty);
            var doc = context.Document;
            // Without a document, the default namespace is returned without whitespace trimming.
            if (doc == null)
                return sb.ToString();
            IEnumerable<string> folders = doc?.Folders;
            if (folders != null)
            {
                // For CPS projects, the folder sequence is reversed before it is used.
                if (ProjectService.IsCpsProject(doc.Project))
                    folders = folders.Reverse();
                if (doc.IsCodeBehind())
                {
                    string fileName = Path.GetFileNameWithoutExtension(doc.FilePath);
                    string lastFolderName = folders.LastOrDefault();
                    // For a code-behind file, a last folder with the same name as the file is
                    // dropped; Main.cs in Views/Main gives "App.Views".
                    if (fileName == lastFolderName)
                        folders = folders.Take(folders.Count() - 1);
                }
                foreach (var folder in folders)
                {
                    if (sb.Length != 0)
                        sb.Append(NamespaceToMatchFolderHelper.namespaceNameDelimiter);
                    sb.Append(folder);
                }
            }
            return NamespaceToMatchFolderHelper.Trim(sb.ToString());
        }
        /// <summary>
        /// The action is offered only when nothing is selected and the caret is on the name of a
        /// namespace that has no parent or nested namespace. The name, with whitespace removed,
        /// must also differ from the target declaration name, and no type in the namespace may be
        /// declared in more than one place.
        /// </summary>
        protected override async Task<bool> RefactoringIsAvailable(RefactoringContext context)
        {
            if (context.HasSelection)
                return false;
            var declaration = await GetNamespace(context).ConfigureAwait(false);
            var service = NamespaceToMatchFolderLanguageService.GetLanguageHelper(context);
            if (declaration == null || service.HasParentNamespace(declaration) || service.HasNestedNamespace(declaration))
                return false;
            var name = await GetNamespaceName(context).ConfigureAwait(false);
            if (name == null)
                return false;
            if (!name.Span.ContainsOrEnds(context.TextSpan.Start))
                return false;
            string nsName = NamespaceToMatchFolderHelper.Trim(name.ToString());
            string folderStructureName = GetDeclarationNamespaceToMatchFolderStructure(context, ProjectService);
            if (nsName == folderStructureName)
                return false;


            var namespaceDeclaration = await GetNamespace(context).ConfigureAwait(false);
            foreach (var typeDeclaration in namespaceDeclaration.GetAllChildNodes(service.TypeDeclarationType))
            {
                // A type with more than one declaration location, such as a partial type split
                // across files, turns the refactoring off.
                var declSym = context.Semantic.GetDeclaredSymbol(typeDeclaration) as ITypeSymbol;
                if (declSym != null)
                    if (declSym.Locations.Length > 1)
                        return false;
            }
            return true;
        }
        public override string Description { get { return "Renames the namespace so that it matches the folder structure."; } }
        public override string[] Languages { get { return new[] { LanguageNames.CSharp, LanguageNames.VisualBasic }; } }
        public override string Name { get { return "Rename Namespace to Match Folder Structure"; } }
        /// <summary>
        /// Changes are applied without showing a preview.
        /// </summary>
        public override bool ShowPreview { get { return false; } }
        /// <summary>
        /// Passed to the default-namespace lookups and used for the CPS check, so it must be set
        /// before availability or apply runs.
        /// </summary>
        public IProjectOperationsService ProjectService { get; set; }
        /// <summary>
        /// Receives all queued edits in DocumentsContainers.Visit and produces the resulting
        /// solution.
        /// </summary>
        public DevExpress.CodeAnalysis.ChangeManager.ICodeManager CodeManager { get; set; }
    }
}
