/*
 * Builds F# function objects for the formatting code: one looks up tab settings, and others
 * recognise C# local function statements and get their identifiers. The local-function lookup is a
 * chain of Utils.nullable.Bind steps. ActiveProjectResolver takes a language and the active
 * project, LanguageFeatureResolver fetches that language's LanguageSyntaxService,
 * CSharpSyntaxVersionResolver asks it for an ICSharpSyntaxService keyed by the project's
 * ParseOptions, and CSharpSyntaxServiceSelector wraps that service into a predicate and an
 * identifier getter. CreateFallbackPair gives a pair of the same shape that matches no node.
 * Captured values live in public fields, which must hold their values before Invoke runs.
 */
using DevExpress.CodeAnalysis.CSharp.LanguageSyntax;
using DevExpress.CodeAnalysis.LanguageSyntax;
using DevExpress.CodeAnalysis.Workspaces.Formatting;
using DevExpress.CodeRush.Formatting.Core;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.FSharp.Core;
using System;
using System.Diagnostics;

namespace App.Formatting2 {
    internal static partial class SyntaxFallbacks {
        /// <summary>
        /// Returns a predicate that rejects every value and a token getter that always yields
        /// SyntaxUtils.defaultToken; the tuple has the same type as the pair inside the resolver
        /// chain's option.
        /// </summary>
        internal static Tuple<FSharpFunc<TValue, bool>, FSharpFunc<TItem, SyntaxToken>> CreateFallbackPair<TValue, TItem>() {
            return Tuple.Create<FSharpFunc<TValue, bool>, FSharpFunc<TItem, SyntaxToken>>(new SyntaxFallbacks.AlwaysFalsePredicate<TValue>(), new SyntaxFallbacks.DefaultTokenProvider<TItem>());
        }
        [Serializable]
        internal partial class TabSettingsLookup : FSharpFunc<Document, FSharpOption<bool>> {
            /// <summary>
            /// No constructor sets this field, so it must be assigned before Invoke is called.
            /// </summary>
            public FormattingService @this;
            /// <summary>
            /// Passes the service's current tab settings, together with a ce built from this
            /// service and the document, to Utils.nullable.Bind.
            /// </summary>
            public override FSharpOption<bool> Invoke(Document document) {
                return Utils.nullable.Bind<ILanguageTabSettings, bool>(this.@this.getTabSettings(), new SyntaxFallbacks.ce(this.@this, document));
            }
        }
        [Serializable]
        internal partial class LanguageTabSettingsProvider : FSharpFunc<string, FSharpOption<ILanguageTabSettings>> {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FormattingService @this;
            /// <summary>
            /// Always returns Some, wrapping whatever GetLanguageTabSettings returns for the
            /// language without checking it.
            /// </summary>
            public override FSharpOption<ILanguageTabSettings> Invoke(string language) {
                return FSharpOption<ILanguageTabSettings>.Some(this.@this.formattingOptions.GetLanguageTabSettings(language));
            }
        }
        /// <summary>
        /// Function object that answers false for every input; being generic, it fits any value
        /// type the caller needs.
        /// </summary>
        [Serializable]
        internal class AlwaysFalsePredicate<TValue> : FSharpFunc<TValue, bool> {
            [DebuggerNonUserCode]
            internal AlwaysFalsePredicate() {
            }
            public override bool Invoke(TValue value) {
                return false;
            }
        }
        /// <summary>
        /// Function object that ignores its argument and always returns SyntaxUtils.defaultToken.
        /// </summary>
        [Serializable]
        internal class DefaultTokenProvider<TItem> : FSharpFunc<TItem, SyntaxToken> {
            [DebuggerNonUserCode]
            internal DefaultTokenProvider() {
            }
            public override SyntaxToken Invoke(TItem item) {
                return SyntaxUtils.defaultToken;
            }
        }
        [Serializable]
        internal class LocalFunctionStatementPredicate<TNode> : FSharpFunc<TNode, bool> where TNode : SyntaxNode {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public ICSharpSyntaxService syntaxService;
            [DebuggerNonUserCode]
            internal LocalFunctionStatementPredicate(ICSharpSyntaxService syntaxService) {
                this.syntaxService = syntaxService;
            }
            /// <summary>
            /// TNode is constrained to SyntaxNode, so the cast through object always succeeds
            /// before the call is delegated to the syntax service.
            /// </summary>
            public override bool Invoke(TNode node) {
                return syntaxService.IsLocalFunctionStatement((SyntaxNode)(object)node);
            }
        }
        [Serializable]
        internal class LocalFunctionIdentifierProvider<TIdentifierNode> : FSharpFunc<TIdentifierNode, SyntaxToken> {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public ICSharpSyntaxService syntaxService;
            [DebuggerNonUserCode]
            internal LocalFunctionIdentifierProvider(ICSharpSyntaxService syntaxService) {
                this.syntaxService = syntaxService;
            }
            /// <summary>
            /// The as cast gives null when the node is not a CSharpSyntaxNode, and that null is
            /// passed on to GetLocalFunctionIdentifier unchanged.
            /// </summary>
            public override SyntaxToken Invoke(TIdentifierNode node) {
                return syntaxService.GetLocalFunctionIdentifier((object)node as CSharpSyntaxNode);
            }
        }
        [Serializable]
        internal class CSharpSyntaxServiceSelector<TNode, TIdentifierNode> : FSharpFunc<ICSharpSyntaxService, FSharpOption<Tuple<FSharpFunc<TNode, bool>, FSharpFunc<TIdentifierNode, SyntaxToken>>>> where TNode : SyntaxNode {
            [DebuggerNonUserCode]
            internal CSharpSyntaxServiceSelector() {
            }
            /// <summary>
            /// Both function objects share the same service instance, and this step always returns
            /// Some, so an empty result can only come from the earlier Bind steps.
            /// </summary>
            public override FSharpOption<Tuple<FSharpFunc<TNode, bool>, FSharpFunc<TIdentifierNode, SyntaxToken>>> Invoke(ICSharpSyntaxService syntaxService) {
                FSharpFunc<TNode, bool> isLocalFunction = new LocalFunctionStatementPredicate<TNode>(syntaxService);
                FSharpFunc<TIdentifierNode, SyntaxToken> getIdentifier = new LocalFunctionIdentifierProvider<TIdentifierNode>(syntaxService);
                return FSharpOption<Tuple<FSharpFunc<TNode, bool>, FSharpFunc<TIdentifierNode, SyntaxToken>>>.Some(Tuple.Create(isLocalFunction, getIdentifier));
            }
        }
        [Serializable]
        internal class CSharpSyntaxVersionResolver<TNode, TIdentifierNode> : FSharpFunc<LanguageSyntaxService, FSharpOption<Tuple<FSharpFunc<TNode, bool>, FSharpFunc<TIdentifierNode, SyntaxToken>>>> where TNode : SyntaxNode {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Project project;
            [DebuggerNonUserCode]
            internal CSharpSyntaxVersionResolver(Project project) {
                this.project = project;
            }
            /// <summary>
            /// Asks for the C# syntax service keyed by the captured project's ParseOptions, then
            /// hands it to the selector through Bind.
            /// </summary>
            public override FSharpOption<Tuple<FSharpFunc<TNode, bool>, FSharpFunc<TIdentifierNode, SyntaxToken>>> Invoke(LanguageSyntaxService languageSyntaxService) {
                return Utils.nullable.Bind<ICSharpSyntaxService, Tuple<FSharpFunc<TNode, bool>, FSharpFunc<TIdentifierNode, SyntaxToken>>>(languageSyntaxService.GetSyntaxVersionService<ICSharpSyntaxService>(project.ParseOptions), new SyntaxFallbacks.CSharpSyntaxServiceSelector<TNode, TIdentifierNode>());
            }
        }
        [Serializable]
        internal class LanguageFeatureResolver<TNode, TIdentifierNode> : FSharpFunc<Project, FSharpOption<Tuple<FSharpFunc<TNode, bool>, FSharpFunc<TIdentifierNode, SyntaxToken>>>> where TNode : SyntaxNode {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public string language;
            [DebuggerNonUserCode]
            internal LanguageFeatureResolver(string language) {
                this.language = language;
            }
            /// <summary>
            /// Looks up the LanguageSyntaxService registered for the captured language, then passes
            /// the project on to the version resolver.
            /// </summary>
            public override FSharpOption<Tuple<FSharpFunc<TNode, bool>, FSharpFunc<TIdentifierNode, SyntaxToken>>> Invoke(Project project) {
                return Utils.nullable.Bind<LanguageSyntaxService, Tuple<FSharpFunc<TNode, bool>, FSharpFunc<TIdentifierNode, SyntaxToken>>>(DevExpress.CodeAnalysis.LanguageFeatures.GetFeature<LanguageSyntaxService>(language), new SyntaxFallbacks.CSharpSyntaxVersionResolver<TNode, TIdentifierNode>(project));
            }
        }
        [Serializable]
        internal partial class ActiveProjectResolver<TNode, TIdentifierNode> : FSharpFunc<string, FSharpOption<Tuple<FSharpFunc<TNode, bool>, FSharpFunc<TIdentifierNode, SyntaxToken>>>> where TNode : SyntaxNode {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FormattingService @this;
            public override FSharpOption<Tuple<FSharpFunc<TNode, bool>, FSharpFunc<TIdentifierNode, SyntaxToken>>> Invoke(string language) {
                return Utils.nullable.Bind<Project, Tuple<FSharpFunc<TNode, bool>, FSharpFunc<TIdentifierNode, SyntaxToken>>>(this.@this.activeContext.GetActiveProject(), new SyntaxFallbacks.LanguageFeatureResolver<TNode, TIdentifierNode>(language));
            }
        }
    }
}
