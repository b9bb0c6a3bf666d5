using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.Accessibilities;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Foundation.Accessibilities;
using DevExpress.CodeRush.Foundation.ContextMenu;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.VisualizePlugins.MemberIcons;
using DevExpress.CodeRush.VisualizePlugins.MemberIcons.CSharp;
using DevExpress.CodeRush.VisualizePlugins.MemberIcons.VisualBasic;
using DevExpress.CodeRush.Wpf;
using DevExpress.CodeRush.VisualizePlugins.Regions;
using DevExpress.CodeRush.VisualizePlugins.StructuralHighlighting;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Moq;
using Xunit;

namespace DevExpress.CodeRush.VisualizePlugins.Tests {
	public class CodeVisualizationTests {
		/// <summary>WPF's PresentationCore, which Mono lacks (the member icon menu's items hold its image type), is its stand-in.</summary>
		static CodeVisualizationTests() {
			AppDomain.CurrentDomain.AssemblyResolve += (sender, args) => {
				if (new AssemblyName(args.Name).Name != "PresentationCore")
					return null;
				string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WpfStandIn", "PresentationCore.dll");
				return File.Exists(path) ? Assembly.LoadFrom(path) : null;
			};
		}

		// An editor document standing for a document of an AdhocWorkspace built from the text.
		static ITextDocument CreateDocument(string language, string fileName, string code) {
			var workspace = new AdhocWorkspace();
			Project project = workspace.AddProject(ProjectInfo.Create(ProjectId.CreateNewId(), VersionStamp.Create(), "P", "P", language,
				metadataReferences: new[] { MetadataReference.CreateFromFile(typeof(object).Assembly.Location) }));
			Document document = workspace.AddDocument(project.Id, fileName, SourceText.From(code));
			var textDocument = new Mock<ITextDocument>();
			textDocument.Setup(d => d.FilePath).Returns("/src/" + fileName);
			textDocument.As<ICodeAnalysisDocumentProvider>().Setup(p => p.GetDocument()).Returns(document);
			return textDocument.Object;
		}

		// The structural highlighting searcher the service picks for the language, from the engine's composition (its
		// exports by type: the assembly's WPF types can't load under Mono).
		static IStructuralHighlightingSearcher GetSearcher(string language) {
			const string ns = "DevExpress.CodeRush.VisualizePlugins.StructuralHighlighting.";
			var assembly = typeof(IStructuralHighlightingSearcher).Assembly;
			var container = new CompositionContainer(new TypeCatalog(assembly.GetType(ns + "CSharp.CSharpStructuralHighlightingSearcher"),
				assembly.GetType(ns + "VisualBasic.VisualBasicStructuralHighlightingSearcher")));
			return container.GetExportedValues<IStructuralHighlightingSearcher>().Single(s => s.Language == language);
		}

		static string[] Describe(IStructuralHighlightingSearcher searcher, ITextDocument document, string code, int start = 0) {
			return searcher.GetInfos(document, new[] { TextSpan.FromBounds(start, code.Length) })
				.Select(i => i.Name + " " + i.Style + " " + code.Substring(i.Span.Start, i.Span.Length).Split('\n')[0].Trim()).ToArray();
		}

		[Fact]
		public void StructuralHighlightingConnectsTheBracesOfCSharpBlocks() {
			const string code = "namespace N {\nclass C {\nint P { get; set; }\nvoid M(int a) {\nif (a > 0) {\na++;\n}\nelse {\n}\nvar l = new[] { 1 };\n}\n}\n}";
			string[] found = Describe(GetSearcher("C#"), CreateDocument(LanguageNames.CSharp, "C.cs", code), code);

			// Each pair runs from its open brace to its close brace; a single-line pair too.
			Assert.Equal(new[] { "Namespace Inside {", "Class Inside {", "Property Inside { get; set;", "Method Inside {", "If Inside {",
				"Else Inside {", "Array initializer Inside { 1" }, found);
		}

		[Fact]
		public void StructuralHighlightingOnlyReportsBlocksInTheVisibleSpan() {
			const string code = "class C {\nvoid M() {\nwhile (true) {\n}\n}\n}";
			IStructuralHighlightingSearcher searcher = GetSearcher("C#");
			ITextDocument document = CreateDocument(LanguageNames.CSharp, "C.cs", code);

			// A span that begins inside the while block still reaches the blocks around it, not those before.
			var infos = searcher.GetInfos(document, new[] { new TextSpan(code.IndexOf("while"), 2) });
			Assert.Equal(new[] { "Class", "Method" }, infos.Select(i => i.Name).ToArray());
		}

		[Fact]
		public void StructuralHighlightingConnectsVisualBasicBlocksToTheirEnds() {
			const string code = "Class C\n  Sub M(a As Integer)\n    If a > 0 Then\n      a = 1\n    End If\n  End Sub\nEnd Class";
			string[] found = Describe(GetSearcher("Visual Basic"), CreateDocument(LanguageNames.VisualBasic, "C.vb", code), code);

			Assert.Equal(new[] { "Class Outside Class C", "Method Outside Sub M(a As Integer)", "If Outside If a > 0 Then" }, found);
		}

		[Fact]
		public void StructuralHighlightingConnectsVisualBasicLoopsThatShareOneNext() {
			const string code = "Class C\n  Sub M()\n    For i = 1 To 2\n      For Each c In \"ab\"\n        For j = 1 To 2\n    Next j, c, i\n  End Sub\nEnd Class";
			string[] found = Describe(GetSearcher("Visual Basic"), CreateDocument(LanguageNames.VisualBasic, "C.vb", code), code);

			// The shared Next ends the innermost loop; the loops around it have none of their own.
			Assert.Equal(new[] { "Class Outside Class C", "Method Outside Sub M()", "For Outside For j = 1 To 2" }, found);
		}

		// The region searcher the painting service picks for the language, from the engine's composition.
		static RegionSearcher GetRegionSearcher(string language) {
			const string ns = "DevExpress.CodeRush.VisualizePlugins.Regions.";
			var assembly = typeof(RegionSearcher).Assembly;
			var container = new CompositionContainer(new TypeCatalog(assembly.GetType(ns + "CSharp.CSharpRegionSearcher"),
				assembly.GetType(ns + "VisualBasic.VisualBasicRegionSearcher")));
			return container.GetExportedValues<RegionSearcher>().Single(s => s.Language == language);
		}

		[Fact]
		public void RegionPaintingFindsCSharpRegionsWithTheirNames() {
			const string code = "class C {\n  #region  Private fields \n  int a;\n  #region Nested\n  #endregion\n  #endregion\n  #region\n  #endregion\n}";
			ITextDocument document = CreateDocument(LanguageNames.CSharp, "C.cs", code);

			// A region without a name is not painted; nested ones are, each with its own end.
			var regions = GetRegionSearcher("C#").GetInfos(document, new[] { new TextSpan(0, code.Length) });

			Assert.Equal(new[] { "Private fields 1-5", "Nested 3-4" }, regions.Select(r => r.Name + " " + r.LineStart + "-" + r.LineEnd).ToArray());
			Assert.Equal("Private fields", code.Substring(regions[0].NameSpan.Start, regions[0].NameSpan.Length));
			// The region runs from its start directive to the end of its own end directive, past the nested one.
			Assert.Equal(TextSpan.FromBounds(code.IndexOf("#region"), code.IndexOf("#endregion\n  #region") + "#endregion".Length), regions[0].FullSpan);
		}

		[Fact]
		public void RegionPaintingFindsVisualBasicRegionsOnlyInTheVisibleSpan() {
			const string code = "Class C\n#Region \"Fields\"\n  Dim a As Integer\n#End Region\n#Region \"Methods\"\n#End Region\nEnd Class";
			ITextDocument document = CreateDocument(LanguageNames.VisualBasic, "C.vb", code);

			// The span reaches the first region's end only: the second region, below it, is not searched.
			var regions = GetRegionSearcher("Visual Basic").GetInfos(document, new[] { new TextSpan(code.IndexOf("Dim"), 25) });

			RegionInfo region = Assert.Single(regions);
			Assert.Equal("Fields", code.Substring(region.NameSpan.Start, region.NameSpan.Length));
			Assert.Equal("#Region \"Fields\"\n  Dim a As Integer\n#End Region", code.Substring(region.FullSpan.Start, region.FullSpan.Length));
		}

		static string[] DescribeIcons(MemberIconDecorator decorator, ITextDocument document, string code) {
			return decorator.GetInfos(document.GetCodeAnalysisDocument(), new[] { new TextSpan(0, code.Length) }, CancellationToken.None).Result
				.OrderBy(i => i.IconPosition).Select(i => i.IconKind + " " + code.Substring(i.MemberLocation, 1)).ToArray();
		}

		[Fact]
		public void MemberIconsShowEachVisualBasicMembersKindAndAccess() {
			const string code = "Public Class A\n  Private x As Integer\n  Protected Sub B()\n  End Sub\n  Friend Property C As Integer\n  Function D() As Integer\n    Return 0\n  End Function\nEnd Class\nStructure E\nEnd Structure";
			ITextDocument document = CreateDocument(LanguageNames.VisualBasic, "A.vb", code);

			// Each icon stands for its member's kind and access; a member without an access keyword is public, a type friend.
			Assert.Equal(new[] { "Class A", "Private_Field x", "Protected_Method B", "Internal_Property C", "Method D", "Internal_Structure E" },
				DescribeIcons(new VisualBasicDecorator(), document, code));
		}

		[Fact]
		public void MemberIconsShowAVisualBasicStructuresFieldWithoutAccessAsPublic() {
			const string code = "Structure S\n  Dim x As Integer\nEnd Structure\nClass C\n  Dim y As Integer\nEnd Class";
			ITextDocument document = CreateDocument(LanguageNames.VisualBasic, "S.vb", code);

			// Dim declares a public field in a structure and a private one in a class.
			Assert.Equal(new[] { "Internal_Structure S", "Field x", "Internal_Class C", "Private_Field y" },
				DescribeIcons(new VisualBasicDecorator(), document, code));
		}

		[Fact]
		public void MemberIconsShowEachCSharpMembersKindAndAccess() {
			const string code = "class A {\n  const int X = 1;\n  protected internal void B() { int local = 0; }\n  public event System.EventHandler C;\n  interface I { void D(); }\n}";
			ITextDocument document = CreateDocument(LanguageNames.CSharp, "A.cs", code);

			// Without an access keyword a type is internal, a member private, an interface's member public; locals get none.
			Assert.Equal(new[] { "Internal_Class A", "Private_Constant X", "Protected_Method B", "Event C", "Private_Interface I", "Method D" },
				DescribeIcons(new CSharpDecorator(), document, code));
		}

		[Fact]
		public async Task AMemberIconsMenuMakesAMethodProtectedWithItsOverrides() {
			const string code = "class A {\n  public virtual void M() { }\n}\nclass B : A {\n  public override void M() { }\n}";
			Document document = CreateDocument(LanguageNames.CSharp, "A.cs", code).GetCodeAnalysisDocument();
			var assembly = typeof(MemberIconDecorator).Assembly;
			var container = new CompositionContainer(new TypeCatalog(typeof(AccessibilityService),
				assembly.GetType("DevExpress.CodeRush.VisualizePlugins.MemberIcons.ContextMenuItems.CSharp.VisibilityProtectedItem")));
			container.ComposeExportedValue<IGlyphService>(null);
			IAccessibilityService service = container.GetExportedValue<IAccessibilityService>();

			// The menu of the base method's icon, as a click on it gathers it (the icon factory's click handling holds WPF
			// controls, which Mono can't load).
			SyntaxNode root = await document.GetSyntaxRootAsync();
			SemanticModel model = await document.GetSemanticModelAsync();
			SyntaxNode node = root.FindNode(new TextSpan(code.IndexOf("M()"), 1));
			var context = new MemberIconMenuContext(document, LanguageFeatures.GetFeature<SyntaxNodeFacts>(LanguageNames.CSharp), model, root, node, model.GetDeclaredSymbol(node)) {
				ActiveLanguage = model.Language
			};
			context.AccessibilityContext = await service.CanChangeAccessibility(context.Document, context.SelectedNode, context.SelectedSymbol, context.CancellationToken);
			Assert.Contains(Accessibility.Protected, context.AccessibilityInfo.SupportedAccessibilities);
			await container.GetExportedValues<IContextMenuItem>().Single().Execute(context);

			// An override keeps its base's access: both change.
			string text = document.Project.Solution.Workspace.CurrentSolution.GetDocument(document.Id).GetTextAsync().Result.ToString();
			Assert.Equal(code.Replace("public", "protected"), text);
		}

		[Fact]
		public async Task AMemberIconsMenuOffersNoAccessForAnInterfaceMember() {
			const string code = "interface I {\n  void M();\n}\nstruct S {\n  public int F, G;\n  public int H;\n}";
			Document document = CreateDocument(LanguageNames.CSharp, "A.cs", code).GetCodeAnalysisDocument();
			IAccessibilityService service = new CompositionContainer(new TypeCatalog(typeof(AccessibilityService))).GetExportedValue<IAccessibilityService>();
			SyntaxNode root = await document.GetSyntaxRootAsync();
			SemanticModel model = await document.GetSemanticModelAsync();
			async Task<IChangeAccessibilityContext> Ask(string name) {
				SyntaxNode node = root.FindNode(new TextSpan(code.IndexOf(name), 1));
				return await service.CanChangeAccessibility(document, node, model.GetDeclaredSymbol(node), CancellationToken.None);
			}

			// No menu for an interface's member or a field declared with another; a struct's field can't be protected.
			Assert.Null(await Ask("M()"));
			Assert.Null(await Ask("F,"));
			Assert.Equal(new[] { Accessibility.Public, Accessibility.Internal, Accessibility.Private }, (await Ask("H;")).AccessibilityInfo.SupportedAccessibilities);
		}
	}
}
