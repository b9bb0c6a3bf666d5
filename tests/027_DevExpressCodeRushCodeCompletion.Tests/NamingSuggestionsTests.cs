using System.Linq;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.CSharp.LanguageSyntax;
using DevExpress.CodeAnalysis.LanguageSyntax;
using DevExpress.CodeRush.CodeCompletion.NamingSuggestions.CSharp;
using DevExpress.CodeRush.CodeCompletion.NamingSuggestions.Suggester;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Xunit;

namespace DevExpress.CodeRush.CodeCompletion.NamingSuggestions.Tests {
	public class NamingSuggestionsTests {
		const string Code = @"using System.IO;
class C {
	void M(string stream) {
		MemoryStream |
	}
}";

		[Fact]
		public void ALocalIsOfferedTheNamesOfItsTypeThatAreNotTaken() {
			int caret = Code.IndexOf('|');
			var workspace = new AdhocWorkspace();
			Project project = workspace.AddProject("Names", LanguageNames.CSharp)
				.AddMetadataReference(MetadataReference.CreateFromFile(typeof(object).Assembly.Location));
			workspace.TryApplyChanges(project.Solution);
			Document document = workspace.AddDocument(project.Id, "C.cs", SourceText.From(Code.Remove(caret, 1)));
			SemanticModel semantic = document.GetSemanticModelAsync().Result;
			SyntaxNode root = document.GetSyntaxRootAsync().Result;
			var span = new TextSpan(caret, 0);
			var context = new NamingSuggestionsContext(document, semantic, root, root.FindNode(span, false, false), span);
			// The feature as NamingSuggestionsService makes it for the project's C#.
			var feature = new CSNamingSuggestionsLanguageFeature(LanguageFeatures.GetFeature<LanguageSyntaxService>(LanguageNames.CSharp).GetSyntaxVersionService<ICSharpSyntaxService>(project.ParseOptions));

			Assert.True(feature.IsAvailable(context, TriggerType.Whitespace));
			NamingSuggestionsTypeContext typeContext = feature.GetTypeContext(context);
			Assert.Equal(DeclarationType.Local, typeContext.DeclarationType);
			var builder = new NameSuggesterOptionsBuilder(typeContext.Language);
			builder.Reserved.Add("stream");
			string[] names = NameSuggester.Suggest(typeContext.TypeSymbol, builder.Build(typeContext.DeclarationType, null), null).ToArray();

			Assert.Equal(new[] { "memoryStream" }, names);
		}

		[Fact]
		public void StatisticsCountLocalsDeclaredInsideALocalsInitializer() {
			SyntaxNode root = Microsoft.CodeAnalysis.CSharp.CSharpSyntaxTree.ParseText("class C {\n\tvoid M() {\n\t\tSystem.Func<int> f = () => { int count = 1; return count; };\n\t}\n}").GetRoot();
			var stats = new CSNamingSuggestionsStatsCollector().Collect(root);
			var ints = stats.GetTypeRepository(DeclarationType.Local, "int");
			Assert.NotNull(ints);
			Assert.Equal(1, ints["count"]);
		}
	}
}
