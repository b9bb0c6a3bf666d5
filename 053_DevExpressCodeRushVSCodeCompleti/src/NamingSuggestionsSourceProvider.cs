/*
 * Exports a completion source provider for Roslyn language buffers, ordered after the Roslyn
 * completion presenter. It creates a naming suggestions source only for C# and Visual Basic
 * documents.
 */
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Utilities;
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Text;
using DevExpress.CodeRush.CodeCompletion.NamingSuggestions;
using DevExpress.CodeRush.CodeCompletion.NamingSuggestions.Statistics;
using DevExpress.CodeRush.VisualStudio.TextEditor;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.CodeCompletion.NamingSuggestions.Options;

namespace DevExpress.CodeRush.VSCodeCompletion.NamingSuggestions {
	[Export(typeof(ICompletionSourceProvider))]
	[ContentType("Roslyn Languages")]
	[Name("CRRNamingSuggestionsSourceProvider")]
	[Order(After = "Roslyn Completion Presenter")]
	class NamingSuggestionsSourceProvider : ICompletionSourceProvider {
		[Import]
		internal INamingSuggestionsService Service { get; set; }
		[Import]
		internal INameSuggesterService NameSuggester { get; set; }
		[Import]
		internal INamingSuggestionsStatsService StatsService { get; set; }
		[Import]
		internal INamingSuggestionsManagerContextFactory ContextFactory { get; set; }
		[Import]
		internal INamingSuggestionsOptionsProvider OptionsProvider { get; set; }
		[Import]
		internal IActiveContextServices ActiveContext { get; set; }
		public ICompletionSource TryCreateCompletionSource(ITextBuffer textBuffer) {
			// A null buffer is passed on as null, and any language other than the two exact
			// strings checked below gets no source.
			string language = ActiveContext.GetActiveDocumentLanguage(textBuffer != null ? textBuffer.ToCRTextBuffer() : null);
			if(language != "C#" && language != "Visual Basic")
				return null;
			// Each source gets its own NamingSuggestionsManager, while the imported services and
			// the context factory are shared across buffers.
			return new NamingSuggestionsSource(new NamingSuggestionsManager(StatsService, NameSuggester), ContextFactory, language, OptionsProvider);
		}
	}
}
