/*
 * Language-neutral facade for building and inspecting syntax during the refactoring, with one
 * shared instance each for C# and Visual Basic. Callers look up an instance with ForKnownLanguage
 * using a syntax node's Language string, then call the public Create methods. These delegate to
 * the abstract per-language Internal methods and tag the result with annotations so later
 * formatting and simplification passes process the new nodes. Semantic models are cached per
 * Document on each shared instance, so the cache outlives a single refactoring until Clean empties
 * it.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace DevExpress.CodeAnalysis.CrossLanguage.Refactorings.DecomposeParameter {
    abstract class DecomposeParameterHelper {
        /// <summary>
        /// Keys match the Roslyn language name strings, so a node's Language property selects its
        /// helper directly; the instances are static and therefore shared by every caller.
        /// </summary>
        static Dictionary<string, DecomposeParameterHelper> LanguageToDecomposeParameterHelperMap = new Dictionary<string, DecomposeParameterHelper>() {
            { "C#", new CSharpDecomposeParameterHelper() },
            { "Visual Basic", new VisualBasicDecomposeParameterHelper() }
        };
        /// <summary>
        /// Applied to every name passed to CreateTypeSyntax before the per-language type node is
        /// built.
        /// </summary>
        protected abstract string EnsureTypeNameIsCorrect(string typeName);
        protected abstract SyntaxNodeOrToken CreateIdentifierInternal(string name);
        protected abstract SyntaxNode CreateTypeSyntaxInternal(string name);
        protected abstract SyntaxNode CreateArgumentSyntaxInternal(SyntaxNode expression, string nameColon);
        protected abstract SyntaxNode CreateIdentifierSyntaxInternal(string name);
        protected abstract SyntaxNode CreateParameterSyntaxInternal(SyntaxNodeOrToken identifierToken, SyntaxNode typeSyntax);
        protected abstract SyntaxNode CreateDeclarationSyntaxInternal(string name, SyntaxNode creation, params SyntaxAnnotation[] identifierAnnotations);
        protected abstract SyntaxNode CreateAccessSyntaxInternal(SyntaxNode expression, IEnumerable<string> names, bool firstIsConditional);
        public abstract SyntaxNode GetStatement(SyntaxNode node);
        public abstract int GetMethodBodySpanStart(SyntaxNode syntaxNode);
        public abstract TextSpan GetMethodDeclarationSpan(SyntaxNode node);
        public abstract SyntaxNode GetFirstRightSyntaxOrDefault(SyntaxNode syntaxNode);
        public abstract Task<IParameterSymbol> GetParameterSymbol(TextSpan span, SyntaxNode fromNode, Solution solution, CancellationToken cancellationToken);
        public abstract bool TryGetArgumentSyntax(
            int parameterIndex,
            IParameterSymbol parameterSymbol,
            SyntaxNode invocation,
            out SyntaxNode argument,
            out SyntaxNode expression);
        public abstract SyntaxNode GetMethodDeclarationNode(SyntaxNode node);
        public abstract SyntaxNode GetInvocationSyntax(SyntaxNode node);
        public abstract SyntaxNode GetExpressionSyntax(SyntaxNode node);
        public abstract bool CanIntroduceLocal(SyntaxNode node);
        public abstract Expression AccessorOf(SyntaxNode node, SemanticModel semantic);
        public abstract bool IsAccessSyntax(SyntaxNode node);
        public abstract bool IsCreationSyntax(SyntaxNode node);
        public abstract bool IsArgumentSyntax(SyntaxNode node);
        public abstract bool IsIdentifierSyntax(SyntaxNode node);
        public abstract bool IsAssignmentSyntax(SyntaxNode node);
        public abstract bool IsImplementsClause(SyntaxNode node);
        public abstract bool IsNamedArgumentSyntax(SyntaxNode node);
        public abstract bool IsEventHandler(SemanticModel semantic, SyntaxNode node);
        public abstract bool IsLeftPartOfAssignmentSyntax(SyntaxNode assignment, SyntaxNode left);
        /// <summary>
        /// Immutable map that is replaced as a whole on each addition; entries hold Document
        /// instances, which belong to a specific solution snapshot.
        /// </summary>
        ImmutableDictionary<Document, SemanticModel> cache = ImmutableDictionary<Document, SemanticModel>.Empty;
        /// <summary>
        /// Null-tolerant: a null node from an Internal factory passes through as null, and other
        /// nodes only get the Formatter annotation.
        /// </summary>
        SyntaxNode WithAdditionalAnnotations(SyntaxNode node) {
            return node?.WithAdditionalAnnotations(Microsoft.CodeAnalysis.Formatting.Formatter.Annotation);
        }
        /// <summary>
        /// Unlike the overload above, this one requires a non-null node.
        /// </summary>
        SyntaxNode WithAdditionalAnnotations(SyntaxNode node, SyntaxAnnotation[] annotations) {
            return node.WithAdditionalAnnotations(annotations);
        }
        /// <summary>
        /// Returned unannotated, because the value may be a token rather than a node.
        /// </summary>
        public SyntaxNodeOrToken CreateIdentifier(string name) {
            return CreateIdentifierInternal(name);
        }
        public SyntaxNode CreateTypeSyntax(string name) {
            // Type nodes get extra Simplifier, code-style and add-using annotations, so a fully
            // qualified name can be shortened and its namespace imported later.
            return WithAdditionalAnnotations(CreateTypeSyntaxInternal(EnsureTypeNameIsCorrect(name)), new SyntaxAnnotation[] {
                Microsoft.CodeAnalysis.Formatting.Formatter.Annotation,
                Microsoft.CodeAnalysis.Simplification.Simplifier.Annotation,
                Annotations.CodeStyle.ApplyCodeStyleAnnotation.Annotation,
                DevExpress.CodeAnalysis.Refactorings.AddUsingOrImportAnnotations.Annotation
            });
        }
        public SyntaxNode CreateParameterSyntax(SyntaxNodeOrToken identifier, SyntaxNode typeSyntax) {
            return WithAdditionalAnnotations(CreateParameterSyntaxInternal(identifier, typeSyntax));
        }
        public SyntaxNode CreateArgumentSyntax(SyntaxNode expression, string nameColon) {
            return WithAdditionalAnnotations(CreateArgumentSyntaxInternal(expression, nameColon));
        }
        public SyntaxNode CreateIdentifierSyntax(string name) {
            return WithAdditionalAnnotations(CreateIdentifierSyntaxInternal(name));
        }
        public SyntaxNode CreateDeclarationSyntax(string name, SyntaxNode creation, params SyntaxAnnotation[] identifierAnnotations) {
            return WithAdditionalAnnotations(CreateDeclarationSyntaxInternal(name, creation, identifierAnnotations));
        }
        public SyntaxNode CreateAccessSyntax(SyntaxNode expression, IEnumerable<string> names, bool firstIsConditional) {
            return WithAdditionalAnnotations(CreateAccessSyntaxInternal(expression, names, firstIsConditional));
        }
        /// <summary>
        /// Returns null when the node's syntax tree belongs to no document in the given solution.
        /// </summary>
        public async Task<SemanticModel> GetSemanticModelAsync(SyntaxNode node, Solution solution, CancellationToken cancellationToken = default(CancellationToken)) {
            var document = solution.GetDocument(node.SyntaxTree);
            if(document == null)
                return null;
            // Only the first request for a document computes its model; later calls with the same
            // Document instance reuse it, even under a different cancellation token.
            if(!cache.ContainsKey(document))
                cache = cache.Add(document, await document.GetSemanticModelAsync(cancellationToken).ConfigureAwait(false));
            return cache[document];
        }
        public bool IsPropertyOfFieldAccessNode(SyntaxNode node, SemanticModel semantic) {
            return GetPropertyOrFieldSymbol(node, semantic) != null;
        }
        /// <summary>
        /// Returns null when the node or model is missing, when the symbol does not resolve to a
        /// single symbol, or when it resolves to anything other than a property or field.
        /// </summary>
        public ISymbol GetPropertyOrFieldSymbol(SyntaxNode node, SemanticModel semantic) {
            if(node == null)
                return null;
            if(semantic == null)
                return null;
            var symbol = semantic.GetSymbolInfo(node).Symbol;
            if(symbol == null)
                return null;
            if(symbol.Kind != SymbolKind.Property && symbol.Kind != SymbolKind.Field)
                return null;
            return symbol;
        }
        [DebuggerStepThrough]
        public static bool IsKnownLanguage(string language) {
            return ForKnownLanguage(language) != null;
        }
        /// <summary>
        /// Empties the semantic-model cache of each shared helper, releasing the models held since
        /// the last call.
        /// </summary>
        public static void Clean() {
            foreach(var helper in LanguageToDecomposeParameterHelperMap.Values)
                helper.cache = helper.cache.Clear();
        }
        [DebuggerStepThrough]
        public static DecomposeParameterHelper ForKnownLanguage(string language) {
            DecomposeParameterHelper helper;
            LanguageToDecomposeParameterHelperMap.TryGetValue(language, out helper);
            return helper;
        }
    }
}
