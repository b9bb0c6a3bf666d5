using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Options;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.VisualizePlugins.ShowColor;
using DevExpress.CodeRush.VisualizePlugins.ShowColor.CSharp.Providers;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Moq;
using Xunit;

namespace DevExpress.CodeRush.VisualizePlugins.Tests {
	public class ShowColorTests {
		const string Code = @"using System.Drawing;
class Palette {
	const int Half = 128;
	Color background = Color.Red;
	Color shade = Color.FromArgb(Half, 20, 30);
	Color glass = Color.FromArgb(64, Color.Blue);
	Color unknown = Color.FromName(""NoSuchColor"");
	string name = ""Red"";
	int Red = 5;
}";

		// The active editor document stands for a C# (or the language's) document of an AdhocWorkspace built from the text.
		static ITextDocument CreateDocument(string code = Code, string language = LanguageNames.CSharp, string fileName = "Palette.cs") {
			var workspace = new AdhocWorkspace();
			Project project = workspace.AddProject(ProjectInfo.Create(ProjectId.CreateNewId(), VersionStamp.Create(), "Colors", "Colors", language,
				metadataReferences: new[] { typeof(object), typeof(System.Drawing.Color) }.Select(t => MetadataReference.CreateFromFile(t.Assembly.Location))));
			Document document = workspace.AddDocument(project.Id, fileName, SourceText.From(code));
			var buffer = new Mock<ITextBuffer>();
			buffer.Setup(b => b.Length).Returns(code.Length);
			var textDocument = new Mock<ITextDocument>();
			textDocument.Setup(d => d.FilePath).Returns("/src/" + fileName);
			textDocument.Setup(d => d.TextBuffer).Returns(buffer.Object);
			textDocument.As<ICodeAnalysisDocumentProvider>().Setup(p => p.GetDocument()).Returns(document);
			return textDocument.Object;
		}

		// The colour service as the engine's composition makes it, over an editor whose active document is the one given.
		static ColorServices Compose(ITextDocument activeDocument) {
			var documents = new Mock<ITextDocumentServices>();
			documents.Setup(s => s.ActiveTextDocument).Returns(activeDocument);
			// The feature's exports by type: its colour bars are WPF elements, which Mono can't load. The searchers keep the
			// providers of the first composition, so each composition has the same ones.
			var container = new CompositionContainer(new TypeCatalog(typeof(ColorServices), typeof(SystemDrawingColorProvider),
				typeof(SystemDrawingSystemColorsProvider), typeof(ShowColor.VisualBasic.Providers.SystemDrawingKnownColorProvider)));
			container.ComposeExportedValue(documents.Object);
			container.ComposeExportedValue(new Mock<ITextViewAdornmentServices>().Object);
			container.ComposeExportedValue(new Mock<IOptionsStorageService>().Object);
			return Assert.Single(container.GetExportedValues<IStartable>().OfType<ColorServices>());
		}

		[Fact]
		public void TheColorsOfTheActiveDocumentAreFound() {
			Compose(CreateDocument());

			// In document order: a named colour, an ARGB call with a constant, an alpha over a named colour (and that
			// colour itself), a colour by an unknown name (all zero); a string or a field named like a colour is none.
			ArgbColor[] colors = ColorServices.GetActiveDocumentColors().ToArray();

			Assert.Equal(new[] {
				new ArgbColor(255, 255, 0, 0),
				new ArgbColor(255, 128, 20, 30),
				new ArgbColor(64, 0, 0, 255),
				new ArgbColor(255, 0, 0, 255),
				new ArgbColor(0, 0, 0, 0),
			}, colors);
		}

		[Fact]
		public void APickedColorRewritesItsReference() {
			ITextDocument textDocument = CreateDocument();
			ColorServices services = Compose(textDocument);
			Workspace workspace = textDocument.GetCodeAnalysisDocument().Project.Solution.Workspace;
			ColorInfo[] found = ColorSearcher.GetColorSearcher("C#").GetAllColors(textDocument).ToArray();

			// The colour picked has a name on the same type: the reference is written with it.
			services.ChangeColor(found[0], new ColorDialogResult(new ArgbColor(255, 0, 128, 0), null));
			string text = workspace.CurrentSolution.Projects.Single().Documents.Single().GetTextAsync().Result.ToString();
			Assert.Contains("Color background = Color.Green;", text);
			Assert.DoesNotContain("Color.Red", text);
		}

		[Fact]
		public void APickedColorRewritesOnlyTheColorACallIsMadeOn() {
			ITextDocument textDocument = CreateDocument("using System.Drawing;\nclass Palette {\n\tint red = Color.Red.ToArgb();\n}");
			ColorServices services = Compose(textDocument);
			Workspace workspace = textDocument.GetCodeAnalysisDocument().Project.Solution.Workspace;
			ColorInfo found = Assert.Single(ColorSearcher.GetColorSearcher("C#").GetAllColors(textDocument));

			services.ChangeColor(found, new ColorDialogResult(new ArgbColor(255, 0, 128, 0), null));
			string text = workspace.CurrentSolution.Projects.Single().Documents.Single().GetTextAsync().Result.ToString();
			Assert.Contains("int red = Color.Green.ToArgb();", text);
		}

		static string TextOf(ITextDocument textDocument) {
			return textDocument.GetCodeAnalysisDocument().Project.Solution.Workspace.CurrentSolution.Projects.Single().Documents.Single().GetTextAsync().Result.ToString();
		}

		[Fact]
		public void AVisualBasicColorIsFoundWhateverTheCaseOfItsName() {
			const string code = "Imports System.Drawing\nClass Palette\n  Dim a As KnownColor = KnownColor.red\nEnd Class";
			ITextDocument textDocument = CreateDocument(code, LanguageNames.VisualBasic, "Palette.vb");
			Compose(textDocument);

			ColorInfo found = Assert.Single(ColorSearcher.GetColorSearcher("Visual Basic").GetAllColors(textDocument));
			Assert.Equal(new ArgbColor(255, 255, 0, 0), found.Color);
		}

		[Fact]
		public void APickedColorKeepsTheMemberUsedOnItsReference() {
			// A named colour: the name is rewritten, the call on it stays.
			ITextDocument vbDocument = CreateDocument("Imports System.Drawing\nClass Palette\n  Dim n As String = KnownColor.Red.ToString()\nEnd Class",
				LanguageNames.VisualBasic, "Palette.vb");
			ColorServices services = Compose(vbDocument);
			ColorInfo red = Assert.Single(ColorSearcher.GetColorSearcher("Visual Basic").GetAllColors(vbDocument));
			services.ChangeColor(red, new ColorDialogResult(new ArgbColor(255, 0, 128, 0), "Green"));
			Assert.Contains("Dim n As String = KnownColor.Green.ToString()", TextOf(vbDocument));

			// A colour with no system colour's name: the reference becomes a colour of its own, the call on it stays.
			ITextDocument csDocument = CreateDocument("using System.Drawing;\nclass Palette {\n\tint argb = SystemColors.Window.ToArgb();\n}");
			services = Compose(csDocument);
			ColorInfo window = ColorSearcher.GetColorSearcher("C#").GetAllColors(csDocument).Single(c => c.ProviderName != null && c.ProviderName.Contains("SystemColors"));
			services.ChangeColor(window, new ColorDialogResult(new ArgbColor(255, 1, 2, 3), null));
			Assert.Contains("int argb = Color.FromArgb(1, 2, 3).ToArgb();", TextOf(csDocument));
		}

		[Fact]
		public void AProviderWithoutPalettesOfItsOwnOffersAnEmptyPicker() {
			ColorPalette palette = Assert.Single(new SystemDrawingColorProvider().Palettes);
			Assert.Equal("Picker", palette.Name);
			Assert.Empty(palette.Colors);
		}
	}
}
