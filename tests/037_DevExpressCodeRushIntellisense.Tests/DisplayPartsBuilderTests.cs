using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeAnalysis.XmlDocumentation;
using DevExpress.CodeRush.Foundation.CodeCompletion;
using DevExpress.CodeRush.IntelliRush;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Text;
using Moq;
using Xunit;

namespace DevExpress.CodeRush.Intellisense.Tests {
	public class DisplayPartsBuilderTests {
		const string Code = @"static class Ext {
	/// <summary>Doubles <paramref name=""n""/> of the <see cref=""T:System.String""/>.</summary>
	/// <exception cref=""T:System.OverflowException"">When it overflows.</exception>
	public static int Twice(this string s, int n = 2) { return n; }
}
class C { void M(string s) { Lib.Tool.Run(1); s.| } }";

		static string Text(IEnumerable<SymbolDisplayPart> parts) => string.Concat(parts.Select(p => p.ToString()));

		/// <summary>The parts 061's text parts service styles for a list entry's description and its call hint (WPF, not run here).</summary>
		[Fact]
		public void DisplayPartsBuilderDescribesAnOverloadFromItsSourceOrItsAssemblysXmlFile() {
			// A compiled library with its documentation file beside it.
			string folder = Path.Combine(Path.GetTempPath(), "display-parts-" + System.Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			string libPath = Path.Combine(folder, "Lib.dll");
			MetadataReference corlib = MetadataReference.CreateFromFile(typeof(object).Assembly.Location);
			var lib = CSharpCompilation.Create("Lib", new[] { CSharpSyntaxTree.ParseText("namespace Lib { public static class Tool { public static void Run(int count) { } } }") },
				new[] { corlib }, new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
			Assert.True(lib.Emit(libPath).Success);
			File.WriteAllText(Path.Combine(folder, "Lib.xml"), "<doc><members><member name=\"M:Lib.Tool.Run(System.Int32)\"><summary>Runs <c>count</c> times.</summary></member></members></doc>");

			int caret = Code.IndexOf('|');
			var workspace = new AdhocWorkspace();
			Project project = workspace.AddProject("Hints", LanguageNames.CSharp).AddMetadataReference(corlib).AddMetadataReference(MetadataReference.CreateFromFile(libPath));
			workspace.TryApplyChanges(project.Solution);
			Document document = workspace.AddDocument(project.Id, "C.cs", SourceText.From(Code.Remove(caret, 1)));
			var activeContext = new Mock<IActiveContextServices>();
			activeContext.Setup(x => x.GetActiveDocument()).Returns(document);
			activeContext.Setup(x => x.GetSelectionSpan()).Returns(new TextSpan(caret, 0));
			var container = new CompositionContainer(new TypeCatalog(typeof(WorkspaceState), typeof(OverloadSearcher), typeof(XmlDocumentationService)));
			container.ComposeExportedValue(activeContext.Object);
			var state = container.GetExportedValue<IWorkspaceState>();
			var builder = new DisplayPartsBuilder(container.GetExportedValue<IXmlDocumentationService>(), state);

			// An extension method at a member access: called on its receiver, marked in the hint's header.
			IMethod twice = container.GetExportedValue<IOverloadSearcher>().GetOverloads("Twice", CompletionType.Method).Single();
			var shortForm = builder.BuildShortForm((IMethodSymbol)twice.Element, twice.IsExtensionMethod, false).ToList();
			Assert.Equal("int Twice([int n = 2])", Text(shortForm));
			Assert.Equal("keyword", shortForm[0].Kind.ToClassificationTypeName());
			Assert.Equal("parameter name", shortForm.First(p => p.ToString() == "n").Kind.ToClassificationTypeName());
			builder.BuildCallHintDescriptorParts((IMethodSymbol)twice.Element, true, twice.IsExtensionMethod, out var header, out var signature, out var description, out var exceptionsHeader, out var exceptions);
			Assert.Equal("(extension)", Text(header));
			Assert.Equal("int Twice([int n = 2])", Text(signature));
			Assert.Equal("Doubles of the System.String.", Text(description).Replace(" .", "."));
			Assert.Equal("Exceptions:", Text(exceptionsHeader));
			Assert.Equal("When it overflows. System.OverflowException", Text(exceptions.Single()));

			// A compiled method: its comment comes from the XML file beside its assembly; it throws nothing documented.
			IMethodSymbol run = (IMethodSymbol)state.SemanticModel.Compilation.GetTypeByMetadataName("Lib.Tool").GetMembers("Run").Single();
			builder.BuildCallHintDescriptorParts(run, false, false, out header, out signature, out description, out exceptionsHeader, out exceptions);
			Assert.Empty(header);
			Assert.Equal("void Run(int count)", Text(signature));
			Assert.Equal("Runs count times.", Text(description));
			Assert.Empty(exceptionsHeader);
			Assert.Empty(exceptions);
			Directory.Delete(folder, true);
		}
	}
}
