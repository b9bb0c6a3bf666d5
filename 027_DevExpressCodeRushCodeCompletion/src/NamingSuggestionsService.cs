/*
 * Connects the active editor to a per-language naming feature. Every public method rebuilds the
 * caret context from the active document and text view. It then either delegates to the cached
 * language feature (availability, type context, identifier token) or works directly with Roslyn,
 * looking up names visible at the caret or renaming the symbol there across the solution. Nothing
 * about the caret is cached between calls, so each answer reflects the editor at that moment.
 */
using Microsoft.CodeAnalysis;
using System;
using System.Collections.Generic;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Rename;
using Microsoft.CodeAnalysis.Text;
using Microsoft.CodeAnalysis.VisualBasic;
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeAnalysis.LanguageSyntax;
using DevExpress.CodeAnalysis.Refactorings;
using DevExpress.CodeAnalysis.Workspaces;
using System.ComponentModel.Composition;
using System.Collections.Concurrent;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeAnalysis.CSharp.LanguageSyntax;

namespace DevExpress.CodeRush.CodeCompletion.NamingSuggestions {
    [Export(typeof(INamingSuggestionsService))]
    public class NamingSuggestionsService : INamingSuggestionsService {
        /// <summary>
        /// One feature instance per language name and C# language version, created on first use and
        /// reused afterwards.
        /// </summary>
        readonly ConcurrentDictionary<string, INamingSuggestionsLanguageFeature> featuresByLanguage = new ConcurrentDictionary<string, INamingSuggestionsLanguageFeature>();
        [Import]
        internal IActiveContextServices ActiveContext { get; set; }        
        /// <summary>
        /// Visual Basic gets its own feature. Any other language falls through to the C# feature,
        /// which is built from the active project's parse options and so follows that project's
        /// language version.
        /// </summary>
        INamingSuggestionsLanguageFeature CreateLanguageFeature(string language) {
            if (language == Microsoft.CodeAnalysis.LanguageNames.VisualBasic)
                return new VisualBasic.VBNamingSuggestionsLanguageFeature();
            Document document = ActiveContext.GetActiveDocument();
            var languageSyntaxService = LanguageFeatures.GetFeature<LanguageSyntaxService>(language);
            var options = document.Project.ParseOptions;          
            return new CSharp.CSNamingSuggestionsLanguageFeature(languageSyntaxService.GetSyntaxVersionService<ICSharpSyntaxService>(options));
        }
        INamingSuggestionsLanguageFeature GetLanguageFeature() {
            string language = ActiveContext.GetActiveRoslynLanguage();
            if (String.IsNullOrEmpty(language))
                return null;
            var csOptions = ActiveContext.GetActiveDocument()?.Project?.ParseOptions as CSharpParseOptions;
            // The key pairs the language name with the C# version, for example "C#|CSharp8". For
            // Visual Basic the parse options are not C# ones, so the key ends with a bare
            // separator and one feature serves every VB project.
            string key = language + "|" + csOptions?.LanguageVersion;
            // When two callers miss at the same time, each creates a feature and the later
            // AddOrUpdate replaces the earlier one. The indexer then returns whichever feature is
            // stored.
            if (!featuresByLanguage.ContainsKey(key)) {
                var feature = CreateLanguageFeature(language);
                featuresByLanguage.AddOrUpdate(key, feature, (lang, oldFeature) => {
                    return feature;
                });
            }
            return featuresByLanguage[key];
        }
        /// <summary>
        /// Returns null as soon as the document, semantic model, root, text view or caret is
        /// missing. Each of these is fetched synchronously on every call.
        /// </summary>
        NamingSuggestionsContext GetContext() {
            Document document = ActiveContext.GetActiveDocument();
            if (document == null)
                return null;
            SemanticModel semantic = document.GetSemanticModelSync();
            if (semantic == null)
                return null;
            SyntaxNode root = document.GetSyntaxRootSync();
            if (root == null)
                return null;
            ITextView textView = ActiveContext.GetActiveTextView();
            if (textView == null || textView.Caret == null)
                return null;
            // The span is empty at the caret. FindNode returns the node covering that point,
            // ignoring trivia, and takes the outer node when several share the same span.
            int position = textView.Caret.CaretPosition;
            TextSpan span = TextSpan.FromBounds(position, position);
            SyntaxNode node = root.FindNode(span, false, false);
            if (node == null)
                return null;
            return new NamingSuggestionsContext(document, semantic, root, node, span);
        }
        /// <summary>
        /// Returns false when the language is unknown or the caret context is incomplete, before
        /// the feature is consulted.
        /// </summary>
        public bool ShouldBeAvailable(TriggerType triggerType) {
            var feature = GetLanguageFeature();
            if (feature == null)
                return false;
            var context = GetContext();
            if (context == null)
                return false;
            return feature.IsAvailable(context, triggerType);
        }
        public NamingSuggestionsTypeContext GetTypeContext() {
            var feature = GetLanguageFeature();
            if (feature == null)
                return null;
            var context = GetContext();
            if (context == null)
                return null;
            return feature.GetTypeContext(context);
        }
        public SyntaxToken GetValidIdentifierToken() {
            var feature = GetLanguageFeature();
            if (feature == null)
                return default(SyntaxToken);
            var context = GetContext();
            if (context == null)
                return default(SyntaxToken);
            return feature.GetValidIdentifierToken(context);
        }
        /// <summary>
        /// Renames the symbol bound to the node at the caret throughout the solution, blocking
        /// until Roslyn's Renamer finishes. It then applies the changed solution under the
        /// "NamingSuggestion" label. It returns false and changes nothing when the name is empty or
        /// any of the context, symbol, solution or workspace options is missing.
        /// </summary>
        public bool CommitCompletion(string newName) {
            if (String.IsNullOrEmpty(newName))
                return false;
            var context = GetContext();
            if (context == null)
                return false;
            if (context.Semantic == null)
                return false;
            if (context.Node == null)
                return false;
            var symbol = context.Semantic.GetSymbolExt(context.Node);
            if (symbol == null)
                return false;
            var solution = context.Document?.Project?.Solution;
            if (solution == null)
                return false;
            if (solution.Workspace?.Options == null)
                return false;
            var result = Renamer.RenameSymbolAsync(solution, symbol, newName, solution.Workspace.Options).WaitForResult();
            CodeActionHandler.Apply(result, "NamingSuggestion");
            return true;
        }
        /// <summary>
        /// Because this is an iterator, the caret context is read when enumeration starts, not when
        /// the method is called. Names come from every symbol in scope at the caret except types
        /// and blank names. Duplicate names are not removed.
        /// </summary>
        public IEnumerable<string> LookupAlreadyUsedNames() {
            var context = GetContext();
            if (context == null)
                yield break;
            var symbols = context.Semantic.LookupSymbols(context.Span.Start);
            foreach (var item in symbols) {
                if (item is ITypeSymbol)
                    continue;
                if (String.IsNullOrWhiteSpace(item.Name))
                    continue;
                yield return item.Name;
            }
        }
    }
}
