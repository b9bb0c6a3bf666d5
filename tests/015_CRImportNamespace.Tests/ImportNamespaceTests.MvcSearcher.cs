using System.Linq;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;
using ObreRio.Searchers;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace ImportNamespaceTests {
	/// <summary>106's MVC searcher, as the core asks it, on C# of an MVC project open in the editor.</summary>
	public partial class ImportNamespaceTests {
		const string MvcCode = "namespace System.Web.Mvc { public class Controller { } }\n"
			+ "static class Links { public static string ActionLink(string linkText, string actionName, string controllerName) { return null; } }\n"
			+ "class HomeController : System.Web.Mvc.Controller\n{\n"
			+ "  public object Index() { return null; }\n"
			+ "  public object About() { return Links.ActionLink(\"Back\", \"Index\", \"Home\"); }\n}";

		static EditorDocument OpenInMvcProject(string name, string code) {
			EditorDocument document = OpenInProject(name, code);
			ProjectElement project = (ProjectElement)CodeRush.Source.ActiveFileNode.Project;
			project.SetProjectTypeGuids("{E3E379DF-F4C6-4180-9B81-6769533ABE47}");
			return document;
		}

		[Fact]
		public void MvcSearchers_FromAnActionOrController_FindTheirDeclarations_TheControllersRenameKeepsItsSuffix() {
			StartEditor();
			using (MvcSearcherPlugIn plugIn = new MvcSearcherPlugIn()) {
				plugIn.InitializePlugIn();
				try {
					EditorDocument document = OpenInMvcProject("HomeController.cs", MvcCode);
					// Not offered on a method of no controller.
					Assert.Null(SearchAt("MVC Action References Searcher", document, 2, 45));
					// Offered on an action (a public method of a controller) and on the string naming it, not on the link's
					// text; from the action, its declaration. (The strings naming it are found through the calls of ActionLink,
					// which 044's reference search finds none of in the editor stand-in's solution, as for the property searcher.)
					Assert.Equal(new[] { "5,17-5,22" }, SearchAt("MVC Action References Searcher", document, 5, 18));
					Assert.NotNull(SearchAt("MVC Action References Searcher", document, 6, 59));
					Assert.Null(SearchAt("MVC Action References Searcher", document, 6, 52));
					// The controller searcher is offered on the string after the action's, which names the controller, not on the action's.
					Assert.NotNull(SearchAt("MVC Controller References Searcher", document, 6, 68));
					Assert.Null(SearchAt("MVC Controller References Searcher", document, 6, 59));
					// The controller from its declaration; a rename changes the name without its Controller suffix.
					Assert.Equal(new[] { "3,7-3,21" }, SearchAt("MVC Controller References Searcher", document, 3, 9));
					SearchProvider controllers = (SearchProvider)CodeRush.Searchers.Get("MVC Controller References Searcher");
					SourceRange renamed = controllers.SearchReferenceRanges(SearchTarget.Rename).Single().Range;
					Assert.Equal("3,7-3,11", string.Format("{0},{1}-{2},{3}", renamed.Start.Line, renamed.Start.Offset, renamed.End.Line, renamed.End.Offset));
				}
				finally {
					plugIn.FinalizePlugIn();
				}
			}
		}
	}
}

namespace ImportNamespaceTests {
	/// <summary>015's show metrics: its action turns the metrics on, and a method is decorated with a tile of the shown metric.</summary>
	public partial class ImportNamespaceTests {
		[Fact]
		public void ShowMetrics_WhenToggledOn_DecoratesAMethodWithItsShownMetric_NotAnInterfaceMember() {
			StartEditor();
			EditorDocument document = Editor.Open("Metrics.cs", "class C\n{\n  int F(int a) { if (a > 0 && a < 9) return 1; return 0; }\n}\ninterface I\n{\n  int G();\n}");
			Editor.Activate(document);
			SourceFile file = (SourceFile)CodeRush.Source.ActiveFileNode;
			LanguageElement[] methods = new ElementEnumerable(file, LanguageElementType.Method, true).Cast<LanguageElement>().ToArray();
			MivoVo.CoreMetricsPlugIn metrics = new MivoVo.CoreMetricsPlugIn();
			using (CR_ShowMetrics.ShowMetricPlugIn plugIn = new CR_ShowMetrics.ShowMetricPlugIn()) {
				try {
					// the option page's storage starts off; the action turns it on (and stores it)
					CR_ShowMetrics.Settings.Load();
					bool wasOn = CR_ShowMetrics.Settings.Enabled;
					if (wasOn)
						CodeRush.Actions.Get("ToggleShowMetrics").DoExecute();
					Assert.Empty(Decorate(document, methods[0]));
					CodeRush.Actions.Get("ToggleShowMetrics").DoExecute();
					Assert.True(CR_ShowMetrics.Settings.Enabled);
					CR_ShowMetrics.Settings.Load();
					Assert.True(CR_ShowMetrics.Settings.Enabled);
					// the if and the && each add a path: complexity 3
					TextDocumentTile tile = Assert.IsAssignableFrom<TextDocumentTile>(Assert.Single(Decorate(document, methods[0])));
					Assert.Equal("3", tile.Object);
					Assert.Same(plugIn, tile.Master);
					Assert.Empty(Decorate(document, methods[1]));
					CodeRush.Actions.Get("ToggleShowMetrics").DoExecute();
					Assert.False(CR_ShowMetrics.Settings.Enabled);
				}
				finally {
					plugIn.FinalizePlugIn();
					metrics.FinalizePlugIn();
				}
			}
		}

		static System.Collections.Generic.IEnumerable<object> Decorate(EditorDocument document, LanguageElement element) {
			DecorateLanguageElementEventArgs args = new DecorateLanguageElementEventArgs(CodeRush.Documents.ActiveTextDocument, null, null, element);
			typeof(EventNexus).GetMethod("OnDecorateLanguageElement", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, new object[] { null, args });
			System.Collections.IEnumerable added = args.Adornments[DevExpress.ZenmeRix.Adornments.ZenmeRixAdornmentLayers.Editor];
			return added == null ? new object[0] : added.Cast<object>();
		}
	}
}
