/*
 * Base fixture that builds design-time completion data and a view model wired to it. The set
 * helpers return one set, or two sets that share the same two completions. GetIntelliRushViewModel
 * wraps the sets in a design-time session, registers a test context built on that same session,
 * and then assigns the session to the view model.
 */
using NUnit.Framework;
using System.Collections.Generic;
using Microsoft.VisualStudio.Language.Intellisense;

namespace DevExpress.IntelliRush.Core.Tests {
	[TestFixture]
	public class ViewModelTestFixture {
		protected CompletionSet GetCompletionSet() {
			var completions = new List<Completion>();
			completions.Add(new Completion("ApplyTemplate"));
			completions.Add(new Completion("Template"));
			return new DesigTimeCompletionSet("moniker", "Set1", null, completions, new Completion[] { });
		}
		protected List<CompletionSet> GetCompletionSets() {
			var completions = new List<Completion>();
			// Both sets receive this one list, so they hold the same completion objects, and each
			// completion carries a distinct IconAutomationText value.
			completions.Add(new Completion("ApplyTemplate") {IconAutomationText = "72"});
			completions.Add(new Completion("Template") { IconAutomationText = "106" });
			var set1 = new DesigTimeCompletionSet("moniker", "Set1", null, completions, new Completion[] { });
			var set2 = new DesigTimeCompletionSet("moniker", "Set2", null, completions, new Completion[] { });
			return new List<CompletionSet>() {set1, set2};
		}
		protected IntelliRushViewModel GetIntelliRushViewModel(List<CompletionSet> completionSets) {
			DesignTimeCompletionSession session = new DesignTimeCompletionSession(completionSets);
			TestIntelliRushSessionContext context = new TestIntelliRushSessionContext(session);
			IntelliRushViewModel viewModel = new IntelliRushViewModel();
			viewModel.RegisterService(context);
			viewModel.Session = session;
			return viewModel;
		}
		/// <summary>
		/// Builds a session containing only the set named Set1 and returns the view model's
		/// selected completion set.
		/// </summary>
		protected CompletionSetViewModel GetCompletionSetViewModel(string name = "All") {
			var set = GetCompletionSet();
			var result = GetIntelliRushViewModel(new List<CompletionSet>() { set });
			return result.SelectedCompletionSet;
		}
	}
}
