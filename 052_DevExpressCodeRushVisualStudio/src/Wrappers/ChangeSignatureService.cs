/*
 * Performs Roslyn's change-signature refactoring through reflection on internal types in the
 * Microsoft.CodeAnalysis.Features assembly, then writes the result into the active workspace. For
 * a symbol it builds a parameter configuration and an analyzed context. It wraps the old and new
 * configurations into an options object, calls the language service's non-public
 * ChangeSignatureWithContext and reads back the updated Solution. ApplySolutionChanges then pushes
 * each changed document's text into the workspace through its non-public ApplyDocumentTextChanged.
 * A missing type, member or value makes a step return null or false, and the imported services
 * supply the active project, document, text view and workspace.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.VisualStudio.Wrappers {
    [Export(typeof(IChangeSignatureService))]
    class ChangeSignatureService : IChangeSignatureService {
        [Import]
        internal IActiveContextServices ActiveContext { get; set; }
        [Import]
        IWorkspaceServices Workspaces { get; set; }
        [Import]
        ITextDocumentServices TextDocuments { get; set; }
        [Import]
        IDispatcherService Dispatcher { get; set; }
#region Customization
        /// <summary>
        /// Resolves a type by full name from the Microsoft.CodeAnalysis.Features assembly; the
        /// getters below depend on these exact internal names.
        /// </summary>
        Type GetCustomType(string typeName) {
            return ReflectionUtils.GetType("Microsoft.CodeAnalysis.Features", typeName);
        }
        Type GetCSharpChangeSignatureServiceType() {
            return GetCustomType("Microsoft.CodeAnalysis.ChangeSignature.AbstractChangeSignatureService");
        }
        Type GetChangeSignatureAnalyzedContextType() {
            return GetCustomType("Microsoft.CodeAnalysis.ChangeSignature.ChangeSignatureAnalyzedContext");
        }
        Type GetChangeSignatureResultType() {
            return GetCustomType("Microsoft.CodeAnalysis.ChangeSignature.ChangeSignatureResult");
        }
        Type GetChangeSignatureOptionsType() {
            return GetCustomType("Microsoft.CodeAnalysis.ChangeSignature.ChangeSignatureOptionsResult");
        }
        Type GetSignatureChangeType() {
            return GetCustomType("Microsoft.CodeAnalysis.ChangeSignature.SignatureChange");
        }
        Type GetParameterConfigurationType() {
            return GetCustomType("Microsoft.CodeAnalysis.ChangeSignature.ParameterConfiguration");
        }
        /// <summary>
        /// Closes the language services' generic GetService over the AbstractChangeSignatureService
        /// type and invokes it, which yields the service for the project's language. A null project
        /// or a missing GetService gives null.
        /// </summary>
        object GetChangeSignatureService(Project proj) {
            if(proj == null)
                return null;
            Type serviceType = GetCSharpChangeSignatureServiceType();
            var langServices = proj.LanguageServices;
            var getService = langServices.GetType().GetMethod("GetService")?.MakeGenericMethod(serviceType);
            if(getService == null)
                return null;
            return getService.Invoke(langServices, null);
        }
        object GetChangeSignatureService(Document doc) {
            return GetChangeSignatureService(doc?.Project);
        }
        object GetActiveChangeSignatureService() {
            return GetChangeSignatureService(ActiveContext?.GetActiveProject());
        }
        /// <summary>
        /// Returns the first method with the given name and flags that passes check. With recursive
        /// set, it climbs BaseType until it finds a match or the hierarchy ends. This is needed
        /// because GetMethods with NonPublic never reports private methods declared on base
        /// classes.
        /// </summary>
        MethodInfo FindMethod(Type t, string name, BindingFlags flags, Predicate<MethodInfo> check = null, bool recursive = false) {
            MethodInfo result = null;
            while(result == null && t != null) {
                result = t.GetMethods(flags).Where(info => info.Name == name && (check == null || check(info))).FirstOrDefault();
                if(!recursive)
                    break;
                t = t.BaseType;
            }
            return result;
        }
        /// <summary>
        /// Needs an active document and a caret position, otherwise it returns null. It invokes the
        /// service's non-public GetContextAsync with the document, the caret, false and the token,
        /// then awaits the task without returning to the captured context.
        /// </summary>
        async Task<object> GetChangeSignatureContextForActiveNode(CancellationToken token) {
            var activeDoc = ActiveContext?.GetActiveDocument();
            var caretPosition = ActiveContext?.GetActiveTextView()?.Caret.CaretPosition;
            if(activeDoc == null || !caretPosition.HasValue)
                return null;
            object service = GetActiveChangeSignatureService();
            if(service == null)
                return null;
            MethodInfo getContextAsyncMethod = FindMethod(service?.GetType(), "GetContextAsync", BindingFlags.NonPublic | BindingFlags.Instance, null, true);
            if(getContextAsyncMethod == null)
                return null;
            // The result is awaited only when the invoked method returns a Task<object>; any other
            // return value gives null.
            Task<object> result = getContextAsyncMethod.Invoke(service, new object[] { activeDoc, caretPosition, false, token }) as Task<object>;
            if(result == null)
                return null;
            return await result.ConfigureAwait(false);
        }
        /// <summary>
        /// Builds a new configuration of the same type from its four public fields. The
        /// parameters-without-defaults list is copied into a fresh List&lt;IParameterSymbol&gt;,
        /// while the other three values are passed on as they are.
        /// </summary>
        object CloneParametersConfiguration(object configuration) {
            Type type = configuration.GetType();
            object thisParameter = type.GetField("ThisParameter")?.GetValue(configuration);
            var parametersWithoutDefaultValues = type.GetField("ParametersWithoutDefaultValues")?.GetValue(configuration); //List<IParameterSymbol>
            var remainingEditableParameters = type.GetField("RemainingEditableParameters")?.GetValue(configuration);
            var paramsParameter = type.GetField("ParamsParameter")?.GetValue(configuration);
            var pwdv = new List<IParameterSymbol>(parametersWithoutDefaultValues as List<IParameterSymbol>);
            return Activator.CreateInstance(type, thisParameter, pwdv, remainingEditableParameters, paramsParameter);
        }
        /// <summary>
        /// Calls the static ParameterConfiguration.Create with the parameter list and the
        /// extension-method flag; a missing type or method yields null.
        /// </summary>
        object GetParametersConfigurationFromParamList(List<IParameterSymbol> parameters, bool isExtensionMethod) {
            return GetParameterConfigurationType()?.GetMethod("Create", BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance)?.Invoke(null, new object[] { parameters, isExtensionMethod });
        }
        /// <summary>
        /// Requires an active solution and a configuration whose IsChangeable returns true,
        /// otherwise it returns null.
        /// </summary>
        object GetChangeSignatureContextForSymbol(ISymbol symbol) {
            Project project = ActiveContext?.GetActiveProject();
            Solution solution = project?.Solution;
            if(solution == null)
                return null;
            bool isExtensionMethod = symbol is IMethodSymbol methodSymbol && methodSymbol.IsExtensionMethod;
            var parametersConfig = GetParametersConfigurationFromParamList(symbol.GetParameters()?.ToList(), isExtensionMethod);
            bool? isParamsChangeable = parametersConfig?.GetType()?.GetMethod("IsChangeable")?.Invoke(parametersConfig, null) as bool?;
            if(isParamsChangeable != true)
                return null;
            var type = GetChangeSignatureAnalyzedContextType();
            if(type == null)
                return null;
            // Uses a constructor that takes the project when the context type has one; otherwise
            // it constructs the context from the solution, so either constructor shape is handled.
            if(type.GetConstructor(new Type[] { project.GetType(), symbol.GetType(), parametersConfig.GetType() }) != null)
                return Activator.CreateInstance(type, project, symbol, parametersConfig);
            return Activator.CreateInstance(type, solution, symbol, parametersConfig);
        }
        /// <summary>
        /// Creates an empty List&lt;T&gt; for a runtime item type; for example, itemType
        /// IParameterSymbol gives a new List&lt;IParameterSymbol&gt;.
        /// </summary>
        object CrateListOfType(Type itemType) {
            var listType = typeof(List<>).MakeGenericType(itemType);
            return Activator.CreateInstance(listType);
        }
        object GetParametersConfigurationFromContext(object context) {
            return context?.GetType().GetField("ParameterConfiguration")?.GetValue(context);
        }
        /// <summary>
        /// Pairs the context's current ParameterConfiguration with the new one in a SignatureChange
        /// and stores it in the UpdatedSignature property of a freshly constructed options result.
        /// No old configuration means null.
        /// </summary>
        object GetChangeSignatureOptions(object context, object newParametersConfiguration) {
            object oldParametersConfiguration = GetParametersConfigurationFromContext(context);
            if(oldParametersConfiguration == null)
                return null;
            object changeSignatureOptionsResult = Activator.CreateInstance(GetChangeSignatureOptionsType());
            object signatureChange = Activator.CreateInstance(GetSignatureChangeType(), oldParametersConfiguration, newParametersConfiguration);
            changeSignatureOptionsResult.GetType().GetProperty("UpdatedSignature")?.SetValue(changeSignatureOptionsResult, signatureChange);
            return changeSignatureOptionsResult;
        }
        /// <summary>
        /// Proceeds only when the context's CanChangeSignature field is true, which also rejects a
        /// null context. The three-parameter predicate picks one ChangeSignatureWithContext
        /// overload, called with the context, the options and a default token; the Solution is read
        /// from the result's UpdatedSolution property.
        /// </summary>
        Solution ChangeMethodSignature(object context, object newParametersConfiguration) {
            bool? canChangeSignature = context?.GetType().GetField("CanChangeSignature")?.GetValue(context) as bool?;
            if(canChangeSignature != true)
                return null;
            object service = GetActiveChangeSignatureService();
            if(service == null)
                return null;
            object changeSignatureOptions = GetChangeSignatureOptions(context, newParametersConfiguration);
            if(changeSignatureOptions == null)
                return null;
            object result = FindMethod(service.GetType(), "ChangeSignatureWithContext", BindingFlags.NonPublic | BindingFlags.Instance, info => info.GetParameters().Count() == 3, true)?.Invoke(service, new object[] { context, changeSignatureOptions, default(CancellationToken) });
            if(result == null)
                return null;
            return result.GetType().GetProperty("UpdatedSolution")?.GetValue(result) as Solution;
        }
        /// <summary>
        /// Invokes the workspace's non-public ApplyDocumentTextChanged; when the method is not
        /// found, the call does nothing.
        /// </summary>
        void ApplyDocumentTextChanged(Workspace workspace, DocumentId id, SourceText newSourceText) {
            workspace.GetType().GetMethod("ApplyDocumentTextChanged", BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(workspace, new object[] { id, newSourceText });
        }
#endregion
#region IChangeSignatureService Members
        /// <summary>
        /// Repeats the active-solution, configuration and IsChangeable checks of
        /// GetChangeSignatureContextForSymbol without building a context, and answers true exactly
        /// when those checks pass.
        /// </summary>
        public bool CanChangeSignature(ISymbol symbol) {
            if(ActiveContext?.GetActiveProject()?.Solution == null)
                return false;
            bool isExtensionMethod = symbol is IMethodSymbol methodSymbol && methodSymbol.IsExtensionMethod;
            var parametersConfig = GetParametersConfigurationFromParamList(symbol.GetParameters()?.ToList(), isExtensionMethod);
            bool? isParamsChangeable = parametersConfig?.GetType()?.GetMethod("IsChangeable")?.Invoke(parametersConfig, null) as bool?;
            return isParamsChangeable == true;
        }
        /// <summary>
        /// Applies the instruction to the symbol's current parameters to get the new list, then
        /// delegates to the list overload.
        /// </summary>
        public Solution GetSolutionWithNewSignature(ISymbol symbol, ChangeParameterInstruction instruction) {
            var parameters = symbol?.GetParameters()?.ToArray();
            var newParameters = instruction.Apply(parameters);
            return GetSolutionWithNewSignature(symbol, newParameters);
        }
        /// <summary>
        /// Returns null when no change-signature service is active or when any later reflection
        /// step fails; a null context is rejected inside ChangeMethodSignature.
        /// </summary>
        public Solution GetSolutionWithNewSignature(ISymbol symbol, IList<IParameterSymbol> newParametersList) {
            if(GetActiveChangeSignatureService() == null)
                return null;
            bool isExtensionMethod = symbol is IMethodSymbol methodSymbol && methodSymbol.IsExtensionMethod;
            object context = GetChangeSignatureContextForSymbol(symbol);
            object newParams = GetParametersConfigurationFromParamList(newParametersList.ToList(), isExtensionMethod);
            return ChangeMethodSignature(context, newParams);
        }
        /// <summary>
        /// Runs the same path as the list overload but discards its success flag.
        /// </summary>
        public void ChangeSignature(ISymbol symbol, ChangeParameterInstruction instruction) {
            var parameters = symbol?.GetParameters()?.ToArray();
            var newParameters = instruction.Apply(parameters);
            ChangeSignature(symbol, newParameters);
        }
        public bool ChangeSignature(ISymbol symbol, IList<IParameterSymbol> newParametersList) {
            Solution solution = GetSolutionWithNewSignature(symbol, newParametersList);
            if(solution == null)
                return false;
            return ApplySolutionChanges(solution);
        }
        /// <summary>
        /// Writes newDocument's text into the workspace and reports whether anything was sent. If
        /// the old text is not yet loaded, the full new text is fetched and applied, and this
        /// counts as a change. If the old text is loaded but the new one is not, the computed text
        /// changes are applied to the old text, and only a non-empty change set counts. If both are
        /// loaded, the new text replaces the old and always counts as changed, even when the two
        /// are identical.
        /// </summary>
        private bool ApplyDocumentChanges(Workspace workspace, Document oldDocument, Document newDocument) {
            var id = oldDocument.Id;
            bool changed = false;
            SourceText oldSourceText;
            
            if (!oldDocument.TryGetText(out oldSourceText)) {
                changed = true;  
                SourceText sourceText = newDocument.GetTextAsync(CancellationToken.None).WaitForResult();
                ApplyDocumentTextChanged(workspace, id, sourceText);
            } else {
                SourceText newSourceText;

                if (!newDocument.TryGetText(out newSourceText)) {
                    IEnumerable<TextChange> textChanges = newDocument.GetTextChangesAsync(oldDocument, CancellationToken.None).WaitForResult();
                    if (textChanges != null && textChanges.Count() > 0) {
                        changed = true;  
                    }

                    ApplyDocumentTextChanged(workspace, id, oldSourceText.WithChanges(textChanges));
                } else {
                    changed = true;  
                    ApplyDocumentTextChanged(workspace, id, newSourceText);
                }
            }

            return changed;
        }
        /// <summary>
        /// Diffs newSolution against the workspace's CurrentSolution and applies every changed
        /// document of every changed project; added or removed documents are not handled. It
        /// returns true if at least one document changed, and on any exception it logs it and
        /// returns false.
        /// </summary>
        public bool ApplySolutionChanges(Solution newSolution) {            
            if(newSolution == null)
                return false;
            try {
                Workspace workspace = Workspaces.GetActiveWorkspace();
                if (workspace == null)
                    return false;

                bool changed = false;
                var projectChanges = newSolution.GetChanges(workspace.CurrentSolution);
                foreach (var projectChange in projectChanges.GetProjectChanges()) {
                    foreach (DocumentId documentId in projectChange.GetChangedDocuments()) {
                        var oldDocument = projectChange.OldProject.GetDocument(documentId);
                        var newDocument = projectChange.NewProject.GetDocument(documentId);
                        if (ApplyDocumentChanges(workspace, oldDocument, newDocument)) {
                            changed = true;
                        }
                    }
                }

                return changed;
            } catch(Exception ex) {
                Log.SendException(ex);
            }
            return false;
        }
        /// <summary>
        /// Replaces oldNode within its own tree's root, finds that tree's document in the active
        /// solution and applies the rewritten document. A tree that is not in the active solution
        /// gives a null document, whose use throws; the exception is logged and the method returns
        /// false.
        /// </summary>
        public bool ApplyNodeChanges(Microsoft.CodeAnalysis.SyntaxNode oldNode, Microsoft.CodeAnalysis.SyntaxNode newNode) {
            try {
                Solution activeSolution = ActiveContext?.GetActiveProject()?.Solution;
                Workspace workspace = Workspaces.GetActiveWorkspace();
                if (workspace == null || activeSolution == null) {
                    return false;
                }

                SyntaxNode root = oldNode.SyntaxTree.GetRoot();
                if (root == null) {
                    return false;
                }

                SyntaxNode newRoot = root.ReplaceNode(oldNode, newNode);
                Document oldDocument = activeSolution.GetDocument(root.SyntaxTree);
                Document newDocument = oldDocument.WithSyntaxRoot(newRoot);

                return ApplyDocumentChanges(workspace, oldDocument, newDocument);
            } catch(Exception ex) {
                Log.SendException(ex);
            }
            return false;
        }
#endregion
    }
}
