using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using DevExpress.CodeAnalysis.Xaml;
using DevExpress.CodeRush.Platform.Options;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.VisualizePlugins.Regions;
using DevExpress.CodeRush.VisualizePlugins.ShowColor;
using Microsoft.CodeAnalysis;
using DevExpress.CodeRush.VisualizePlugins.StructuralHighlighting;
using Microsoft.CodeAnalysis.Text;
using Moq;
using Xunit;

namespace DevExpress.CodeRush.VisualizePlugins.Tests {
	public class XamlVisualizationTests {
		// WPF's named colours come from PresentationCore's stand-in, which CodeVisualizationTests hands in.
		static XamlVisualizationTests() {
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(CodeVisualizationTests).TypeHandle);
		}

		const string Xaml = "<Window x:Class=\"App.Main\"\n  xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"\n  xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\">\n" +
			"  <!--#region  Layout -->\n  <Grid>\n    <Button Content=\"OK\" />\n    <!--#region Nested-->\n    <TextBlock>Text</TextBlock>\n    <!--#endregion-->\n  </Grid>\n  <!--#endregion Layout -->\n" +
			"  <!-- #region Spaced -->\n  <!-- #endregion -->\n  <!--#region-->\n  <!--#endregion-->\n</Window>";

		// The XAML searchers of the engine's composition (by type: the assembly's WPF types can't load under Mono), over the
		// XAML language service's document of the file.
		static T GetSearcher<T>(string typeName) {
			var languageServices = new Mock<IXamlLanguageServices>();
			languageServices.Setup(s => s.GetXamlDocument("/src/Main.xaml", It.IsAny<string>())).Returns(new XamlDocument("/src/Main.xaml", "P", Xaml));
			var container = new CompositionContainer(new TypeCatalog(typeof(T).Assembly.GetType(typeName)));
			container.ComposeExportedValue(languageServices.Object);
			container.ComposeExportedValue(new Mock<IOptionsStorageService>().Object);
			return container.GetExportedValues<T>().Single();
		}

		static ITextDocument Document() {
			var document = new Mock<ITextDocument>();
			document.Setup(d => d.FilePath).Returns("/src/Main.xaml");
			return document.Object;
		}

		[Fact]
		public void RegionPaintingFindsTheNamedRegionsOfAXamlFile() {
			var searcher = GetSearcher<RegionSearcher>("DevExpress.CodeRush.VisualizePlugins.Regions.Xaml.XamlRegionSearcher");
			Assert.Equal("XAML", searcher.Language);
			var regions = searcher.GetInfos(Document(), new[] { new TextSpan(0, Xaml.Length) });
			Assert.Equal(new[] { "Nested 6-8", "Layout 3-10" }, regions.Select(r => r.Name + " " + r.LineStart + "-" + r.LineEnd));
			RegionInfo layout = regions[1];
			Assert.Equal("Layout", Xaml.Substring(layout.NameSpan.Start, layout.NameSpan.Length));
			Assert.Equal("<!--#region  Layout -->", Xaml.Substring(layout.StartSpan.Start, layout.StartSpan.Length));
			Assert.Equal("<!--#endregion Layout -->", Xaml.Substring(layout.EndSpan.Start, layout.EndSpan.Length));
			// A comment that doesn't begin with #region, and a region without a name, are not painted. Only the regions
			// whose start or end is in the visible span are.
			int button = Xaml.IndexOf("<Button");
			Assert.Empty(searcher.GetInfos(Document(), new[] { new TextSpan(button, 10) }));
		}

		[Fact]
		public void StructuralHighlightingConnectsTheTagsOfXamlElements() {
			var searcher = GetSearcher<IStructuralHighlightingSearcher>("DevExpress.CodeRush.VisualizePlugins.StructuralHighlighting.Xaml.XamlStructuralHighlightingSearcher");
			var infos = searcher.GetInfos(Document(), new[] { new TextSpan(0, Xaml.Length) });
			Assert.Equal(new[] { "<Window x:Class=\"App.Main\"|True", "<Grid>|True", "<TextBlock>Text|False" },
				infos.Select(i => Xaml.Substring(i.Span.Start, i.Span.Length).Split('\n')[0] + "|" + i.IsMultiLine));
			Assert.All(infos, i => Assert.Equal(ConnectionStyle.Bottom, i.Style));
		}

		[Fact]
		public void ColorsAreFoundInXamlWhereTheMarkupNamesABrushOrColor() {
			const string types = "[assembly: System.Windows.Markup.XmlnsDefinition(\"http://ui\", \"Ui\")]\n" +
				"namespace System.Windows.Markup { public class XmlnsDefinitionAttribute : System.Attribute { public XmlnsDefinitionAttribute(string x, string c) { } } }\n" +
				"namespace System.Windows.Media { public class Brush { } public struct Color { } }\n" +
				"namespace Ui { public class Control { public System.Windows.Media.Brush Background { get; set; } public string Text { get; set; } } public class Panel : Control { public static int Row { get; set; } } }\n" +
				"namespace App { public class Card : Ui.Control { public System.Windows.Media.Color Accent { get; set; } } }";
			const string xaml = "<Panel xmlns=\"http://ui\" xmlns:a=\"clr-namespace:App;assembly=P\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\" Background=\"#FF0000\">\n" +
				"  <a:Card x:Name=\"Black\" Text=\"Black\" Background=\"Black\" Accent=\"#80FFFFFF\" />\n" +
				"  <Control>\n    <Control.Background>Yellow</Control.Background>\n    <Control.Text>Yellow</Control.Text>\n  </Control>\n</Panel>";
			var workspace = new AdhocWorkspace();
			Project project = workspace.AddProject(ProjectInfo.Create(ProjectId.CreateNewId(), VersionStamp.Create(), "P", "P", LanguageNames.CSharp,
				metadataReferences: new[] { MetadataReference.CreateFromFile(typeof(object).Assembly.Location) }));
			project = workspace.AddDocument(project.Id, "Types.cs", SourceText.From(types)).Project;
			var languageServices = new Mock<IXamlLanguageServices>();
			languageServices.Setup(s => s.GetXamlDocument("/src/Main.xaml", "P")).Returns(new XamlDocument("/src/Main.xaml", "P", xaml, project));
			var container = new CompositionContainer(new TypeCatalog(typeof(ColorProvider).Assembly.GetType("DevExpress.CodeRush.VisualizePlugins.ShowColor.Xaml.XamlColorProvider")));
			container.ComposeExportedValue(languageServices.Object);
			ColorProvider provider = container.GetExportedValues<ColorProvider>().Single();

			// The named colours of WPF's stand-in here are Black, White and Yellow.
			var colors = provider.GetColors(new TextSpan(0, xaml.Length), Document(), "P").ToArray();
			Assert.Equal(new[] { "#FF0000", "Black", "#80FFFFFF", "Yellow" }, colors.Select(c => xaml.Substring(c.ContainingTypeReferenceSpan.Start, c.ContainingTypeReferenceSpan.Length)));
			Assert.Equal(new ArgbColor(0x80, 255, 255, 255), colors[2].Color);
		}
	}
}
