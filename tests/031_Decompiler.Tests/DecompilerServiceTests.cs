using System;
using System.IO;
using System.Linq;
using DevExpress.CodeAnalysis.Metadata;
using DevExpress.CodeAnalysis.XmlDocumentation;
using DevExpress.CodeRush.Decompiler.Service;
using DevExpress.CodeRush.Decompiler.ViewModel;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Text;
using Xunit;

namespace DevExpress.CodeRush.Decompiler.Tests {
	/// <summary>The decompiler service as the references window asks it: a symbol of a referenced assembly as C#, with its declaration's span.</summary>
	public class DecompilerServiceTests : IDisposable {
		readonly string directory = Path.Combine(Path.GetTempPath(), "DecompilerServiceTests" + Guid.NewGuid().ToString("N"));

		public void Dispose() {
			try {
				Directory.Delete(directory, true);
			} catch (IOException) {
			}
		}

		[Fact]
		public void AMethodOfAReferencedAssemblyIsDecompiledWithItsBody_AndTheSpanIsItsDeclaration() {
			Directory.CreateDirectory(directory);
			string path = Path.Combine(directory, "Library.dll");
			var mscorlib = MetadataReference.CreateFromFile(typeof(object).Assembly.Location);
			var library = CSharpCompilation.Create("Library", new[] { CSharpSyntaxTree.ParseText(@"
namespace Library {
	public static class Halves {
		/// <summary>How often start halves to zero.</summary>
		public static int Count(int start) {
			int steps = 0;
			while (start > 0) {
				start = start / 2;
				steps++;
			}
			return steps;
		}
	}
}", new CSharpParseOptions(documentationMode: DocumentationMode.Diagnose)) }, new[] { mscorlib }, new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary, optimizationLevel: OptimizationLevel.Release));
			using (var dll = File.Create(path))
			using (var xml = File.Create(Path.ChangeExtension(path, ".xml")))
				Assert.True(library.Emit(dll, xmlDocumentationStream: xml).Success);
			var user = CSharpCompilation.Create("User", new SyntaxTree[0], new[] { mscorlib, MetadataReference.CreateFromFile(path) });
			IMethodSymbol count = user.GetTypeByMetadataName("Library.Halves").GetMembers("Count").OfType<IMethodSymbol>().Single();

			// The service's view model reads the argument handoff, which Mono can't serve on its IPC channel (see DecompilerTests).
			typeof(ArgsRemoteObject).GetField("Instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, new ArgsRemoteObject());
			var service = new DecompilerService();
			try {
				TextSpan span;
				SyntaxTree tree = service.Decompile(count, LanguageNames.CSharp, DecompileOptions.ShowBodyForType, out span, path);
				string text = tree.ToString();
				Assert.Contains("while", text);
				Assert.NotEqual(0, span.Length);
				Assert.StartsWith("Count(int start)", text.Substring(span.Start));
			} finally {
				service.Cleanup();
			}
			// The decompiler program's documentation service reads the member's comment from the XML file beside the assembly.
			Assert.Contains("How often start halves to zero.", new XmlDocumentationService().GetXmlDocComment(count.GetDocumentationCommentId(), path));
			Assert.Null(new XmlDocumentationService().GetXmlDocComment("M:Library.Halves.Missing", path));
		}
	}
}
