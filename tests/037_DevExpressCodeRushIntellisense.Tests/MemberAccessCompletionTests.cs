using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Windows.Input;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Foundation.CodeCompletion;
using DevExpress.CodeRush.Intellisense.UI;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Moq;
using Xunit;

namespace DevExpress.CodeRush.Intellisense.Tests {
	public class MemberAccessCompletionTests {
		const string Code = @"class Animal {
	public void Feed() { }
	public void Feed(int portions) { }
	public string Name;
}
class Dog : Animal {
	public static Dog Create() { return null; }
	public void Bark() { }
	public System.Action<int> Wag;
}
class C {
	void M(Dog dog) {
		dog.|
	}
}";

		[Fact]
		public void TheEntriesOfAMemberAccessGetTheirOverloadsAndTheirTypesInTheHierarchyColumn() {
			int caret = Code.IndexOf('|');
			var workspace = new AdhocWorkspace();
			Project project = workspace.AddProject("Completion", LanguageNames.CSharp)
				.AddMetadataReference(MetadataReference.CreateFromFile(typeof(object).Assembly.Location));
			workspace.TryApplyChanges(project.Solution);
			Document document = workspace.AddDocument(project.Id, "C.cs", SourceText.From(Code.Remove(caret, 1)));
			// The editor's caret in the parsed document, as the engine's active context reports it.
			var activeContext = new Mock<IActiveContextServices>();
			activeContext.Setup(x => x.GetActiveDocument()).Returns(document);
			activeContext.Setup(x => x.GetSelectionSpan()).Returns(new TextSpan(caret, 0));
			var container = new CompositionContainer(new TypeCatalog(typeof(WorkspaceState), typeof(OverloadSearcher), typeof(HierarchyTypeOrganizer)));
			container.ComposeExportedValue(activeContext.Object);
			var searcher = container.GetExportedValue<IOverloadSearcher>();
			var organizer = container.GetExportedValue<IHierarchyTypeOrganizer>();

			Assert.Equal(new[] { "Feed(int portions)", "Feed()" }, searcher.GetOverloads("Feed", CompletionType.Method).Select(m => m.ToString()).OrderByDescending(s => s.Length));
			Assert.Equal("Wag(int obj)", searcher.GetOverloads("Wag", CompletionType.Method).Single().ToString());
			// A static member is no entry of an instance's member access.
			Assert.Empty(searcher.GetOverloads("Create", CompletionType.Method));

			var typeMap = searcher.GetCompletionTypeMap(new[] { "Bark", "Feed", "Name", "ToString", "Create" });
			Assert.False(typeMap.ContainsKey("Create"));
			Assert.Equal("Animal", typeMap["Feed"].Single().Name);
			var column = organizer.GetColumnTypesMap(typeMap);
			Assert.Equal(new[] { "0 Dog", "1 Animal", "2 object" }, column.Keys);
			Assert.Equal("Animal", organizer.GetTypes(Key.D1, false, false).Single().Name);
			// Shift takes the chosen type and its ancestors.
			Assert.Equal(new[] { "Animal", "Object" }, organizer.GetTypes(Key.D1, false, true).Select(t => t.Name).OrderBy(n => n));
			// A key past the filled ones gives no filter, even with Shift.
			Assert.Null(organizer.GetTypes(Key.D5, false, true));
		}
	}
}
