/*
 * Adds a new parameter to a method, constructor or local function declaration, or a new argument
 * at a method call, object creation or attribute, and then propagates the change across the
 * solution. ApplyRefactoring stores the workspace, document id and caret span, creates a fresh
 * AnnotationBinder, and applies a first placeholder edit whose type is object. The placeholder
 * edit carries text fields whose accept callbacks (FieldInfo_AcceptsTextField or
 * AcceptForMethodDeclaration) read what the user typed and call Rollback to undo the placeholder.
 * The callbacks then gather per-document Containers for every declaration and reference through
 * GetContainers, ProcessDeclarations and ProcessExpressions, and apply them through Visit and
 * ApplyChanges. The fields orderNumber, currentTextSpan, documentId, workspace and Binder carry
 * state between these steps, so a callback must run on the same instance after ApplyRefactoring
 * has set them.
 */
using DevExpress.CodeAnalysis.Refactorings.Actions;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.FindSymbols;
using Microsoft.CodeAnalysis.Text;
using DevExpress.CodeAnalysis.TextFields;
using DevExpress.CodeRush.Services;
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.UI;
using DevExpress.CodeRush.TextEditor;
using System;
using DevExpress.CodeAnalysis.Refactorings.Design.Window;
using DevExpress.CodeAnalysis.Refactorings.Design;

namespace DevExpress.CodeAnalysis.Refactorings.AddParameter {
    [ExportCodeRefactoring]
    public class AddParameterRefactoring : RefactoringAction {
        /// <summary>
        /// Serves both as the refactoring's Name and as the title passed to CodeActionHandler for
        /// the first edit and for the final solution-wide edit.
        /// </summary>
        const string STR_Parameter = "Add Parameter";
        /// <summary>
        /// Replaced by a new instance on each ApplyRefactoring. It is handed to the rewriter and
        /// the RefactoringResult of the first edit, and its StartParentUndo is what Rollback undoes
        /// to.
        /// </summary>
        internal AnnotationBinder Binder {
            get; set;
        }
        /// <summary>
        /// Zero-based insertion index, set by GetArgumentPosition or GetParameterOrderNumber while
        /// the first edit is built. GetAddedArgument later reads the typed argument at this index,
        /// and the accept callbacks use it as the ParamInfo order; it is -1 when no language helper
        /// exists.
        /// </summary>
        int orderNumber;
        /// <summary>
        /// Caret span of the original request; after Rollback the callbacks use it to locate the
        /// original call or declaration again, because the field span refers to the edited text.
        /// </summary>
        TextSpan currentTextSpan;
        /// <summary>
        /// Both are set in ApplyRefactoring. Every later lookup goes through
        /// workspace.CurrentSolution, so it sees the document as it currently stands, either edited
        /// or rolled back.
        /// </summary>
        public DocumentId documentId;
        public Workspace workspace;
		
        /// <summary>
        /// Binds the node in the stored document's current semantic model and passes the resulting
        /// symbol to SymbolFinder over the whole current solution.
        /// </summary>
        public async Task<IEnumerable<ReferencedSymbol>> GetAllReferences(SyntaxNode invocationExpression) {
            Solution solution = workspace.CurrentSolution;
            SemanticModel semanticModel = await solution.GetDocument(documentId).GetSemanticModelAsync().ConfigureAwait(false);
            IEnumerable<ReferencedSymbol> referencedSymbols = await SymbolFinder.FindReferencesAsync(semanticModel.GetSymbolInfo(invocationExpression).Symbol, solution).ConfigureAwait(false);
            return referencedSymbols;
        }
        /// <summary>
        /// Walks every reference location of one referenced method and sorts each site into an
        /// invocation (the argument is added) or a method group (the group is recorded, plus field
        /// info when it is assigned to an event). Entries are keyed by the document of each site,
        /// except for the call the user edited, which is keyed by documentId.
        /// </summary>
        internal async Task ProcessExpressions(AddParamContainers containers, ReferencedSymbol symbol, ParamInfo originalParamInfo, SyntaxNode invocationExpression, SyntaxNode addedArgument, CancellationToken cancellationToken) {
            var methodSymbol = symbol.Definition as IMethodSymbol;
            if(methodSymbol == null) return;
            var locations = symbol.Locations;
            foreach(var location in locations) {
                // The document is null when the location's tree is not in the solution; such
                // locations are skipped by the check below.
                var doc = workspace.CurrentSolution?.GetDocument(location.Location?.SourceTree);
                var languageService = AddParameterLanguageService.GetLanguageHelper(doc);
                if(languageService != null) {
                    var node = await languageService.GetReferenceNode(location).ConfigureAwait(false);
                    if(node != null && doc != null) {
                        var referenceKind = languageService.GetReferenceKindForMethod(node);
                        // Each site gets its own ParamInfo from CreateArgument, so the per-site
                        // changes below (order decrement, OriginalArgument, TypeContainer) do not
                        // leak into other sites.
                        ParamInfo linfo = originalParamInfo.CreateArgument();
                        var sm = await doc.GetSemanticModelAsync().ConfigureAwait(false);
                        // Rebinding at the site gives the symbol as used there, including its
                        // concrete type arguments, which the generic branch needs. This overwrites
                        // the definition symbol, so a null here also skips SetOriginalMethod
                        // later.
                        methodSymbol = sm.GetSymbolInfo(node).Symbol as IMethodSymbol;
                        if(methodSymbol != null) {
                            // A call in reduced extension form (receiver before the dot) has no
                            // argument for the this parameter, so the parameter-based order drops
                            // by one. Example: order 2 in the declaration becomes argument index 1
                            // at x.M(a, b), but stays 2 at a static-form call Ext.M(x, a, b).
                            if(methodSymbol.IsExtensionMethod && !methodSymbol.IsStatic) linfo.OrderNumber--;
                            // The edited call already contains the typed argument, so it is
                            // registered with that node as OriginalArgument under the edited
                            // document. The continue keeps it out of the generic handling and the
                            // general invocation branch, so it is not added twice.
                            if(node == invocationExpression) {
                                linfo.OriginalArgument = addedArgument;
                                containers.AddArgument(documentId, languageService.GetArgumentList(invocationExpression), linfo);
                                continue;
                            }
                            // When the new parameter's type is one of the method's own type
                            // parameters, each call site gets a type container for the concrete
                            // type argument used there. Example: adding a T parameter to M<T>
                            // (index 0) makes the site M<int>(...) use int; indexes beyond
                            // TypeArguments are skipped.
                            if(methodSymbol.IsGenericMethod && originalParamInfo.TypeParameterOrderNumber >= 0) {
                                if(methodSymbol.TypeArguments.Length > originalParamInfo.TypeParameterOrderNumber) {
                                    var typeSymbol = methodSymbol.TypeArguments[originalParamInfo.TypeParameterOrderNumber];
                                    linfo.TypeContainer = new ParamTypeContainer(typeSymbol, sm, doc, location.Location.SourceSpan.Start);
                                }
                            }
                        }
                        if(referenceKind == MethodReferenceKind.Invocation) {
                            containers.AddArgument(doc.Id, languageService.GetArgumentList(node), linfo);
                        } else if(referenceKind == MethodReferenceKind.MethodGroup) {
                            if(methodSymbol != null) {
                                containers.SetOriginalMethod(doc.Id, methodSymbol);
                            }
                            containers.AddMethodGroup(doc.Id, node, linfo);
                            SyntaxNode evt = languageService.GetAssignedEvent(node);
                            if(evt != null) {
                                var evtTypeInfo = sm.GetTypeInfo(evt, cancellationToken);
                                // ConvertedType is preferred so the event's delegate type is used
                                // rather than the expression's own type; Type is the fallback when
                                // no conversion is reported.
                                var evtType = evtTypeInfo.ConvertedType ?? evtTypeInfo.Type;
                                if(evtType != null) {
                                    // The unique field name comes from the language's NameHelper
                                    // feature; when that feature is absent or yields null, the
                                    // event type's simple Name is used.
                                    string fieldName = sm.Language.GetFeature<NameHelper>()?.BuildUniqueFieldNameFromExpression(sm, evt, evtType) ?? evtType.Name;
                                    containers.SetFieldInfo(doc.Id, evtType, fieldName, linfo);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Accept callback for the call-site path. It reads the argument the user typed at
        /// orderNumber, together with its type (object as fallback), full type name, ref kind and
        /// identifier name, and only then rolls back the placeholder edit and rebuilds the change
        /// for all references. It is async void and swallows every exception, so failures end
        /// silently and nothing reaches the caller.
        /// </summary>
        public async void FieldInfo_AcceptsTextField<T>(FieldInfoEventArgs e, CancellationToken cancellationToken) where T : SyntaxNode {
            try {
                TextSpan textSpan = e.FieldInfo.Span;
                // The field span refers to the edited text, so the call is looked up there to
                // reach the argument the user typed.
                SyntaxNode invocationExpression = (await GetInvocationExpression(typeof(T), documentId, textSpan).ConfigureAwait(false));
                var document = workspace.CurrentSolution.GetDocument(documentId);
                var addedArgument = GetAddedArgument(document, invocationExpression);
                if(addedArgument == null) return;
                var argumentType = await GetArgumentType(addedArgument).ConfigureAwait(false);
                var argumentTypefullName = argumentType.GetFullName();
                var semanticModel = await document.GetSemanticModelAsync().ConfigureAwait(false);
                var languageService = AddParameterLanguageService.GetLanguageHelper(document);
                if(languageService == null) return;
                RefKind refKind = languageService.GetRefKindForArgument(addedArgument);
                var argumentName = languageService.GetArgumentIdentifierName(addedArgument);
                languageService.GetArgumentValue(argumentType, semanticModel, document, textSpan.Start);
                ParamTypeContainer tuple = new ParamTypeContainer(argumentType, semanticModel, document, textSpan.Start);
                // Everything taken from the edited text (argument node, type container, names)
                // must be captured before this point, because once the undo runs CurrentSolution
                // no longer contains the typed argument.
                Rollback();
                // The original call is located again from the span saved in ApplyRefactoring, now
                // that the document is back in its pre-edit state.
                var originalInvocationExpression = (await GetInvocationExpression(typeof(T), documentId, currentTextSpan).ConfigureAwait(false));
                var originalSemanticModel = (await workspace.CurrentSolution.GetDocument(documentId).GetSemanticModelAsync().ConfigureAwait(false));
                var methodSymbol = originalSemanticModel.GetSymbolInfo(originalInvocationExpression).Symbol as IMethodSymbol;
                // For a reduced extension call the argument index is one less than the parameter
                // index, so the field is raised by one here; ProcessExpressions lowers it again at
                // each reduced-form site. This mutates the shared field.
                if(methodSymbol.IsExtensionMethod && !methodSymbol.IsStatic) orderNumber++;
                // A type parameter order of -1 means the argument path never ties the new
                // parameter's type to a method type parameter.
                ParamInfo paramInfo = new ParamInfo(orderNumber, tuple, argumentTypefullName, argumentName, -1, refKind);
                AddParamContainers container = (await GetContainers(paramInfo, null, null, originalInvocationExpression, addedArgument,
                                                                    cancellationToken).ConfigureAwait(false));
                await ApplyChanges(container.Containers).ConfigureAwait(false);
            } catch { }
        }
        /// <summary>
        /// Resolves the symbol the call binds to and delegates to the synchronous overload; returns
        /// -1 when there is no language helper or no argument list.
        /// </summary>
        private async Task<int> GetArgumentPosition(RefactoringContext context, SyntaxNode invocationExpression) {
            var languageService = AddParameterLanguageService.GetLanguageHelper(context);
            if(languageService == null) return -1;
            var argumentList = languageService.GetArgumentList(invocationExpression);
            if(argumentList == null) return -1;
            var sm = await context.Document.GetSemanticModelAsync().ConfigureAwait(false);
            var info = sm.GetSymbolInfo(invocationExpression);
            return GetArgumentPosition(context.Document, context.TextSpan, argumentList, info.Symbol as IMethodSymbol);
        }

        /// <summary>
        /// Resolves the document from the instance's documentId field in the current solution and
        /// delegates to the document-based overload.
        /// </summary>
        private async Task<SyntaxNode> GetInvocationExpression(Type type, DocumentId id, TextSpan span) {
            return await GetInvocationExpression(type, workspace.CurrentSolution.GetDocument(documentId), span).ConfigureAwait(false);
        }
        /// <summary>
        /// Climbs from the token at the span start to the nearest ancestor whose runtime type
        /// equals the given type exactly; subclasses do not match, unlike in GetStatement. When
        /// that node ends exactly where the span ends, the enclosing node of the same type from
        /// GetParent is returned instead, if one exists.
        /// </summary>
        private async Task<SyntaxNode> GetInvocationExpression(Type type, Document document, TextSpan textSpan, CancellationToken cancellationToken = default(CancellationToken)) {
            var root = await document.GetSyntaxRootAsync(cancellationToken).ConfigureAwait(false);
            SyntaxNode node = root.FindToken(textSpan.Start).Parent.FirstAncestorOrSelf<SyntaxNode>(n => n.GetType() == type);
            if(node != null) {
                if(node.Span.End == textSpan.End) {
                    var parent = node.GetParent(type);
                    if(parent != null) return parent;
                } 
            }
            return node;
        }
        /// <summary>
        /// Builds the first, placeholder edit for a call, object creation or attribute. The dynamic
        /// cast makes T in CreateFirstContainerForMethodCall the node's runtime type, so the
        /// captured accept callback later searches for that same node type.
        /// </summary>
        private async Task<RefactoringResult> ApplyForCall(Type type, RefactoringContext context) {
            var invocationExpression = (await GetInvocationExpression(type, context.Document, context.TextSpan, context.CancellationToken)
                                        .ConfigureAwait(false));
            ISyntaxRewriter visitor = AddParameterLanguageService.CreateRewriter(context, await CreateFirstContainerForMethodCall((dynamic)invocationExpression, context).ConfigureAwait(false), Binder);
            SyntaxNode root = (await context.Document.GetSyntaxRootAsync(context.CancellationToken).ConfigureAwait(false));
            return new RefactoringResult(context.Document.WithSyntaxRoot(visitor.Visit(root)), Binder);
        }
        /// <summary>
        /// Falls back to the compilation's object type when the helper returns null, an error type
        /// or an unknown type, so a non-null result always names a usable type.
        /// </summary>
        private async Task<ITypeSymbol> GetArgumentType(SyntaxNode argument) {
            if (argument == null) return null;
            var document = workspace.CurrentSolution.GetDocument(documentId);
            var semanticModel = await document.GetSemanticModelAsync().ConfigureAwait(false);
            var languageService = AddParameterLanguageService.GetLanguageHelper(document);
            if (languageService == null) return null;
            ITypeSymbol type = languageService.GetArgumentType(argument, semanticModel);
            if(type == null || type.TypeKind == TypeKind.Error || type.TypeKind == TypeKind.Unknown) {
                type = semanticModel.Compilation.ObjectType;
            }
            return type;
        }
        /// <summary>
        /// Picks the argument at orderNumber inside the edited call. It returns null when the call
        /// has no arguments or too few, for example orderNumber 2 with only two arguments.
        /// </summary>
        private SyntaxNode GetAddedArgument(Document document, SyntaxNode expression) {
            if(expression == null) return null;
            var languageService = AddParameterLanguageService.GetLanguageHelper(document);
            if(languageService == null) return null;
            var arguments = languageService.GetArguments(expression);
            if(arguments == null || arguments.Count == 0 || arguments.Count <= orderNumber) return null;
            return arguments[orderNumber];
        }
        /// <summary>
        /// Unlike GetInvocationExpression, this matches any node assignable to the type, so every
        /// statement subclass counts.
        /// </summary>
        private async Task<SyntaxNode> GetStatement(Type type, Document document, TextSpan textSpan, CancellationToken cancellationToken = default(CancellationToken)) {
            var root = await document.GetSyntaxRootAsync(cancellationToken).ConfigureAwait(false);
            return root.FindToken(textSpan.Start).Parent.FirstAncestorOrSelf<SyntaxNode>(n => type.IsAssignableFrom(n.GetType()));
        }
        /// <summary>
        /// Decides whether the caret sits at a call-like node whose target can take a new argument.
        /// It rejects calls with errors, and calls that strictly contain the statement found at the
        /// caret (meaning the caret is in a statement nested inside the call, such as a lambda
        /// body). It also rejects cases where the found statement does not contain the caret,
        /// implicit parameterless constructors, symbols defined outside source, and entry points.
        /// </summary>
        public async Task<bool> IsAvailableForArgument(Type invocationType, Type statementType, RefactoringContext context) {
            var invocationExpression = (await GetInvocationExpression(invocationType, context.Document, context.TextSpan, context.CancellationToken)
                                        .ConfigureAwait(false));
            if(invocationExpression == null) return false;
            if(invocationExpression.HasErrorDiagnostics()) return false;
            var statement = await GetStatement(statementType, context.Document, context.TextSpan, context.CancellationToken)
                            .ConfigureAwait(false);
            if(statement != null && invocationExpression.Span != statement.Span) {
                if(invocationExpression.Span.Contains(statement.Span)) return false;
            }
            if(statement != null) {
                if(!statement.Span.Contains(context.TextSpan)) return false;
            }
            var semanticModel = await context.Document.GetSemanticModelAsync().ConfigureAwait(false);
            // OriginalDefinition maps a constructed generic method back to its declaration before
            // the checks below.
            IMethodSymbol symbol = semanticModel?.GetSymbolInfo(invocationExpression).Symbol?.OriginalDefinition as IMethodSymbol;
            if(symbol == null) return false;
            if(symbol.MethodKind == MethodKind.Constructor) {
                if(symbol.Parameters.Length == 0 && symbol.IsImplicitlyDeclared) return false;
            }
            return !symbol.HasDefinitionInNotSource(context?.Document?.Project) && !symbol.IsEntryPoint(semanticModel.Compilation, context.CancellationToken);
        }
        public static ParamTypeContainer CreateDefaultTuple(RefactoringContext context) {
            return CreateDefaultTuple(context.Document);
        }
        /// <summary>
        /// Placeholder type for the first edit: the object type, read through a synchronous
        /// semantic model, at position 0.
        /// </summary>
        public static ParamTypeContainer CreateDefaultTuple(Document document) {
            var semanticModel = document.GetSemanticModelSync();
            return new ParamTypeContainer(semanticModel.Compilation.ObjectType, semanticModel, document, 0);
        }
        /// <summary>
        /// Builds the placeholder argument container and, as a side effect, sets orderNumber, which
        /// GetAddedArgument and the accept callback rely on later. Accepting the field runs
        /// FieldInfo_AcceptsTextField&lt;T&gt;, and deactivating it runs Rollback.
        /// </summary>
        public async Task<Container> CreateFirstContainerForMethodCall<T>(T invocationExpression, RefactoringContext context) where T : SyntaxNode {
            orderNumber = await GetArgumentPosition(context, invocationExpression).ConfigureAwait(false);
            var languageService = AddParameterLanguageService.GetLanguageHelper(context);
            if(languageService == null) return null;
            var argumentList = languageService.GetArgumentList(invocationExpression);
            Container container = new Container();
            ParamInfo p = new ParamInfo(orderNumber, CreateDefaultTuple(context), "object", null, -1, RefKind.None) {
                argumentActivator = (e) => FieldInfo_AcceptsTextField<T>(e, context.CancellationToken),
                argumentDeactivator = (e) => Rollback()
            };
            container.AddArgument(argumentList, p);
            return container;
        }
        /// <summary>
        /// Turns the caret into an argument insertion index. An empty list yields 0, a caret before
        /// the list yields 0, and a caret after the list starts counting at Count. Inside the list,
        /// positional arguments that start before the caret are counted, and counting stops at the
        /// first named argument. Example: M(a, b, c) with the caret just before b gives 1; M(a, x:
        /// b) with the caret at the end gives 1, so the new argument precedes the named ones.
        /// </summary>
        public int GetArgumentPosition(Document document, TextSpan textSpan, SyntaxNode argumentList, IMethodSymbol sym) {
            IAddParameterLanguageHelper languageService = AddParameterLanguageService.GetLanguageHelper(document);
            if(languageService == null) return -1;
            IReadOnlyList<SyntaxNode> arguments = languageService.GetArgumentsFromArgumentList(argumentList);
            if(arguments == null || arguments.Count == 0) return sym.CorrectArgumentPosition(0);
            if(sym == null) return -1;
            int order = 0;
            if(!argumentList.Span.Contains(textSpan)) {
                if(argumentList.Span.End < textSpan.Start) order = arguments.Count;
                else if(argumentList.Span.Start > textSpan.End) return sym.CorrectArgumentPosition(0);
            }
            for(; order < arguments.Count; order++) {
                SyntaxNode arg = arguments[order];
                if(!languageService.IsNamedArgument(arg) && arg.Span.Start < textSpan.Start) {
                    continue;
                }
                break;
            }
            return sym.CorrectArgumentPosition(order);
        }
        /// <summary>
        /// Turns the caret into a parameter insertion index. A null or empty list gives 0, and a
        /// caret after the list gives Count. Otherwise the scan runs from the last parameter
        /// backwards, skipping params and optional ones, and stops at the first that starts at or
        /// before the caret; the result is that parameter's index when the caret is inside it, or
        /// the next index when the caret is past it.
        /// </summary>
        public static int GetParameterOrderNumber(Document document, TextSpan textSpan, SyntaxNode parameterList, bool isExt = false) {
            var languageService = AddParameterLanguageService.GetLanguageHelper(document);
            if(languageService == null) return -1;
            if(parameterList == null) return 0;
            var parameters = languageService.GetParametersFromParameterListSyntax(parameterList);
            if(parameters.Count == 0) return 0;
            if(!parameterList.Span.Contains(textSpan)) {
                if(parameterList.Span.End < textSpan.Start) return parameters.Count;
                else if(parameterList.Span.Start > textSpan.End) return AddParameterHelper.CorrectParameterForExtensionMethod(0, isExt);
            }
            int order = 0;
            // Example: in (int a, int b, int c = 0) with the caret right after b, c is skipped,
            // and since b ends at the caret the result is 2, before the optional c. With the caret
            // inside b it is 1.
            for(order = parameters.Count - 1; order >= 0; order--) {
                SyntaxNode p = parameters[order];
                if(languageService.IsParams(p) || languageService.IsOptional(p)) continue;
                if(p.Span.Start <= textSpan.Start) {
                    if(p.Span.End > textSpan.Start)
                        break;
                    order++;
                    break;
                }
            }
            // When no required parameter qualifies, the loop leaves -1 and this turns it into 0,
            // so (int a = 0) with the caret after a's default still inserts at 0.
            if(order < 0) order++;
            return AddParameterHelper.CorrectParameterForExtensionMethod(order, isExt);
        }
        /// <summary>
        /// Registers the parameter addition for each declaration location of the method, since a
        /// method can have several, for example partial parts. Each location gets a clone of the
        /// ParamInfo.
        /// </summary>
        internal async Task ProcessDeclarations(AddParamContainers containers, ParamInfo originalPropertyInfo,
                                                IMethodSymbol methodSymbol, IMethodSymbol sourceMethodSymbol = null, SyntaxNode origParam = null) {
            Solution solution = workspace.CurrentSolution;
            bool hasComment = !string.IsNullOrEmpty(methodSymbol.GetDocumentationCommentXml());
            bool hasImplicitInitializer = await methodSymbol.HasImplicitInitializersForDefaultConstructor(solution).ConfigureAwait(false);
            if(methodSymbol != null) {
                foreach(var l in methodSymbol.Locations) {
                    Document doc = solution?.GetDocument(l.SourceTree);
                    if(doc != null) {
                        var languageService = AddParameterLanguageService.GetLanguageHelper(doc);
                        if(languageService != null) {
                            var methodWithParameters = await languageService.GetMethodWithParameters(l, doc, solution).ConfigureAwait(false);
                            if(methodWithParameters != null) {
                                ParamInfo info = originalPropertyInfo.Clone();
                                // For a default constructor with implicit initializers, the
                                // constructor is registered through SetDefaultConstructor with a
                                // separate clone. Otherwise the name is made to fit that parameter
                                // list by SetName.
                                if(hasImplicitInitializer) {
                                    containers.SetDefaultConstructor(doc.Id, methodWithParameters.Item1, originalPropertyInfo.Clone());
                                } else {
                                    info.SetName(doc, methodWithParameters.Item2);
                                }
                                // Only the declaration matching sourceMethodSymbol keeps the
                                // parameter the user typed; on the call-site path
                                // sourceMethodSymbol is null.
                                if(methodSymbol == sourceMethodSymbol) info.OriginalParameter = origParam;
                                containers.AddParameters(doc.Id, methodWithParameters.Item2, info);
                                // The declaration is registered through AddMethodDeclaration only
                                // when the method has a documentation comment.
                                if(hasComment) containers.AddMethodDeclaration(doc.Id, methodWithParameters.Item1, info);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Collects every edit for the whole solution into one AddParamContainers. References are
        /// searched from the declared symbol on the declaration path, or from the invocation node
        /// on the call path. For each referenced method, declarations are processed first and then
        /// reference sites.
        /// </summary>
        private async Task<AddParamContainers> GetContainers(ParamInfo originalParamInfo, IMethodSymbol originalMethodSymbol = null, SyntaxNode originalParameter = null,
                                                     SyntaxNode invocationExpression = null, SyntaxNode addedArgument = null, CancellationToken cancellationToken = default(CancellationToken)) {


            IEnumerable<ReferencedSymbol> referencedSymbols = null;
            if(originalMethodSymbol != null) {
                referencedSymbols = await GetAllReferences(originalMethodSymbol).ConfigureAwait(false);
            } else {
                referencedSymbols = await GetAllReferences(invocationExpression).ConfigureAwait(false);
            }
            // A null result passes through to the caller, where ApplyChanges receives a null
            // dictionary and does nothing.
            if(referencedSymbols == null) return null;
            AddParamContainers containers = new AddParamContainers();
            foreach(var symbol in referencedSymbols) {
                IMethodSymbol methodSymbol = symbol.Definition as IMethodSymbol;
                if(methodSymbol != null) {
                    await ProcessDeclarations(containers, originalParamInfo, methodSymbol, originalMethodSymbol, originalParameter).ConfigureAwait(false);
                    await ProcessExpressions(containers, symbol, originalParamInfo, invocationExpression, addedArgument, cancellationToken).ConfigureAwait(false);
                }
            }
            return containers;
        }

        public async Task<IEnumerable<ReferencedSymbol>> GetAllReferences(IMethodSymbol methodSymbol) {
            Solution solution = workspace.CurrentSolution;
            IEnumerable<ReferencedSymbol> referencedSymbols = await SymbolFinder.FindReferencesAsync(methodSymbol, solution).ConfigureAwait(false);
            return referencedSymbols;
        }
        public override bool ShouldProcessOperations { get { return false; } }
        /// <summary>
        /// Accept callback for the declaration path. It reads the typed parameter's ref kind, name,
        /// type name and type symbol, plus the type parameter index, from the edited text. It then
        /// rolls back the placeholder, finds the original declaration of type T at currentTextSpan
        /// and propagates the change through GetContainers. Like the call-site callback, it is
        /// async void and swallows exceptions.
        /// </summary>
        async void AcceptForMethodDeclaration<T>(FieldInfoEventArgs e, CancellationToken cancellationToken) where T : SyntaxNode {
            try {
                if(e.FieldInfo == null) return;
                TextSpan textSpan = e.FieldInfo.Span;
                Document newDocument = workspace.CurrentSolution.GetDocument(documentId);
                var root = await newDocument.GetSyntaxRootAsync().ConfigureAwait(false);
                IAddParameterLanguageHelper languageService = AddParameterLanguageService.GetLanguageHelper(newDocument);
                if(languageService == null) return;
                var parameter = languageService.FindParameter(root, textSpan);
                var refKind = languageService.GetRefKindForParameter(parameter);
                var semanticModel = await newDocument.GetSemanticModelAsync().ConfigureAwait(false);
                var paramName = languageService.GetName(parameter);
                var paramTypeInfo = await GetParameterTypeName(parameter).ConfigureAwait(false);
                var context = await RefactoringContext.SetupAsync(newDocument, textSpan, cancellationToken).ConfigureAwait(false);
                // The type symbol belongs to the edited document's compilation, so the comparison
                // with the declared type parameters has to use a context built on that same edited
                // document.
                int typeParamOrder = GetTypeParameterOrder(context, paramTypeInfo.Item2);
                ParamTypeContainer tuple = new ParamTypeContainer(paramTypeInfo.Item2, semanticModel, newDocument, textSpan.Start);
                Rollback();
                // The document is fetched again after Rollback, because the earlier instance still
                // holds the edited text.
                newDocument = workspace.CurrentSolution.GetDocument(documentId);
                context = await RefactoringContext.SetupAsync(newDocument, currentTextSpan, cancellationToken).ConfigureAwait(false);
                var methodDeclaration = GetMethodDeclaration(typeof(T), context);
                var originalMethodDeclaration = await newDocument.GetSemanticModelAsync().ConfigureAwait(false);
                var originalMethodSymbol = originalMethodDeclaration.GetDeclaredSymbol(methodDeclaration) as IMethodSymbol;
                ParamInfo paramInfo = new ParamInfo(orderNumber, tuple, paramTypeInfo.Item1, paramName, typeParamOrder, refKind);
                var container = await GetContainers(paramInfo, originalMethodSymbol, parameter, null, null, cancellationToken)
                                    .ConfigureAwait(false);
                await ApplyChanges(container?.Containers).ConfigureAwait(false);
            } catch { }
        }
        /// <summary>
        /// Returns the display name and the symbol of a parameter's type. A parameter without type
        /// syntax yields "object" with a null symbol. An unresolved type yields its source text
        /// with a null symbol, and an empty name falls back to "object".
        /// </summary>
        public async Task<Tuple<string, ITypeSymbol>> GetParameterTypeName(SyntaxNode parameter) {
            var document = workspace.CurrentSolution.GetDocument(documentId);
            await document.GetSyntaxRootAsync().ConfigureAwait(false);
            var semanticModel = await document.GetSemanticModelAsync().ConfigureAwait(false);
            var languageService = AddParameterLanguageService.GetLanguageHelper(document);
            if(languageService == null) return null;
            SyntaxNode parameterType = languageService.GetParameterType(parameter);
            if(parameterType == null) return Tuple.Create("object", (ITypeSymbol)null);
            var typeSym = semanticModel?.GetSymbolInfo(parameterType).Symbol as ITypeSymbol;
            string convertedTypeName = null;
            if(typeSym!=null){
                convertedTypeName=typeSym.ToString();
            }else{
                var text= await document.GetTextAsync().ConfigureAwait(false);
                convertedTypeName=text.GetSubText(parameterType.Span).ToString();
            }
            if(string.IsNullOrEmpty(convertedTypeName)) convertedTypeName = "object";
            return Tuple.Create(convertedTypeName, typeSym);
        }
        
		/// <summary>
		/// Validation hook for the declaration field. Acceptance is allowed only when a parameter
		/// list is found at the field span and it has no error diagnostics; a missing argument, a
		/// missing helper or any exception yields false.
		/// </summary>
		async Task<bool> ValidateDeclarationTextFieldAccept(FieldInfoEventArgs e) {
            try {
                if(e?.FieldInfo == null) 
                    return false;
                Document document = workspace.CurrentSolution.GetDocument(documentId);
                SyntaxNode root = await document.GetSyntaxRootAsync().ConfigureAwait(false);
                IAddParameterLanguageHelper languageService = AddParameterLanguageService.GetLanguageHelper(document);
                if(languageService == null) 
                    return false;
                SyntaxNode parameterList = languageService.FindParameterListSyntax(root, e.FieldInfo.Span);
                return parameterList != null && !parameterList.HasErrorDiagnostics();
            } catch { }
            return false;
        }
        /// <summary>
        /// Rewrites each listed document and applies the resulting solution as one action titled
        /// with STR_Parameter; a null dictionary is ignored.
        /// </summary>
        async Task ApplyChanges(Dictionary<DocumentId, Container> containers) {
            if(containers == null) return;
            Solution solution = await Visit(containers).ConfigureAwait(false);
            CodeActionHandler.Apply(solution, STR_Parameter, true);
        }
        /// <summary>
        /// The argument is ignored; the optional parameter lets the method serve as a field
        /// deactivation handler. The undo is marshalled onto the dispatcher and does nothing when
        /// Binder or StartParentUndo is null.
        /// </summary>
        public void Rollback(FieldInfoEventArgs e = null) {
            ServiceLocator.DispatcherService.Invoke(() => Binder?.StartParentUndo?.UndoTo());
        }
        /// <summary>
        /// Each document is rewritten from its copy in workspace.CurrentSolution, with NeedAddLinks
        /// set and no binder. The new roots are gathered into the solution taken at the start, and
        /// dictionary keys make each document appear once.
        /// </summary>
        public async Task<Solution> Visit(Dictionary<DocumentId, Container> containers) {
            Solution solution = workspace.CurrentSolution;
            foreach(DocumentId di in containers.Keys) {
                Document currentDoc = workspace.CurrentSolution.GetDocument(di);
                var root = await currentDoc.GetSyntaxRootAsync().ConfigureAwait(false);
                var syntaxRoot = root;
                var rewriter = AddParameterLanguageService.CreateRewriter(currentDoc, containers[di], null);
                rewriter.NeedAddLinks = true;
                syntaxRoot = rewriter.Visit(syntaxRoot);
                solution = solution.WithDocumentSyntaxRoot(di, syntaxRoot);
            }
            return solution;
        }
        /// <summary>
        /// Handler for the name field. It clears Activate so it runs only once, then derives a name
        /// from the typed parameter's type: the predefined keyword name first, then the symbol
        /// name, then the type syntax text. The name is made unique in the parameter list and
        /// written straight into the document text, synchronously, through TryApplyChanges.
        /// </summary>
        void ActivateParamName(FieldInfoEventArgs e) {
            try {
                if(e?.FieldInfo == null) return;
                e.FieldInfo.Activate = null;
                var span = e.FieldInfo.Span;
                var doc = workspace.CurrentSolution.GetDocument(documentId);
                var syntaxRoot = doc.GetSyntaxRootSync();
                var languageService = AddParameterLanguageService.GetLanguageHelper(doc);
                if(languageService == null) return;
                var param = languageService.FindParameter(syntaxRoot, span);
                var type = languageService.GetParameterType(param);
                if(type == null) return;
                var sm = doc.GetSemanticModelSync();
                var sym = sm?.GetSymbolInfo(type).Symbol as ITypeSymbol;
                string typeName = languageService.GetPredefinedTypeName(type);
                if(string.IsNullOrEmpty(typeName))
                    typeName = sym?.Name;
                if(string.IsNullOrEmpty(typeName)) typeName = type?.ToString();
                string paramName = languageService.PostProcessName(typeName.GetParamName());
                if(string.IsNullOrEmpty(paramName)) return;
                var parameterList = languageService.FindParameterListSyntax(syntaxRoot, span);
                if(parameterList != null) {
                    paramName = AddParameterHelper.GetParamNewName(doc, parameterList, paramName, null) ?? paramName;
                }
                var oldText = doc.GetTextAsync().WaitForResult();
                var change = new TextChange(span, paramName);
                oldText = oldText.WithChanges(change);
                var newSolution = doc.Project.Solution.WithDocumentText(doc.Id, oldText);
                workspace.TryApplyChanges(newSolution);
            } catch { }
        }
        /// <summary>
        /// Returns the declaration only when it has exactly the requested syntax type. When the
        /// helper's second node is null or is itself a method or constructor declaration, the
        /// declaration is accepted as is. Otherwise the caret must lie inside that node or on the
        /// declaration's identifier, and a caret exactly at the node's end is rejected.
        /// </summary>
        private SyntaxNode GetMethodDeclaration(Type type, RefactoringContext context) {
            var result = AddParameterHelper.GetMethodWithParameters(context, type);
            if(result == null) return null;
            var languageService = AddParameterLanguageService.GetLanguageHelper(context);
            if(languageService == null) return null;
            var identifier = languageService.GetIdentifier(result.Item1);
            if(result?.Item1?.GetType() != type) return null;
            if(result.Item2 == null || result.Item2.GetType() == languageService.MethodDeclarationSyntaxType || result.Item2.GetType() == languageService.ConstructorDeclarationSyntaxType) return result.Item1;
            var span = context.TextSpan;
            if(result.Item2.Span.End == span.Start) return null;
            if(result.Item2.Span.Contains(span) || (identifier != default(SyntaxToken) && identifier.Span.Contains(span))) return result.Item1;
            return null;
        }
        /// <summary>
        /// Builds the placeholder edit for a declaration. The dynamic cast makes T the runtime
        /// declaration type, which AcceptForMethodDeclaration&lt;T&gt; later uses to find the
        /// declaration again.
        /// </summary>
        private RefactoringResult ApplyForDeclaration(Type type, RefactoringContext context) {
            var methodDeclaration = GetMethodDeclaration(type, context);
            ISyntaxRewriter visitor = (ISyntaxRewriter)AddParameterLanguageService.CreateRewriter(context, CreateContainerForDeclaration((dynamic)methodDeclaration, context), Binder);
            return new RefactoringResult(context.Document.WithSyntaxRoot(visitor.Visit(context.Root)), Binder);
        }
        /// <summary>
        /// Gives the index of the parameter type within the method's own type parameter list, for
        /// example 1 for TValue in M&lt;TKey, TValue&gt;. It returns -1 for non-type-parameter
        /// types, and for constructors and local functions, since it only looks for a method
        /// declaration.
        /// </summary>
        int GetTypeParameterOrder(RefactoringContext context, ITypeSymbol paramType) {
            var languageService = AddParameterLanguageService.GetLanguageHelper(context);
            if(languageService == null) return -1;
            var methodDeclaration = GetMethodDeclaration(languageService.MethodDeclarationSyntaxType, context);
            if(methodDeclaration == null) return -1;
            if(paramType == null || paramType.TypeKind != TypeKind.TypeParameter) return -1;
            var semanticModel = context.Semantic;
            var typeParamList = languageService.GetTypeParameters(methodDeclaration);
            for(int i = 0; i < typeParamList.Count; i++) {
                var node = typeParamList[i];
                var ts = semanticModel.GetDeclaredSymbol(node);
                if(ts != null && ts == paramType) return i;
            }
            return -1;
        }
        /// <summary>
        /// Only errors inside the parameter list count; errors elsewhere in the method do not block
        /// the refactoring.
        /// </summary>
        bool HasErrors(SyntaxNode methodDeclaration, RefactoringContext context, IAddParameterLanguageHelper languageHelper) {
            SyntaxNode parameterList = languageHelper.GetParameterList(methodDeclaration, context.Document);
            if(parameterList == null) return false;
            return parameterList.GetDiagnostics().Any(d => d.Severity == DiagnosticSeverity.Error);
        }
        /// <summary>
        /// Accepts a declaration only when its parameter list is error free and the helper allows
        /// adding a parameter. It rejects entry points, methods defined outside source, static
        /// constructors, and explicit implementations of interface methods whose definitions are
        /// outside source.
        /// </summary>
        bool IsAvailableForParameter(Type type, RefactoringContext context) {
            var methodDeclaration = GetMethodDeclaration(type, context);
            if(methodDeclaration == null) return false;
            IAddParameterLanguageHelper languageService = AddParameterLanguageService.GetLanguageHelper(context);
            if(languageService == null) return false;
            if(HasErrors(methodDeclaration, context, languageService)) return false;
            if(!languageService.CanAddParameter(methodDeclaration)) return false;
            IMethodSymbol originMethodSymbol = context.Semantic.GetDeclaredSymbol(methodDeclaration) as IMethodSymbol;
            if(originMethodSymbol == null) return false;
            if(originMethodSymbol.IsEntryPoint(context.Semantic.Compilation, context.CancellationToken)) return false;
            if(originMethodSymbol.HasDefinitionInNotSource(context?.Project)) return false;
            if(originMethodSymbol.MethodKind == MethodKind.StaticConstructor) return false;
            foreach(var interFaceSymbol in originMethodSymbol.ExplicitInterfaceImplementations)
                if(interFaceSymbol.OriginalDefinition.HasDefinitionInNotSource(context?.Project)) return false;
            var parameterList = languageService.GetParameterList(methodDeclaration, context.Document);
            // GetParameterOrderNumber returns a negative value only when no language helper
            // exists, so this check passes for any caret position.
            return GetParameterOrderNumber(context.Document, context.TextSpan, parameterList, false) >= 0;
        }
        /// <summary>
        /// Builds the placeholder parameter container and sets orderNumber, adjusted for the this
        /// parameter of extension methods. Accept and deactivate handlers are registered on Binder,
        /// keyed by the document's file path, so accepting runs AcceptForMethodDeclaration&lt;T&gt;
        /// and deactivating runs Rollback.
        /// </summary>
        public Container CreateContainerForDeclaration<T>(T methodDeclaration, RefactoringContext context) where T : SyntaxNode {
            var languageService = AddParameterLanguageService.GetLanguageHelper(context);
            if(languageService == null) return null;
            IMethodSymbol methodSymbol = context.Semantic.GetDeclaredSymbol(methodDeclaration) as IMethodSymbol;
            orderNumber = GetParameterOrderNumber(context.Document, context.TextSpan, languageService.GetParameterList(methodDeclaration, context.Document), methodSymbol.IsExtensionMethod);
            ParamInfo p = new ParamInfo(orderNumber, CreateDefaultTuple(context), "object", null, -1, RefKind.None) {
                AddTextField = true,
                Validate = ValidateDeclarationTextFieldAccept,
                ParamNameActivator = ActivateParamName
            };
            var parameterList = languageService.GetParameterList(methodDeclaration, context.Document);
            p.SetName(context.Document, parameterList);
            Binder.AddAcceptFieldGroup(context.Document.FilePath, e => AcceptForMethodDeclaration<T>(e, context.CancellationToken));                          Binder.AddDeactivateFieldGroup(context.Document.FilePath, e => Rollback(e));
            Container container = new Container();
            container.AddParameter(parameterList, p);
            return container;
        }
        /// <summary>
        /// Tries each kind of target in a fixed order, and a later successful branch overwrites the
        /// result of an earlier one. The effective priority is therefore attribute, local function,
        /// constructor, method declaration, object creation, and method call. The change is applied
        /// through CodeActionHandler.ApplyAsync without awaiting it, and the unchanged document is
        /// returned.
        /// </summary>
        protected override async Task<RefactoringResult> ApplyRefactoring(RefactoringContext context) {
            workspace = context.Solution.Workspace;
            IAddParameterLanguageHelper languageService = AddParameterLanguageService.GetLanguageHelper(context);
            if(languageService == null) return context.Document;
            var isAvailableForMethodCall = await IsAvailableForArgument(languageService.InvocationExpressionSyntaxType, languageService.StatementSyntaxType, context).ConfigureAwait(false);
            var isAvailableForObjectCreation = await IsAvailableForArgument(languageService.ObjectCreationExpressionSyntaxType, languageService.StatementSyntaxType, context).ConfigureAwait(false);
            // When the caret is inside both a call and an object creation, the inner one wins. In
            // new Foo(Bar(|)) the creation contains the call, so the call is chosen; in Bar(new
            // Foo(|)) it does not, so the object creation is chosen.
            if(isAvailableForMethodCall && isAvailableForObjectCreation) {
                isAvailableForMethodCall = await IsAvailableForMethodCallForConflict(context).ConfigureAwait(false);
                if(isAvailableForMethodCall) isAvailableForObjectCreation = false;
            }
            // These fields, and the new Binder, must be set before the Apply methods run, because
            // the rewriters and the later accept callbacks read them.
            documentId = context.Document.Id;
            currentTextSpan = context.TextSpan;
            Binder = new AnnotationBinder();
            RefactoringResult result = null;
            if(isAvailableForMethodCall) {
                result = await ApplyForCall(languageService.InvocationExpressionSyntaxType, context).ConfigureAwait(false);
            }
            if(isAvailableForObjectCreation) {
                result = await ApplyForCall(languageService.ObjectCreationExpressionSyntaxType, context).ConfigureAwait(false);
            }
            if(IsAvailableForParameter(languageService.MethodDeclarationSyntaxType, context)) {
                result = ApplyForDeclaration(languageService.MethodDeclarationSyntaxType, context);
            }
            if(IsAvailableForParameter(languageService.ConstructorDeclarationSyntaxType, context)) {
                result = ApplyForDeclaration(languageService.ConstructorDeclarationSyntaxType, context);
            }
            if(IsAvailableForParameter(languageService.LocalFunctionStatementSyntaxType, context)) {
                result = ApplyForDeclaration(languageService.LocalFunctionStatementSyntaxType, context);
            }
            var isAvailableForAttribute = await IsAvailableForArgument(languageService.AttributeSyntaxType, languageService.StatementSyntaxType, context).ConfigureAwait(false);
            if(isAvailableForAttribute) {
                result = await ApplyForCall(languageService.AttributeSyntaxType, context).ConfigureAwait(false);
            }
            if(result != null) CodeActionHandler.ApplyAsync(result, STR_Parameter, true);
            return context.Document;
        }
        /// <summary>
        /// Offered only for an empty selection, when any of the same call, creation, attribute or
        /// declaration checks used by ApplyRefactoring succeeds.
        /// </summary>
        protected override async Task<bool> RefactoringIsAvailable(RefactoringContext context) {
            if (context.TextSpan.Length > 0) return false;
            IAddParameterLanguageHelper languageService = AddParameterLanguageService.GetLanguageHelper(context);
            if (languageService == null) return false;
            if (await IsAvailableForArgument(languageService.InvocationExpressionSyntaxType, languageService.StatementSyntaxType, context).ConfigureAwait(false)) return true;
            if (await IsAvailableForArgument(languageService.ObjectCreationExpressionSyntaxType, languageService.StatementSyntaxType, context).ConfigureAwait(false)) return true;
            if (await IsAvailableForArgument(languageService.AttributeSyntaxType, languageService.StatementSyntaxType, context).ConfigureAwait(false)) return true;
            return IsAvailableForParameter(languageService.MethodDeclarationSyntaxType, context) 
                || IsAvailableForParameter(languageService.ConstructorDeclarationSyntaxType, context)
                || IsAvailableForParameter(languageService.LocalFunctionStatementSyntaxType, context);
        }
        /// <summary>
        /// Called only after both checks have found a node, so both lookups are expected to
        /// succeed; the call wins when the object creation's span contains it.
        /// </summary>
        public async Task<bool> IsAvailableForMethodCallForConflict(RefactoringContext context) {
            IAddParameterLanguageHelper languageService = AddParameterLanguageService.GetLanguageHelper(context);
            if(languageService == null) return false;
            var invoc = (await GetInvocationExpression(languageService.InvocationExpressionSyntaxType, context.Document, context.TextSpan, context.CancellationToken).ConfigureAwait(false));
            var objcr = (await GetInvocationExpression(languageService.ObjectCreationExpressionSyntaxType, context.Document, context.TextSpan, context.CancellationToken).ConfigureAwait(false));
            return objcr.Span.Contains(invoc.Span);
        }
        public override string Name { get { return STR_Parameter; } }
        public override string Description { get { return "Adds a new parameter to the active method declaration, and updates all calls accordingly."; } }
        public override string[] Languages { get { return new string[] { "C#", "Visual Basic" }; } }
        public override bool ShowPreview { get { return false; } }
        public ITextDocumentServices TextDocumentService { get; set; }
    }
}
