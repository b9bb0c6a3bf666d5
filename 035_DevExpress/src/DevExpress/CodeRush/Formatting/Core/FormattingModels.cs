/*
 * Holds the state a formatting pass reads and updates: option lists, a table of indent levels per
 * syntax node, and a cache of token options resolved per token. IndentLevelMap and
 * FormattingContext expose their internal lookups as F# function values by wrapping themselves in
 * adapter objects from FormattingOptionComparers. FormattingContext.getTokenOptions checks its
 * cache first, then picks from the enabled option lists, then stores whatever it found.
 * FormattingOptionVisitor dispatches an F# union value, by its Tag, to one typed visit method.
 */
using System.Collections.Generic;
using Microsoft.CodeAnalysis;
using DevExpress.CodeAnalysis.CSharp;
using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using DevExpress.CodeAnalysis.Workspaces.Formatting;
using App.Formatting2;

namespace DevExpress.CodeRush.Formatting.Core {
    [Serializable]
    public partial class FormattingOptions {
        /// <summary>
        /// The constructor is internal, so only code in this assembly can create an instance and
        /// fill the internal fields below; the public properties are read-only views of them.
        /// </summary>
        internal FormattingOptions() { }

        internal int rightMargin;
        internal IEnumerable<FormattingOptionWithInfo> options;
        /// <summary>
        /// getTokenOptions treats an empty list here as the signal to fall back to
        /// enabledSpacingOptions.
        /// </summary>
        internal FSharpList<FormattingOptionWithInfo> enabledOptions;
        internal FSharpList<SpacesOptionWithInfo> enabledSpacingOptions;
        public int RightMargin => rightMargin;
        public FSharpList<FormattingOptionWithInfo> EnabledOptions => enabledOptions;
        public FSharpList<SpacesOptionWithInfo> SpacesOptions => enabledSpacingOptions;
        public IEnumerable<FormattingOptionWithInfo> Options => options;
    }

    [Serializable]
    public class IndentLevelMap {
        internal IndentLevelMap() { }

        internal Dictionary<SyntaxNode, int> map;
        /// <summary>
        /// Each read of this property returns a new adapter bound to this map, so F# callers can
        /// apply it like a plain function from node to level.
        /// </summary>
        public FSharpFunc<SyntaxNode, int> GetIndent => new FormattingOptionComparers.IndentLevelGetter(this);
        public FSharpFunc<int, FSharpFunc<SyntaxNode, Unit>> SetIndent => new FormattingOptionComparers.IndentLevelSetter(this);

        /// <summary>
        /// A node with no entry counts as level 0, so callers never need to seed the map; the map
        /// field must be assigned before the first lookup.
        /// </summary>
        internal int getIndentLevel(SyntaxNode node) {
            int val = 0;
            bool found = map.TryGetValue(node, out val);
            return found
                ? val
                : 0;
        }

        internal void setIndentLevel(int level, SyntaxNode node) {
            // The indexer overwrites an existing entry, so the last level set for a node wins.
            map[node] = level;
        }
    }

    [Serializable]
    public class FormattingContext {
        internal FormattingContext() { }

        internal ILanguageTabSettings tabSettings;

        internal ISyntaxTokenStream syntaxTokenStream;

        internal Tuple<FSharpFunc<SyntaxNode, bool>, FSharpFunc<SyntaxNode, SyntaxToken>> service;

        internal FormattingOptions options;

        internal IndentLevelMap indentMap;

        /// <summary>
        /// The cache also keeps None results, so a token that matches no option is resolved only
        /// once. In C#, an F# None is a null value, so a cached null is still returned as found.
        /// </summary>
        internal Dictionary<SyntaxToken, FSharpOption<TokenOptions>> tokenOptionsMap;

        public FSharpFunc<SyntaxToken, FSharpOption<TokenOptions>> GetTokenOptions =>
            new FormattingOptionComparers.TokenOptionsResolver(this);

        /// <summary>
        /// For a new token, resolution goes to the cache and then to one option list. When
        /// enabledOptions is non-empty, only that list is searched and spacing options are ignored.
        /// When it is empty, enabledSpacingOptions is searched instead. TryPick returns the first
        /// Some the picker yields, in list order, so earlier options take precedence. For example,
        /// if the second and third options both match, the second one is used.
        /// </summary>
        internal FSharpOption<TokenOptions> getTokenOptions(SyntaxToken token) {
            FSharpOption<TokenOptions> val = null;
            bool found = tokenOptionsMap.TryGetValue(token, out val);
            if (found)
                return val;
            var result =
                SeqModule.IsEmpty(options.enabledOptions) ?
                ListModule.TryPick<SpacesOptionWithInfo, TokenOptions>(new FormattingOptionComparers.SpacesOptionTokenPicker(this, token), options.enabledSpacingOptions) :
                ListModule.TryPick<FormattingOptionWithInfo, TokenOptions>(new FormattingOptionComparers.FormattingOptionTokenPicker(this, token), options.enabledOptions);
            // Storing the result here means later calls for the same token skip the picker scan,
            // even when the result was None.
            tokenOptionsMap[token] = result;
            return result;
        }
    }

    [Serializable]
    public abstract class FormattingOptionVisitor<T> {
        /// <summary>
        /// Each abstract method handles one case of the FormattingOption union; Visit calls each
        /// one with object as the type argument.
        /// </summary>
        public abstract T VisitTernaryExpression<T0>(TernaryExpressionOptions p);
        public abstract T VisitQueryExpression<T0>(QueryExpressionOptions p);
        public abstract T VisitBinaryExpression<T0>(BinaryExpressionOptions p);
        public abstract T VisitAssignmentExpression<T0>(AssignmentExpressionOptions p);
        public abstract T VisitLogicalExpression<T0>(LogicalExpressionOptions p);
        public abstract T VisitDeclarationParameterList<T0>(DeclarationParameterListOptions p);
        public abstract T VisitInvocationArgumentList<T0>(InvocationArgumentListOptions p);
        public abstract T VisitArrayInitializer<T0>(InitializerExpressionOptions p);
        public abstract T VisitCollectionInitializer<T0>(InitializerExpressionOptions p);
        public abstract T VisitObjectInitializer<T0>(InitializerExpressionOptions p);
        public abstract T VisitChainedMethodCalls<T0>(ChainedMethodCallsOptions p);
        public abstract T VisitLambdaExpression<T0>(LambdaExpressionOptions p);
        public abstract T VisitArrowExpression<T0>(ArrowExpressionOptions p);
        public T Visit(FormattingOption option) {
            // Tags 0 to 11 map to the cases in declaration order. Every other tag falls into
            // default and is cast to ArrowExpression, so a new union case must get its own branch
            // here.
            switch (option.Tag) {
                case 0: {
                    var v = (FormattingOption.TernaryExpression)option;
                    return VisitTernaryExpression<object>(v.item);
                }
                case 1: {
                    var v = (FormattingOption.QueryExpression)option;
                    return VisitQueryExpression<object>(v.item);
                }
                case 2: {
                    var v = (FormattingOption.BinaryExpression)option;
                    return VisitBinaryExpression<object>(v.item);
                }
                case 3: {
                    var v = (FormattingOption.AssignmentExpression)option;
                    return VisitAssignmentExpression<object>(v.item);
                }
                case 4: {
                    var v = (FormattingOption.LogicalExpression)option;
                    return VisitLogicalExpression<object>(v.item);
                }
                case 5: {
                    var v = (FormattingOption.DeclarationParameterList)option;
                    return VisitDeclarationParameterList<object>(v.item);
                }
                case 6: {
                    var v = (FormattingOption.InvocationArgumentList)option;
                    return VisitInvocationArgumentList<object>(v.item);
                }
                case 7: {
                    var v = (FormattingOption.ArrayInitializer)option;
                    return VisitArrayInitializer<object>(v.item);
                }
                case 8: {
                    var v = (FormattingOption.CollectionInitializer)option;
                    return VisitCollectionInitializer<object>(v.item);
                }
                case 9: {
                    var v = (FormattingOption.ObjectInitializer)option;
                    return VisitObjectInitializer<object>(v.item);
                }
                case 10: {
                    var v = (FormattingOption.ChainedMethodCalls)option;
                    return VisitChainedMethodCalls<object>(v.item);
                }
                case 11: {
                    var v = (FormattingOption.LambdaExpression)option;
                    return VisitLambdaExpression<object>(v.item);
                }
                default: {
                    var v = (FormattingOption.ArrowExpression)option;
                    return VisitArrowExpression<object>(v.item);
                }
            }
        }
    }
}
