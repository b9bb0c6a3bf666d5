/*
 * Produces name suggestions for the declaration at the caret. The naming service supplies the
 * declared type and the names already visible there. These feed a NameSuggesterOptionsBuilder for
 * the active language, and NameSuggester turns the type symbol, options and typed prefix into
 * candidate names. The result bundles all candidates with the first one as the best match.
 */
using Microsoft.CodeAnalysis;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Rename;
using Microsoft.CodeAnalysis.Text;
using Microsoft.CodeAnalysis.VisualBasic;
using System;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.CSharp;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeAnalysis.LanguageSyntax;
using DevExpress.CodeAnalysis.Refactorings;
using DevExpress.CodeAnalysis.Workspaces;
using System.ComponentModel.Composition;
using DevExpress.CodeRush.CodeCompletion;
using DevExpress.CodeRush.CodeCompletion.NamingSuggestions.Suggester;

namespace DevExpress.CodeRush.CodeCompletion.NamingSuggestions {
    [Export(typeof(INameSuggesterService))]
    public class NameSuggesterService : INameSuggesterService {
        [Import]
        internal INamingSuggestionsService Service { get; set; }
        /// <summary>
        /// Returns null when there is no recognizable declaration at the caret, when the builder
        /// yields no options, or when any step throws. Exceptions are logged, not propagated to the
        /// caller.
        /// </summary>
        public NamingSuggestionsResult Suggest(string prefix) {
            try {
                NamingSuggestionsTypeContext typeContext = Service.GetTypeContext();
                if (typeContext == null)
                    return null;
                NameSuggesterOptionsBuilder builder = new NameSuggesterOptionsBuilder(typeContext.Language);
                IEnumerable<string> used = Service.LookupAlreadyUsedNames();
                // Every name already in scope at the caret is added to the builder's Reserved
                // collection before the options are built.
                foreach (var item in used)
                    builder.Reserved.Add(item);
                NameSuggesterOptions options = builder.Build(typeContext.DeclarationType, prefix);
                if (options == null)
                    return null;
                var suggestions = NameSuggester.Suggest(typeContext.TypeSymbol, options, prefix);
                // FirstOrDefault makes the best match null when the suggester returns no names.
                return new NamingSuggestionsResult(suggestions, suggestions.FirstOrDefault());
            }
            catch (Exception ex) {
                Log.SendException(ex);
                return null;
            }
        }
    }
}
