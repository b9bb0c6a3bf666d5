/*
 * Runs when Visual Studio creates a text view and, for C# or Visual Basic documents, attaches a
 * naming-suggestions command handler to that view. The services imported through MEF are passed to
 * a new command processor, together with its own suggestions manager and session size handler. The
 * processor is then handed to the handler, which is stored in the view's property bag.
 */
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Utilities;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.CodeCompletion.NamingSuggestions;
using Microsoft.VisualStudio.TextManager.Interop;
using DevExpress.CodeRush.Foundation.CommandHandler;
using DevExpress.CodeRush.CodeCompletion.NamingSuggestions.Options;
using DevExpress.CodeRush.CodeCompletion.NamingSuggestions.Statistics;
using DevExpress.CodeRush.VisualStudio;
using DevExpress.CodeRush.VisualStudio.TextEditor;
using Microsoft.VisualStudio.Text.Editor;

namespace DevExpress.CodeRush.VSCodeCompletion.NamingSuggestions {
	[Export(typeof(IVsTextViewCreatedHandler))]
	[Name("CRRNamingSuggestionsCreatedHandler")]
	[Order(Before = "IntelliRushTextViewCreationHandler")]
	internal class NamingSuggestionsVsTextViewCreatedHandler : IVsTextViewCreatedHandler {
		[Import]
		internal ICompletionBroker CompletionBroker { get; set; }
		[Import]
		internal INamingSuggestionsService Service { get; set; }
		[Import]
		internal INameSuggesterService NameSuggester { get; set; }
		[Import]
		internal INamingSuggestionsStatsService StatsService { get; set; }
		[Import]
		internal ICompletionServices CompletionService { get; set; }
		[Import]
		internal ICommandHandlerHelper CommandHelper { get; set; }
		[Import]
		internal IActiveContextServices ActiveContext { get; set; }
		[Import]
		internal INamingSuggestionsManagerContextFactory ContextFactory { get; set; }
		[Import]
		internal INamingSuggestionsOptionsProvider OptionsProvider { get; set; }

		public void Handle(IVsTextView textViewAdapter, IWpfTextView wpfView) {
			string language = ActiveContext.GetActiveDocumentLanguage(wpfView?.ToCRTextView()?.TextBuffer);
			// Any other language value, including null, returns before any processor or handler is
			// built.
			if(language != "C#" && language != "Visual Basic")
				return;
			var processor = new NamingSuggestionsCommandProcessor(wpfView, CompletionBroker, CompletionService, Service, new NamingSuggestionsManager(StatsService, NameSuggester), new SessionSizeHandler(), ContextFactory);
			// The factory runs only when the view holds no handler of this type yet, so repeated
			// calls keep the first handler attached.
			wpfView.Properties.GetOrCreateSingletonProperty(() => new NamingSuggestionsCommandHandler(textViewAdapter, language, OptionsProvider, CommandHelper, processor));
		}
	}
}
