using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeAnalysis.Workspaces.Formatting;
using DevExpress.CodeRush.Formatting.Core;
using DevExpress.CodeRush.Formatting.UI.Options.ViewModel;
using Microsoft.CodeAnalysis;
using Moq;
using Xunit;
using WrapKind = DevExpress.CodeRush.Formatting.Core.WrapKind;
using WrapOption = DevExpress.CodeRush.Formatting.Core.WrapOption;
using AlignKind = DevExpress.CodeRush.Formatting.Core.AlignKind;

namespace DevExpress.CodeRush.Formatting.UI.Options.Tests {
	public class FormattingPreviewTests {
		// The formatter as the engine's composition makes it, with the IDE's tab settings.
		static IFormattingService CreateService() {
			var tabs = new Mock<ILanguageTabSettings>();
			tabs.Setup(t => t.IndentationSize).Returns(4);
			tabs.Setup(t => t.GetIndentationString(It.IsAny<int>())).Returns((int column) => new string(' ', column));
			var tabSettings = new Mock<IFormattingOptionsService>();
			tabSettings.Setup(s => s.GetLanguageTabSettings(LanguageNames.CSharp)).Returns(tabs.Object);
			var container = new CompositionContainer(new TypeCatalog(typeof(FormattingService)));
			container.ComposeExportedValue(new Mock<IActiveContextServices>().Object);
			container.ComposeExportedValue(tabSettings.Object);
			container.ComposeExportedValue(new Mock<IFormattingOptionsProvider>().Object);
			return container.GetExportedValue<IFormattingService>();
		}

		[Fact]
		public void ThePagePreviewsTheSelectedRulesSampleBeforeAndAfterFormatting() {
			var wrap = WrapOption.NewWrap(WrapKind.WrapBefore);
			var info = new FormattingOptionInfo("Ternary", FormattingOptionsRepository.ternaryExpressionOptionId, true);
			var rule = FormattingOption.NewTernaryExpression(new TernaryExpressionOptions(wrap, wrap, Tuple.Create(AlignKind.WithStatement, 1)));
			var options = new FormattingOptions(120, new[] { new FormattingOptionWithInfo(info, rule) }, new SpacesOptionWithInfo[0]);
			var page = new FormattingOptionsPageViewModel(CreateService(), options, LanguageNames.CSharp, o => { });

			Assert.Equal("var value = condition ? FromSomeMethod() : FromAnotherMethod();", page.PreviewBeforeContent.Tree.ToString());
			var after = page.PreviewAfterContent;
			Assert.Equal("var value = condition\r\n    ? FromSomeMethod()\r\n    : FromAnotherMethod();", after.Tree.ToString());
			Assert.NotNull(after.SemanticModel);
		}
	}
}
