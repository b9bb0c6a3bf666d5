/*
 * Edits a ternary-expression rule with separate wrap editors for the question mark and the colon,
 * and one align editor. Each callback swaps ternaryOptions for the result of the matching With
 * call and then calls OnChanged. GetOption wraps the current ternaryOptions with the rule info.
 */
using DevExpress.CodeRush.Formatting.Core;

namespace DevExpress.CodeRush.Formatting.UI.Options.ViewModel {
  using System;

  public sealed class TernaryExpressionOptionViewModel : FormattingOptionProviderOptionViewModel {
    TernaryExpressionOptions ternaryOptions;
    public TernaryExpressionOptionViewModel(FormattingOptionInfo optionInfo, TernaryExpressionOptions option, AlignKind[][] possibleKinds, Action<object> updateAction) :
      base(optionInfo, updateAction) {
      // Set before the editors exist, because the align editor's constructor can already call
      // WithAlign on these options.
      ternaryOptions = option;
      WrapQuestion = new FullWrapFormattingOptionViewModel(option.WrapQuestion, "Wrap question:", WithWrapQuestion);
      WrapColon = new FullWrapFormattingOptionViewModel(option.WrapColon, "Wrap colon:", WithWrapColon);
      // The initializer sets MinWidth after the constructor has run. MinWidth's setter has no
      // change callback, so this assignment never reaches WithAlign.
      Align = new AlignmentFormattingOptionViewModel(possibleKinds[0], option.Align, WithAlign) { MinWidth = 100 };
    }

    void WithAlign(Tuple<AlignKind, int> align) {
      ternaryOptions = ternaryOptions.WithAlign(align);
      OnChanged();
    }
    void WithWrapQuestion(WrapOption wrap) {
      ternaryOptions = ternaryOptions.WithWrapQuestion(wrap);
      OnChanged();
    }
    void WithWrapColon(WrapOption wrap) {
      ternaryOptions = ternaryOptions.WithWrapColon(wrap);
      OnChanged();
    }

    public override FormattingOptionWithInfo GetOption() {
      return new FormattingOptionWithInfo(optionInfo, FormattingOption.NewTernaryExpression(ternaryOptions));
    }
    public FullWrapFormattingOptionViewModel WrapQuestion { get; set; }
    public FullWrapFormattingOptionViewModel WrapColon { get; set; }
    public AlignmentFormattingOptionViewModel Align { get; set; }
  }
}
