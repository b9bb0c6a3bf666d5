/*
 * Implements a C# and Visual Basic refactoring that moves a non-nested type declaration into
 * another namespace of its project. GetActionsAsync lists candidate namespaces and creates one
 * action per target, carrying both the name as written in source and the full name. When an action
 * runs, ApplyRefactoring finds each declaration of the type, such as each part of a partial type,
 * and calls ApplyRefactoringCore for it, applying the queued edits to the solution one declaration
 * at a time. ApplyRefactoringCore picks how to restructure the namespace blocks, then
 * UpdateTypeReferences adds an import of the old namespace and rebuilds references to the type
 * from the full target name.
 */
using DevExpress.CodeAnalysis.ChangeManager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.CodeAnalysis.Annotations;
using DevExpress.CodeAnalysis.Refactorings;
using DevExpress.CodeAnalysis.Refactorings.Actions;
using DevExpress.CodeAnalysis.Workspaces.Refactorings.RenameNamespaceToMatchFolderStructure;
using DevExpress.CodeRush.Platform;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.FindSymbols;
using Microsoft.CodeAnalysis.Text;
using Microsoft.CodeAnalysis.VisualBasic;
using ThreadingTasks = System.Threading.Tasks;

namespace DevExpress.CodeAnalysis.CrossLanguage.Refactorings.MoveTypeToNamespace {
    [ExportCodeRefactoring(Name = "Move Type to Namespace")]
    public class MoveTypeToNamespaceRefactoring : RefactoringAction {
        internal const string Prefix = "Move Type to Namespace: ";
        /// <summary>
        /// Full display name of the target namespace; replacement reference nodes for the moved
        /// type are built from it.
        /// </summary>
        protected string fullNamespaceName;
        /// <summary>
        /// Target namespace as written in source: equal to the full name, except in Visual Basic
        /// projects with a root namespace, where that prefix is dropped. It names created or
        /// renamed namespace blocks and is the caption.
        /// </summary>
        protected string newNamespaceName;
        /// <summary>
        /// Leaves both names null, so ApplyRefactoring returns the context unchanged for an
        /// instance made this way.
        /// </summary>
        public MoveTypeToNamespaceRefactoring() {
        }
        public MoveTypeToNamespaceRefactoring(string namespaceName, string fullNamespaceName) {
            this.newNamespaceName = namespaceName;
            this.fullNamespaceName = fullNamespaceName;
        }
        /// <summary>
        /// Queues the edits for one type declaration and returns the updated manager. A type
        /// outside any namespace is wrapped in a new one; a type that is the only content of its
        /// namespace chain is moved into an existing target block, or its namespace is renamed, or
        /// the chain is replaced; otherwise the type is cut out and placed in an existing target
        /// block or a new block at the end of the document. Most paths end in UpdateTypeReferences.
        /// </summary>
        ThreadingTasks.Task<ICodeManager> ApplyRefactoringCore(SyntaxNode typeNode, RefactoringContext context, ICodeManager manager) {
            IMoveTypeToNamespaceService service = MoveTypeToNamespaceService.GetLanguageService(context);
            if(service == null)
                return ThreadingTasks.Task.FromResult(manager);
            // No enclosing namespace means the type sits at the top level, so it is wrapped
            // instead of moved.
            SyntaxNode parentNamespace = service.GetParentNamespace(typeNode);
            if(null == parentNamespace)
                return WrapInNamespace(context, typeNode, manager);
            // A namespace block in this document that already has the target name, or null.
            SyntaxNode existingNamespace = service.HasNamespaceInDocument(this.newNamespaceName, context);
            // Outermost block in the chain of namespaces that hold nothing but the next one; with
            // namespace A { namespace B { class C {} } } and A holding only B, the result is A.
            SyntaxNode topNamespace = GetTopParentEmptyNamespace(parentNamespace);
            // True when the type is the sole member of its own namespace block.
            bool isOnlyNameSpaceSym = service.NamespaceHasOnlyDeclaration(parentNamespace, typeNode);
            // Here the whole chain can go: it holds only this type and is not inside another
            // namespace that has other members.
            if(isOnlyNameSpaceSym && !IsNestedNamespace(topNamespace)) {
                if(null != existingNamespace) {
                    manager = MoveTypeToNamespace(context, typeNode, existingNamespace, manager);
                    // The type now lives in the existing block, so the emptied chain is removed.
                    manager = manager.Delete(topNamespace);
                    return UpdateTypeReferences(typeNode, context, manager);
                }
                // A single namespace block holding only the type is kept and only its name is
                // replaced.
                if(topNamespace == parentNamespace){
                    return RenameNamespace(context, typeNode, topNamespace, manager);
                }
                // For a chain of several blocks, the whole chain is replaced by one new block
                // holding the type.
                SyntaxNode newNamespaceNode = service.CreateNamespace(this.newNamespaceName, typeNode);
                manager = manager.Replace(topNamespace, newNamespaceNode);
                return UpdateTypeReferences(typeNode, context, manager);
            }
            // The type shares its namespace with other members, or its empty chain sits inside a
            // namespace with other members; only the type, or that empty chain, is removed.
            if(null != existingNamespace) {
                manager = MoveTypeToNamespace(context, typeNode, existingNamespace, manager);
                manager = manager.Delete(isOnlyNameSpaceSym ? topNamespace : typeNode);
            } else {
                // Only the copy placed in the new block carries MoveTypeToFileAnnotation; the
                // delete on the next line still targets the original node.
                var tmpNode = service.CreateNamespace(this.newNamespaceName, typeNode.WithAdditionalAnnotations(MoveTypeToFileAnnotation.Annotation));
                manager = manager.Delete(isOnlyNameSpaceSym ? topNamespace : typeNode);
                // The new block goes after the last top-level node of the original root, which
                // puts it at the end of the document.
                manager = manager.InsertAfter(context.Root.ChildNodes().Last(), tmpNode);
            }
            return UpdateTypeReferences(typeNode, context, manager);
        }
        /// <summary>
        /// Reports whether a namespace is declared only in generated files, so GetNamespaceSymbols
        /// can exclude it. Returns false for null and true when there are no locations; otherwise
        /// it returns true as soon as it meets a location outside source, and false as soon as it
        /// meets a hand-written source file, whichever comes first.
        /// </summary>
        static bool ContainsOnlyInDesignFiles(INamespaceSymbol ns) {
            if(ns == null)
                return false;
            foreach(Location location in ns.Locations) {
                if(!location.IsInSource)
                    return true;
                if(!(location.SourceTree.FilePath.IsGeneratedFile()))
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Prefers the display string and falls back to GetFullName only when that is null.
        /// </summary>
        static string GetNamespaceName(INamespaceSymbol nsSymbol) {
            string nameSpaceString = nsSymbol?.ToDisplayString();
            return nameSpaceString ?? nsSymbol.GetFullName();
        }
        /// <summary>
        /// Builds the candidate targets from the top-level namespaces collected at the caret.
        /// Returns null when the type's namespace, its name or any candidates can't be found.
        /// </summary>
        static async ThreadingTasks.Task<IEnumerable<INamespaceSymbol>> GetNamespaceSymbols(RefactoringContext context) {
            var nsF = await GetNamespaceInfo(context).ConfigureAwait(false);
            INamespaceSymbol nsSymbol = nsF?.Item1;
            string typeName = nsF?.Item2;
            if(nsSymbol == null || string.IsNullOrEmpty(typeName))
                return null;
            IEnumerable<INamespaceSymbol> nameSpaces = context.Semantic.CollectTopLevelNamespaces(context.TextSpan.Start, context.Project);
            if(null == nameSpaces || !nameSpaces.Any())
                return null;
            // Drops the type's current namespace, namespaces with an empty full name, those
            // generated-only, and those already holding a type of the same name; moving Customer
            // skips a namespace that already has a Customer.
            return nameSpaces.Where(n => !n.Equals(nsSymbol) && IsValid(n) && !n.GetTypeMembers().Any(t => t.Name == typeName) && !ContainsOnlyInDesignFiles(n));
        }
        /// <summary>
        /// Returns the type's containing namespace and its name, or null when there is a selection,
        /// no language service, no type at the caret, a nested type, no containing namespace or an
        /// empty type name.
        /// </summary>
        protected static async ThreadingTasks.Task<Tuple<INamespaceSymbol, string>> GetNamespaceInfo(RefactoringContext context) {
            if(context == null || context.HasSelection)
                return null;
            IMoveTypeToNamespaceService service = MoveTypeToNamespaceService.GetLanguageService(context);
            if(service == null)
                return null;
            SyntaxNode typeNode = await service.GetTypeNodeAsync(context).ConfigureAwait(false);
            // Nested types are rejected, so only types declared directly in a namespace get
            // actions.
            if(null == typeNode || service.IsNestedType(typeNode))
                return null;
            var typeSymbol = context.Semantic.GetDeclaredSymbol(typeNode) as ITypeSymbol;
            var nsSymbol = (context?.GetSymbol(typeNode) as ITypeSymbol)?.ContainingNamespace;
            if(null == nsSymbol)
                return null;
            string typeName = service.GetTypeName(typeNode);
            if(string.IsNullOrEmpty(typeName))
                return null;
            return new Tuple<INamespaceSymbol, string>(nsSymbol, typeName);
        }
        /// <summary>
        /// Drops the Visual Basic root namespace prefix plus its dot so the name matches how it is
        /// written in source. For example, with root "App", "App.Data.Models" becomes
        /// "Data.Models". Names with no dot, not under the root, or no longer than the root plus one
        /// character, are returned unchanged.
        /// </summary>
        static string GetNamespaceWithoutDefault(string namespaceName, string rootNamespace) {
            if(string.IsNullOrEmpty(namespaceName) || string.IsNullOrEmpty(rootNamespace))
                return namespaceName;
            if(!namespaceName.Contains(".") || rootNamespace.Length + 1 >= namespaceName.Length || !namespaceName.StartsWith(rootNamespace + ".", StringComparison.OrdinalIgnoreCase))
                return namespaceName;
            string result = namespaceName.Remove(0, rootNamespace.Length + 1);
            if(string.IsNullOrEmpty(result))
                return namespaceName;
            //in vb keywords between square brackets, in c# preceeded by @
            //take care of keywords in vb namespaces
            List<string> t = result.Split('.').ToList();
            if(t.Count() <= 0)
                return result;
            // Only the first segment is checked; with root App, App.Class.Models becomes
            // Class.Models and then [Class].Models because Class is a Visual Basic keyword.
            if(Microsoft.CodeAnalysis.VisualBasic.SyntaxFactory.ParseToken(t[0]).IsKeyword()) {
                string tmp = $"[{t[0]}]";
                t[0] = tmp;
                result = String.Join(".", t);
            }
            return result;
        }
        /// <summary>
        /// Walks up through enclosing nodes of the same syntax type while each outer one contains
        /// only the current one, and returns the last such node; if no language service is found,
        /// the node comes back as given.
        /// </summary>
        SyntaxNode GetTopParentEmptyNamespace(SyntaxNode namespaceNode) {
            IMoveTypeToNamespaceService service = MoveTypeToNamespaceService.GetLanguageService(namespaceNode.Language);
            if(null == service || null == namespaceNode)
                return namespaceNode;
            var type = namespaceNode.GetType();
            SyntaxNode outterNamespace = namespaceNode.GetParent(type);
            while(null != outterNamespace) {
                if(!service.NamespaceHasOnlyDeclaration(outterNamespace, namespaceNode))
                    return namespaceNode;
                namespaceNode = outterNamespace;
                outterNamespace = namespaceNode.GetParent(type);
            }
            return namespaceNode;
        }
        /// <summary>
        /// True when the node has an ancestor of its own syntax type, meaning it sits inside
        /// another namespace block.
        /// </summary>
        bool IsNestedNamespace(SyntaxNode namespaceNode) => (namespaceNode?.GetParent(namespaceNode ?.GetType()) != null);
        /// <summary>
        /// Excludes namespaces whose full name is empty.
        /// </summary>
        static bool IsValid(INamespaceSymbol namespaceSymbol) => !string.IsNullOrEmpty(namespaceSymbol?.GetFullName());
        /// <summary>
        /// Replaces the existing target block with a copy from the service that also contains the
        /// type, or returns the manager unchanged on null input. Callers remove the original
        /// declaration separately.
        /// </summary>
        ICodeManager MoveTypeToNamespace(RefactoringContext context, SyntaxNode typeNode, SyntaxNode existingNamespace, ICodeManager manager) {
            if(context == null || typeNode == null || existingNamespace == null)
                return manager;
            var newNamespace = MoveTypeToNamespaceService.GetLanguageService(context).InsertTypeInNamespace(context, typeNode, existingNamespace);
            return manager.Replace(existingNamespace, newNamespace);
        }
        /// <summary>
        /// Swaps only the name node of the namespace for the parsed target name. If the name can't
        /// be parsed or the name node can't be found, the manager is returned without touching
        /// references.
        /// </summary>
        ThreadingTasks.Task<ICodeManager> RenameNamespace(RefactoringContext context, SyntaxNode typeNode, SyntaxNode namespaceNode, ICodeManager manager) {
            IMoveTypeToNamespaceService service = MoveTypeToNamespaceService.GetLanguageService(context);
            SyntaxNode name = service.ParseName(this.newNamespaceName);
            if(null == name)
                return ThreadingTasks.Task.FromResult(manager);
            SyntaxNode node = service.GetName(namespaceNode);
            if(null == node)
                return ThreadingTasks.Task.FromResult(manager);
            manager = manager.Replace(node, name);
            return UpdateTypeReferences(typeNode, context, manager);
        }
        /// <summary>
        /// Finds every reference to the type's symbol across the solution, first queues the import
        /// changes from UpdateUsingsOrImports, then replaces each reference's qualified form with a
        /// node built from fullNamespaceName. The symbol is resolved from the node as it stands
        /// before the queued edits are applied.
        /// </summary>
        async ThreadingTasks.Task<ICodeManager> UpdateTypeReferences(SyntaxNode node, RefactoringContext context, ICodeManager codeManager) {
            IEnumerable<ReferencedSymbol> typeRefs = await SymbolFinder.FindReferencesAsync(context.GetSymbol(node), context.Solution, context.CancellationToken).ConfigureAwait(false);
            if(typeRefs == null)
                return codeManager;
            codeManager = await UpdateUsingsOrImports(context, node, codeManager).ConfigureAwait(false);
            var tfservice = NamespaceToMatchFolderLanguageService.GetLanguageHelper(context);
            IMoveTypeToNamespaceService service = MoveTypeToNamespaceService.GetLanguageService(context);
            foreach(ReferencedSymbol t in typeRefs)
                foreach(ReferenceLocation refLoc in t.Locations) {
                    // Tries the plain identifier node first, then the generic form, such as a name
                    // with type arguments; locations with neither are skipped.
                    SyntaxNode nm = await refLoc.Location.GetNode(service.IdentifierType, context.Solution, true, false, true).ConfigureAwait(false);
                    if(null == nm)
                        nm = await refLoc.Location.GetNode(service.GenericIdentifierType, context.Solution, true, false, true).ConfigureAwait(false);
                    if(null == nm)
                        continue;
                    SyntaxNode mm = tfservice.GetFullQualifiedNode(nm);
                    // Base expressions are left as they are.
                    if(tfservice.IsBaseExpression(mm))
                        continue;
                    SyntaxNode rNode = tfservice.CreateReferenceNode(refLoc.Document, this.fullNamespaceName, nm);
                    codeManager = codeManager.Replace(mm, rNode);
                }
            return codeManager;
        }
        /// <summary>
        /// Marks each using or import that names the type's old namespace as a whole with
        /// WeakUsingOrImportAnnotation, then inserts an import of that old namespace at the start
        /// of the current document, which the moved type is leaving. Returns the manager unchanged
        /// when the old namespace can't be resolved.
        /// </summary>
        static async ThreadingTasks.Task<ICodeManager> UpdateUsingsOrImports(RefactoringContext context, SyntaxNode typeNode, ICodeManager manager) {
            INamespaceSymbol nsSymbol = (context?.GetSymbol(typeNode) as ITypeSymbol)?.ContainingNamespace;
            if(null == nsSymbol)
                return manager;
            IMoveTypeToNamespaceService service = MoveTypeToNamespaceService.GetLanguageService(context);
            var mfService = NamespaceToMatchFolderLanguageService.GetLanguageHelper(context);
            IEnumerable<ReferencedSymbol> nsRefs = await SymbolFinder.FindReferencesAsync(nsSymbol, context.Solution, context.CancellationToken).ConfigureAwait(false);
            foreach(ReferencedSymbol t in nsRefs)
                foreach(ReferenceLocation refLoc in t.Locations) {
                    SyntaxNode node = await mfService.GetUsingsOrImports(refLoc).ConfigureAwait(false);
                    if(null != node && service.IsWholeUsing(node, nsSymbol))
                        manager = manager.Replace(node, node.WithAdditionalAnnotations(WeakUsingOrImportAnnotation.Annotation));
                }
            return manager.InsertAtStart(mfService.GetNewUsingsOrImports(new string[] { GetNamespaceName(nsSymbol) }, null), context.Document);
        }
        /// <summary>
        /// For a type with no enclosing namespace: replaces it with a new namespace block named
        /// newNamespaceName that contains it, then updates references.
        /// </summary>
        ThreadingTasks.Task<ICodeManager> WrapInNamespace(RefactoringContext context, SyntaxNode typeNode, ICodeManager codeManager) {
            SyntaxNode node = MoveTypeToNamespaceService.GetLanguageService(context).CreateNamespace(this.newNamespaceName, typeNode);
            ICodeManager codeManager2 = codeManager.Replace(typeNode, node, false);
            return UpdateTypeReferences(typeNode, context, codeManager2);
        }
        /// <summary>
        /// Runs the refactoring for each declaration of the type, possibly spread over several
        /// documents. Returns the context unchanged when a name, the service or the symbol is
        /// missing.
        /// </summary>
        protected override async ThreadingTasks.Task<RefactoringResult> ApplyRefactoring(RefactoringContext context) {
            if(string.IsNullOrEmpty(this.newNamespaceName) || string.IsNullOrEmpty(this.fullNamespaceName))
                return context;
            IMoveTypeToNamespaceService service = MoveTypeToNamespaceService.GetLanguageService(context);
            if(null == service)
                return context;
            var typeNode = await service.GetTypeNodeAsync(context).ConfigureAwait(false);
            var typeSymbol = context?.GetDeclaredSymbolSync(typeNode);
            if(null == typeSymbol)
                return context;
            // Each declaration location is mapped, blocking until found, to its node of the same
            // syntax type, and the nodes are grouped by document so the edits in one document
            // share one tracked tree.
            var statementNodesByDocument = typeSymbol.Locations
                 .Select(l => l.GetNode(typeNode.GetType(), context.Solution, true, false, false).WaitForResult())
                 .GroupBy(t => context.Solution.GetDocument(t.SyntaxTree).Id);
            if(null == statementNodesByDocument)
                return null;
            Solution solution = context.Solution;
            CodeManager.CheckParent = true;
            foreach(var item in statementNodesByDocument) {
                Document document = solution.GetDocument(item.Key);
                SyntaxNode root = document.GetSyntaxRootSync();
                // Each ApplyChanges call produces a new tree, so the nodes are tracked first and
                // GetCurrentNode later finds the same declaration in the updated root.
                SyntaxNode nRoot = root.TrackNodes(item);
                solution = solution.WithDocumentSyntaxRoot(item.Key, nRoot);
                foreach(var t in item) {
                    document = solution.GetDocument(item.Key);
                    root = document.GetSyntaxRootSync();
                    var newNode = root.GetCurrentNode(t);
                    // A fresh context with an empty span at the declaration start gives the
                    // per-declaration call the current document and position.
                    var newContext = RefactoringContext.Setup(document, new TextSpan(t.SpanStart, 0), context.CancellationToken);
                    // Uses the CodeManager property, set per action by GetActionsAsync, as the
                    // starting manager.
                    var newManager = await ApplyRefactoringCore(newNode, newContext, CodeManager).ConfigureAwait(false);
                    // Applying after each declaration makes the next iteration read the already
                    // edited document.
                    solution = (Solution)await newManager.ApplyChanges(newContext).ConfigureAwait(false);
                }
            }
            return solution;
        }
        /// <summary>
        /// Availability is not checked here; candidate filtering happens in GetActionsAsync.
        /// </summary>
        protected override ThreadingTasks.Task<bool> RefactoringIsAvailable(RefactoringContext context) {
            return ThreadingTasks.Task.FromResult(true);
        }
        /// <summary>
        /// Creates one action per candidate namespace. For Visual Basic projects with a root
        /// namespace the caption and source name drop that root, so with root App the namespace
        /// App.Data appears as Data, while the full name is kept for references. Any exception is
        /// swallowed and the actions built so far are returned.
        /// </summary>
        public static async ThreadingTasks.Task<IEnumerable<RefactoringAction>> GetActionsAsync(RefactoringContext context, ICodeManager codeManager = null) {
            var actions = new List<MoveTypeToNamespaceRefactoring>();
            try {
                IEnumerable<INamespaceSymbol> namespaceSymbols = await GetNamespaceSymbols(context).ConfigureAwait(false);
                if(namespaceSymbols != null)
                    foreach(INamespaceSymbol ns in namespaceSymbols) {
                        string fullNamespaceName = GetNamespaceName(ns);
                        string shortNamespaceName = fullNamespaceName;
                        // The cast yields null for C# projects, so their names stay full.
                        string rootNamespace = (context.Project.CompilationOptions as Microsoft.CodeAnalysis.VisualBasic.VisualBasicCompilationOptions)?.RootNamespace;
                        if(!String.IsNullOrEmpty(rootNamespace))
                            shortNamespaceName = GetNamespaceWithoutDefault(shortNamespaceName, rootNamespace);
                        actions.Add(new MoveTypeToNamespaceRefactoring(shortNamespaceName, fullNamespaceName) { CodeManager = codeManager });
                    }
            }
            catch {
                //don't error during initial faze, catch and move on.
            }
            return actions;
        }
        /// <summary>
        /// The caption shows the short target name, so each candidate namespace gets its own entry.
        /// </summary>
        public override string Caption => this.newNamespaceName;
        public ICodeManager CodeManager { get; set; }
        public override string Description => "Moves the active type to the specified target namespace, updating references as necessary.";
        public override string[] Languages => new string[] { "C#", "Visual Basic" };
        public override string Name => "Move Type to Namespace";
        public override bool ShowPreview => false;
    }
}
