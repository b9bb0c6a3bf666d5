using System;
using DevExpress.CodeRush.Formatting.Core;
using DevExpress.CodeRush.Formatting.UI.Options.Conversion;
using DevExpress.CodeRush.Formatting.UI.Options.ViewModel;
using Xunit;
using WrapKind = DevExpress.CodeRush.Formatting.Core.WrapKind;
using WrapOption = DevExpress.CodeRush.Formatting.Core.WrapOption;
using AlignKind = DevExpress.CodeRush.Formatting.Core.AlignKind;

namespace DevExpress.CodeRush.Formatting.UI.Options.Tests {
	public class OptionViewModelTests {
		[Fact]
		public void AWrapEditedOnThePageIsTheRuleGivenBackAndKeptThroughItsPersistedForm() {
			var info = new FormattingOptionInfo("Binary", "{a2c75ad7-ba6a-49ca-8070-6d9e3c52e3c6}", true);
			var options = new BinaryExpressionOptions(WrapOption.NoWrap, Tuple.Create(AlignKind.WithStatement, 1));
			object changed = null;
			var viewModel = (BinaryExpressionOptionViewModel)FormattingOptionProviderOptionViewModel.CreateFromOption(info, FormattingOption.NewBinaryExpression(options), o => changed = o);

			viewModel.WrapBinary.SelectedOption = viewModel.WrapBinary.WrapOptions[2];
			viewModel.WrapBinary.SelectedKind = WrapKind.WrapAfter;
			Assert.Same(viewModel, changed);
			var edited = ((FormattingOption.BinaryExpression)viewModel.GetOption().Option).Item;
			Assert.True(edited.WrapBinary.IsWrap && edited.WrapBinary.IsKind(WrapKind.WrapAfter));
			Assert.Same(AlignKind.WithStatement, edited.Align.Item1);

			var restored = BinaryExpressionFormattingOption.From(info, edited).To();
			var back = ((FormattingOption.BinaryExpression)restored.Option).Item;
			Assert.Equal(info.Id, restored.Info.Id);
			Assert.True(back.WrapBinary.IsWrap && back.WrapBinary.IsKind(WrapKind.WrapAfter));
			Assert.Same(AlignKind.WithStatement, back.Align.Item1);
			Assert.Equal(1, back.Align.Item2);
		}
	}
}
