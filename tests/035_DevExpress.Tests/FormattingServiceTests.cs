using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeAnalysis.Workspaces.Formatting;
using DevExpress.CodeRush.Formatting.Core;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Moq;
using Xunit;

namespace DevExpress.CodeRush.Formatting.Core.Tests {
	public class FormattingServiceTests {
		// The formatter as the engine's composition makes it, over the IDE's active document and tab settings.
		static IFormattingService CreateService(Document document) {
			var context = new Mock<IActiveContextServices>();
			context.Setup(c => c.GetActiveDocument()).Returns(document);
			context.Setup(c => c.GetActiveProject()).Returns(document.Project);
			context.Setup(c => c.GetActiveRoslynLanguage()).Returns(LanguageNames.CSharp);
			var tabs = new Mock<ILanguageTabSettings>();
			tabs.Setup(t => t.IndentationSize).Returns(4);
			tabs.Setup(t => t.GetIndentationString(It.IsAny<int>())).Returns((int column) => new string(' ', column));
			var tabSettings = new Mock<IFormattingOptionsService>();
			tabSettings.Setup(s => s.GetLanguageTabSettings(LanguageNames.CSharp)).Returns(tabs.Object);
			var container = new CompositionContainer(new TypeCatalog(typeof(FormattingService)));
			container.ComposeExportedValue(context.Object);
			container.ComposeExportedValue(tabSettings.Object);
			container.ComposeExportedValue(new Mock<IFormattingOptionsProvider>().Object);
			return container.GetExportedValue<IFormattingService>();
		}

		static Document CreateDocument(string text) {
			var workspace = new AdhocWorkspace();
			var project = workspace.AddProject("App", LanguageNames.CSharp);
			return project.AddDocument("C.cs", SourceText.From(text), filePath: "/src/C.cs");
		}

		static FormattingOptions Options(int rightMargin, FormattingOption option) {
			var info = new FormattingOptionInfo("Ternary", "{cd721fc1-23fb-4d88-a9f0-42d6b318a32b}", true);
			return new FormattingOptions(rightMargin, new[] { new FormattingOptionWithInfo(info, option) }, new SpacesOptionWithInfo[0]);
		}

		const string Code = "class C\r\n{\r\n    int M(bool c)\r\n    {\r\n        return c  ?  1 :2;\r\n    }\r\n}\r\n";

		[Fact]
		public void TernaryIsWrappedBeforeItsOperatorsAndAlignedWithItsStatement() {
			var document = CreateDocument(Code);
			var wrap = WrapOption.NewWrap(WrapKind.WrapBefore);
			var option = FormattingOption.NewTernaryExpression(new TernaryExpressionOptions(wrap, wrap, Tuple.Create(AlignKind.WithStatement, 1)));
			var formatted = CreateService(document).FormatDocumentWithOptions(document, Options(120, option));
			Assert.Equal("class C\r\n{\r\n    int M(bool c)\r\n    {\r\n        return c\r\n            ? 1\r\n            : 2;\r\n    }\r\n}\r\n",
				formatted.GetTextAsync().Result.ToString());
		}

		[Fact]
		public void WrapIfLongWrapsOnlyALineThatPassesTheRightMargin() {
			var document = CreateDocument(Code);
			var wrap = WrapOption.NewWrapIfLong(WrapKind.WrapBefore);
			var option = FormattingOption.NewTernaryExpression(new TernaryExpressionOptions(wrap, wrap, Tuple.Create(AlignKind.WithStatement, 1)));
			var service = CreateService(document);
			Assert.Equal("class C\r\n{\r\n    int M(bool c)\r\n    {\r\n        return c ? 1 : 2;\r\n    }\r\n}\r\n",
				service.FormatDocumentWithOptions(document, Options(120, option)).GetTextAsync().Result.ToString());
			Assert.Equal("class C\r\n{\r\n    int M(bool c)\r\n    {\r\n        return c\r\n            ? 1\r\n            : 2;\r\n    }\r\n}\r\n",
				service.FormatDocumentWithOptions(document, Options(20, option)).GetTextAsync().Result.ToString());
		}

		[Fact]
		public void WithNoWrappingRuleTheSpacingRulesSetTheSpaces() {
			var document = CreateDocument("class C\r\n{\r\n    bool M(bool a, bool b)\r\n    {\r\n        return !  a&&b;\r\n    }\r\n}\r\n");
			var info = new FormattingOptionInfo("Spaces", "spaces", true);
			var spaces = new[] {
				new SpacesOptionWithInfo(info, SpacesOption.NewAroundTokenSpaces(AroundTokenSpacesOption.NewArroundLogicalOperators(new AroundLogicalOperatorsOption(SpacesKind.Space)))),
				new SpacesOptionWithInfo(info, SpacesOption.NewAfterTokenSpaces(AfterTokenSpaceOption.NewAfterLogicalNotOperator(new AfterLogicalNotOperatorOption(SpacesKind.NoSpace))))
			};
			var formatted = CreateService(document).FormatDocumentWithOptions(document, new FormattingOptions(120, new FormattingOptionWithInfo[0], spaces));
			Assert.Equal("class C\r\n{\r\n    bool M(bool a, bool b)\r\n    {\r\n        return !a && b;\r\n    }\r\n}\r\n",
				formatted.GetTextAsync().Result.ToString());
		}
	}
}
