using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.CodeCompletion.NamingSuggestions;
using DevExpress.CodeRush.CodeCompletion.NamingSuggestions.Statistics;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Utilities;
using Moq;
using Xunit;
using CR = DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.VSCodeCompletion.NamingSuggestions.Tests {
	public class NamingSuggestionsSourceTests {
		/// <summary>WPF's PresentationCore, which Mono lacks (the SDK's completion entries hold its image type), is its stand-in.</summary>
		static NamingSuggestionsSourceTests() {
			AppDomain.CurrentDomain.AssemblyResolve += (sender, args) => {
				if (new AssemblyName(args.Name).Name != "PresentationCore")
					return null;
				string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WpfStandIn", "PresentationCore.dll");
				return File.Exists(path) ? Assembly.LoadFrom(path) : null;
			};
		}

		const string Used = "class A {\n\tvoid M() {\n\t\tstring customerName = null;\n\t\tstring customerCode = null;\n\t\tstring title = customerName;\n\t\tint customerCount = 0;\n\t}\n\tvoid N() {\n\t\tstring customerCode = null;\n\t}\n}";
		const string Active = "class B {\n\tvoid M() {\n\t\tstring cust\n\t}\n}";

		[Fact]
		public void ADeclarationIsOfferedTheNamesTheSolutionGivesItsTypeMostUsedFirst() {
			var workspace = new AdhocWorkspace();
			Project project = workspace.AddProject("Names", LanguageNames.CSharp);
			workspace.TryApplyChanges(project.Solution);
			workspace.AddDocument(project.Id, "A.cs", SourceText.From(Used));

			var activeContext = new Mock<IActiveContextServices>();
			activeContext.Setup(c => c.GetActiveDocumentLanguage(It.IsAny<CR.ITextBuffer>())).Returns("C#");
			// The caret's context: the view's caret can't be had under Mono (WPF's imaging in its signature), so the
			// context that 053's factory makes from it is handed in: "cust" typed as the name of a string local.
			var buffer = new EditorTextModel.TextBuffer(Active);
			int start = Active.IndexOf("cust");
			var context = new NamingSuggestionsManagerContext(TriggerType.CharTyped, buffer.CurrentSnapshot.CreateTrackingSpan(start, 4, SpanTrackingMode.EdgeInclusive),
				"cust", string.Empty, new NamingSuggestionsTypeContext(null, "string", DeclarationType.Local, LanguageNames.CSharp));
			var contextFactory = new Mock<INamingSuggestionsManagerContextFactory>();
			contextFactory.Setup(f => f.CreateContext(It.IsAny<ICompletionSession>())).Returns(context);
			contextFactory.Setup(f => f.ShouldBeAvailable(It.IsAny<ICompletionSession>())).Returns(true);

			// The parts as the IDE's MEF joins them.
			var catalog = new AggregateCatalog(new AssemblyCatalog(typeof(INamingSuggestionsService).Assembly),
				new TypeCatalog(typeof(NamingSuggestionsManager).Assembly.GetType(typeof(NamingSuggestionsManager).Namespace + ".NamingSuggestionsSourceProvider")));
			var container = new CompositionContainer(catalog);
			container.ComposeExportedValue(activeContext.Object);
			container.ComposeExportedValue(contextFactory.Object);
			container.GetExportedValue<INamingSuggestionsStatsService>().CollectProject(workspace.CurrentSolution.GetProject(project.Id)).Wait();
			ICompletionSourceProvider provider = container.GetExportedValues<ICompletionSourceProvider>().Single();

			var session = new Mock<ICompletionSession>();
			session.Setup(s => s.Properties).Returns(new PropertyCollection());
			session.Setup(s => s.CompletionSets).Returns(new ReadOnlyObservableCollection<CompletionSet>(new ObservableCollection<CompletionSet>()));
			var sets = new List<CompletionSet>();
			provider.TryCreateCompletionSource(buffer).AugmentCompletionSession(session.Object, sets);

			CompletionSet set = Assert.Single(sets);
			Assert.Equal(new[] { "customerCode", "customerName" }, set.Completions.Select(c => c.DisplayText));
			Assert.Equal("customerCode", set.SelectionStatus.Completion.DisplayText);
			Assert.False(set.SelectionStatus.IsSelected);
			Assert.Equal("cust", set.ApplicableTo.GetText(buffer.CurrentSnapshot));
		}
	}
}
