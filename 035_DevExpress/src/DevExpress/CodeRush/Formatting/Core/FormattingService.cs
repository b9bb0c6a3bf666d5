/*
 * Exports itself through MEF under both formatting contracts and answers each request from the
 * active document or language supplied by the imported context service. Each method hands that
 * value, with this service, to a SyntaxFallbacks function object through Utils.nullable.Bind, and
 * the helpers unwrap the F# option with DefaultArg.
 */
using App.Formatting2;
using DevExpress.CodeAnalysis.Workspaces;
using Microsoft.CodeAnalysis;
using Microsoft.FSharp.Core;
using System;
using System.ComponentModel.Composition;
using DevExpress.CodeAnalysis.Workspaces.Formatting;

namespace DevExpress.CodeRush.Formatting.Core {

    [Export(typeof(IFormattingService))]
    [Export(typeof(ICodeFormattingService))]
    public partial class FormattingService : ICodeFormattingService, IFormattingService {
        [Import]
        internal IActiveContextServices activeContext;
        [Import]
        internal IFormattingOptionsProvider optionsProvider;
        [Import]
        internal IFormattingOptionsService formattingOptions;
        void IFormattingService.FormatActiveDocument() {
            // The bound result is discarded, so any effect comes only from the TabSettingsLookup
            // object.
            var _ = Utils.nullable.Bind<Document, bool>(activeContext.GetActiveDocument(), new SyntaxFallbacks.TabSettingsLookup(this));
        }

        internal ILanguageTabSettings getTabSettings() {
            // DefaultArg gives null when Bind yields None, so callers must check for null.
            return Operators.DefaultArg<ILanguageTabSettings>(
                Utils.nullable.Bind<string, ILanguageTabSettings>(activeContext.GetActiveRoslynLanguage(), new SyntaxFallbacks.LanguageTabSettingsProvider(this)),
                (ILanguageTabSettings)null);
        }

        internal Tuple<FSharpFunc<TNode, bool>, FSharpFunc<TArg, SyntaxToken>> getService<TNode, TArg>() where TNode : SyntaxNode {
            // Unlike getTabSettings, a None result is replaced by the pair from
            // CreateFallbackPair, not null.
            return Operators.DefaultArg<Tuple<FSharpFunc<TNode, bool>, FSharpFunc<TArg, SyntaxToken>>>(
                Utils.nullable.Bind<string, Tuple<FSharpFunc<TNode, bool>, FSharpFunc<TArg, SyntaxToken>>>(activeContext.GetActiveRoslynLanguage(), new SyntaxFallbacks.ActiveProjectResolver<TNode, TArg>(this)),
                SyntaxFallbacks.CreateFallbackPair<TNode, TArg>());
        }
    }
}
