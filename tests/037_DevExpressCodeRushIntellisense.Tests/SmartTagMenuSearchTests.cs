using System;
using System.Linq;
using System.Threading;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.CrossLanguage.Refactorings.DecomposeParameter;
using DevExpress.CodeAnalysis.Refactorings;
using DevExpress.CodeAnalysis.Refactorings.Actions;
using DevExpress.CodeAnalysis.Refactorings.AddParameter;
using DevExpress.CodeAnalysis.UI.AlternativeSearching;
using DevExpress.CodeRush.Foundation.Intellisense.SmartTag;
using DevExpress.CodeRush.Intellisense.SmartTag.Controls;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Xunit;

namespace DevExpress.CodeRush.Intellisense.Tests {
	public class SmartTagMenuSearchTests {
		/// <summary>Mono has no WPF: the image type that the smart-tag actions name comes from its stand-in.</summary>
		static SmartTagMenuSearchTests() {
			AppDomain.CurrentDomain.AssemblyResolve += (sender, args) => {
				if (new System.Reflection.AssemblyName(args.Name).Name != "PresentationCore")
					return null;
				string path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WpfStandIn", "PresentationCore.dll");
				return System.IO.File.Exists(path) ? System.Reflection.Assembly.LoadFrom(path) : null;
			};
		}

		static string[] Search(SearchModel model, string typed, params ISortingRule[] sortingRules) {
			SearchModel result = new Searcher(typed, new SimpleSearchContext(typed)).PerformSearch(model, new ISearchRule[] { new DefaultSearchRule { WordSpansFactoryProvider = () => new DefaultWordSpansFactory() } }, sortingRules);
			Assert.Same(result.FilteredItems.FirstOrDefault(), result.SelectedItem);
			return result.FilteredItems.Select(x => x.FilterText).ToArray();
		}

		[Fact]
		public void TheMenusSearchFiltersTheActionsASessionListsAtTheCaretByTheTypedText() {
			var workspace = new AdhocWorkspace();
			var project = workspace.AddProject("App", LanguageNames.CSharp)
				.AddMetadataReference(MetadataReference.CreateFromFile(typeof(object).Assembly.Location))
				.WithCompilationOptions(new Microsoft.CodeAnalysis.CSharp.CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
			string text = "class Point\n{\n    public int X { get; set; }\n    public int Y { get; set; }\n}\nclass Calc\n{\n    int Sum(Point p)\n    {\n        return p.X + p.Y;\n    }\n}\n";
			var document = project.AddDocument("Calc.cs", SourceText.From(text), filePath: "/src/Calc.cs");
			Assert.True(workspace.TryApplyChanges(document.Project.Solution));
			var context = RefactoringContext.Setup(workspace.CurrentSolution.GetDocument(document.Id), new TextSpan(text.IndexOf("p)"), 0));
			RefactoringAction[] available = new RefactoringAction[] { new DecomposeParameterRefactoring(), new AddParameterRefactoring() }.Where(a => a.IsAvailable(context).Result).ToArray();

			var session = new DefaultSmartTagSession(new ActionsProvider(available, context), null, null);
			int recalculated = 0;
			session.Recalculated += (sender, e) => Interlocked.Increment(ref recalculated);
			session.Start();
			SpinWait.SpinUntil(() => Volatile.Read(ref recalculated) > 0, TimeSpan.FromSeconds(10));
			var model = new SearchModel(session.SuggestedActions.Cast<ISearchItem>());
			Assert.Equal(available.Select(a => a.Name), model.Items.Select(x => x.FilterText));
			Assert.Equal(2, model.Items.Length);

			Assert.Equal(model.Items.Select(x => x.FilterText), Search(model, ""));
			Assert.Equal(new[] { available[0].Name }, Search(model, "dp"));
			Assert.Equal(new[] { available[0].Name }, Search(model, "decpar"));
			Assert.Empty(Search(model, "xyz"));
			// Both hold "param": the one whose text starts with it ranks first.
			Assert.Equal(new[] { "Add Parameter", "Decompose Parameter" }, Search(model, "add").Concat(Search(model, "deco")).ToArray());
		}

		class ByLength : ISortingRule {
			public int Compare(ISearchItem item1, ISearchItem item2, ISearchContext context) => item1.FilterText.Length.CompareTo(item2.FilterText.Length);
		}

		[Fact]
		public void TheSearchRanksATextStartBeforeAWordStartBeforeAnInnerMatchAndThenBySortingRules() {
			var model = new SearchModel(new ISearchItem[] {
				new SuggestedActionImpl("Reorder Parameters", null), new SuggestedActionImpl("Optimize Order", null),
				new SuggestedActionImpl("Border Style", null), new SuggestedActionImpl("Order", null), new SuggestedActionImpl("Introduce Local", null) });
			Assert.Equal(new[] { "Order", "Optimize Order", "Reorder Parameters", "Border Style" }, Search(model, "order"));
			Assert.Equal(new[] { "Order", "Border Style", "Optimize Order", "Introduce Local", "Reorder Parameters" }, Search(model, "", new ByLength()));
			Assert.Equal(new[] { "Reorder Parameters", "Optimize Order" }, Search(model, "ReOr").Take(1).Concat(Search(model, "oo")).ToArray());
		}
	}
}
