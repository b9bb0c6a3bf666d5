using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Threading;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.References;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Foundation.Actions;
using DevExpress.CodeRush.Foundation.References;
using DevExpress.CodeRush.Foundation.References.ViewModels;
using DevExpress.CodeRush.References.Actions;
using DevExpress.CodeRush.References.UI.ViewModels;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.Wpf.TreeView.ViewModel;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Moq;
using Xunit;

namespace DevExpress.CodeRush.References.Tests {
	public class ReferencesTests {
		/// <summary>WPF's PresentationCore, which Mono lacks (the editor's views name its image type), is its stand-in.</summary>
		static ReferencesTests() {
			System.AppDomain.CurrentDomain.AssemblyResolve += (sender, args) => {
				if (new System.Reflection.AssemblyName(args.Name).Name != "PresentationCore")
					return null;
				string path = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "WpfStandIn", "PresentationCore.dll");
				return System.IO.File.Exists(path) ? System.Reflection.Assembly.LoadFrom(path) : null;
			};
		}

		const string Shapes = "namespace Shapes\r\n{\r\n    public class Counter\r\n    {\r\n        public int Count;\r\n        public void Add() { Count++; }\r\n    }\r\n}\r\n";
		const string App = "using Shapes;\r\nnamespace App\r\n{\r\n    class Program\r\n    {\r\n        static void Main()\r\n        {\r\n            var c = new Counter();\r\n            c.Count = 2;\r\n            System.Console.WriteLine(c.Count);\r\n        }\r\n    }\r\n}\r\n";

		// The IDE's services over a workspace built from C# text: the active document and its focused view, whose caret
		// moves and whose selection is kept as the editor would.
		static Mock<IActiveContextServices> Open(string file, int caret, out Solution solution, out int[] selection) {
			var workspace = new AdhocWorkspace();
			Project project = workspace.AddProject("Demo", LanguageNames.CSharp)
				.AddMetadataReference(MetadataReference.CreateFromFile(typeof(object).Assembly.Location));
			project = project.AddDocument("Shapes.cs", SourceText.From(Shapes), filePath: "Shapes.cs").Project;
			project = project.AddDocument("App.cs", SourceText.From(App), filePath: "App.cs").Project;
			Assert.True(workspace.TryApplyChanges(project.Solution));
			solution = workspace.CurrentSolution;
			Document document = solution.Projects.Single().Documents.Single(d => d.Name == file);

			int position = caret;
			int[] selected = selection = new int[2];
			var view = new Mock<ITextView>();
			view.Setup(v => v.Caret.CaretPosition).Returns(() => position);
			view.Setup(v => v.Caret.MoveTo(It.IsAny<int>())).Callback<int>(p => position = p);
			view.Setup(v => v.Selection.Select(It.IsAny<int>(), It.IsAny<int>())).Callback<int, int>((a, b) => { selected[0] = a; selected[1] = b; });
			view.Setup(v => v.IsActive).Returns(true);
			view.Setup(v => v.IsFocused).Returns(true);
			var textDocument = new Mock<ITextDocument>();
			textDocument.Setup(d => d.FilePath).Returns(file);
			textDocument.Setup(d => d.GetAllViews()).Returns(new[] { view.Object });
			textDocument.As<ICodeAnalysisDocumentProvider>().Setup(p => p.GetDocument()).Returns(document);
			var context = new Mock<IActiveContextServices>();
			context.Setup(c => c.GetActiveProject()).Returns(document.Project);
			context.Setup(c => c.GetActiveDocument()).Returns(document);
			context.Setup(c => c.GetActiveTextDocument()).Returns(textDocument.Object);
			context.Setup(c => c.GetActiveTextView()).Returns(view.Object);
			context.Setup(c => c.GetActiveNode(textDocument.Object, view.Object, It.IsAny<CancellationToken>()))
				.Returns(() => System.Threading.Tasks.Task.FromResult(document.GetSyntaxRootAsync().Result.FindToken(position).Parent));
			return context;
		}

		// The references window's engine over the references search on Roslyn, its search started by the window's sessions.
		static SessionsViewModel SearchAt(string file, int caret) {
			Mock<IActiveContextServices> context = Open(file, caret, out Solution solution, out _);
			// WPF doesn't load under Mono, so the engine's imports that name its types (fonts, tool windows) can't be
			// composed here: the engine gets the services its search imports as the composition would set them.
			var references = new ReferencesServices { Solutions = Mock.Of<ISolutionServices>(s => s.ActiveSolution == solution) };
			IDocumentManager manager = new ReferencesWindowEngine { ActiveContext = context.Object, References = references, Solutions = references.Solutions };

			var sessions = new SessionsViewModel(manager) { Options = new SessionsOptions { ScopeFilter = new ScopeFilterOptions { ShowFile = true, ShowMember = true } } };
			var ready = new ManualResetEventSlim();
			sessions.SessionReady += (s, e) => ready.Set();
			sessions.StartNewReferencesSession();
			Assert.True(ready.Wait(120000), "the search didn't finish");
			return sessions;
		}

		static string Usage(ILocationInfo location) {
			location.Properties.TryGetProperty("UsageType", out UsageType usage);
			return usage.ToString();
		}

		[Fact]
		public void TheReferencesOfTheFieldAtTheCaretAreListedByFileAndMember() {
			SessionsViewModel sessions = SearchAt("App.cs", App.IndexOf("c.Count = 2") + 3);
			SessionViewModel session = sessions.ActiveSession;
			Assert.Equal("Count", session.Name);
			Assert.Equal(new[] {
				"Shapes.cs 5 public int Count; Declaration",
				"Shapes.cs 6 public void Add() { Count++; } ReadWrite",
				"App.cs 9 c.Count = 2; Write",
				"App.cs 10 System.Console.WriteLine(c.Count); Read" },
				session.GetLocations().Select(l => $"{l.FilePath} {l.Line} {l.LineText.Trim()} {Usage(l)}"));
			// The tree: a row per file, under it a row per member (the declaration under its own), then the places.
			var files = session.Model.FilteringModel.Symbols.Cast<LocationParentViewModel>().ToList();
			Assert.Equal(new[] { "Shapes.cs", "App.cs" }, files.Select(f => f.DisplayName));
			Assert.Equal(new[] { "Count", "Add" }, files[0].Children.Select(c => c.DisplayName));
			Assert.Equal(new[] { "Main" }, files[1].Children.Select(c => c.DisplayName));
			Assert.Equal(2, ((LocationParentViewModel)files[1].Children[0]).LocationsCount);
		}

		[Fact]
		public void SteppingThroughThePlacesWrapsAroundAndFilteringDropsTheOthers() {
			SessionsViewModel sessions = SearchAt("Shapes.cs", Shapes.IndexOf("Counter"));
			SessionViewModel session = sessions.ActiveSession;
			Assert.Equal("Counter", session.Name);
			Assert.Equal(2, session.GetLocations().Count());
			var first = (LocationViewModel)sessions.SelectNextLocation();
			Assert.Equal(3, first.Location.Line);
			var second = (LocationViewModel)sessions.SelectNextLocation();
			Assert.Equal(8, second.Location.Line);
			Assert.Same(first.Location, ((LocationViewModel)sessions.SelectNextLocation()).Location);
			Assert.Same(second.Location, ((LocationViewModel)sessions.SelectPrevLocation()).Location);
			session.Model.FilteringModel.Pattern = "new";
			Assert.Equal(new[] { "var c = new Counter();" },
				session.Model.FilteringModel.Symbols.SelectMany(Leaves).Select(r => r.DisplayName));
		}

		[Fact]
		public void NextAndPreviousReferenceSelectTheSymbolsOtherReferencesInTheFileWrappingAround() {
			int first = App.IndexOf("Count = 2"), second = App.IndexOf("Count)");
			Mock<IActiveContextServices> context = Open("App.cs", first + 2, out Solution solution, out int[] selection);
			var catalog = new TypeCatalog(typeof(NextReferenceAction), typeof(PrevReferenceAction), typeof(NextReferenceEngine), typeof(ReferencesServices));
			var container = new CompositionContainer(catalog);
			container.ComposeExportedValue(context.Object);
			container.ComposeExportedValue(Mock.Of<ISolutionServices>(s => s.ActiveSolution == solution));
			var actions = container.GetExportedValues<IAction>().ToDictionary(a => a.ActionName);
			void Run(string name, int expected) {
				var info = new ActionExecuteInfo();
				actions[name].DoExecute(info);
				Assert.True(info.Handled, name);
				Assert.Equal(new[] { expected, expected + "Count".Length }, selection);
			}
			Run("NextReference", second);
			Run("NextReference", first);
			Run("PreviousReference", second);
		}

		static System.Collections.Generic.IEnumerable<TreeViewItemViewModel> Leaves(TreeViewItemViewModel row) {
			return row.Children.Count == 0 ? new[] { row } : row.Children.SelectMany(Leaves);
		}
	}
}
