/*
 * Edits a logical-expression rule with a wrap editor and an align editor. Their callbacks replace
 * logicalOptions with the result of WithWrapLogical or WithAlign, then call OnChanged. GetOption
 * wraps the current logicalOptions with the rule info.
 */
using DevExpress.CodeRush.Formatting.Core;

namespace DevExpress.CodeRush.Formatting.UI.Options.ViewModel {
  using System;

  public sealed class LogicalExpressionOptionViewModel : FormattingOptionProviderOptionViewModel {
    LogicalExpressionOptions logicalOptions;
    public LogicalExpressionOptionViewModel(FormattingOptionInfo optionInfo, LogicalExpressionOptions option, AlignKind[][] possibleKinds, Action<object> updateAction) :
      base(optionInfo, updateAction) {
      // Assigned before the editors are built, because the align editor's constructor can already
      // call WithAlign.
      logicalOptions = option;
      WrapLogical = new FullWrapFormattingOptionViewModel(option.WrapLogical, "Wrap logical:", WithWrapLogical);
      // Only row 0 of possibleKinds is used.
      Align = new AlignmentFormattingOptionViewModel(possibleKinds[0], option.Align, WithAlign);
    }

    void WithAlign(Tuple<AlignKind, int> align) {
      logicalOptions = logicalOptions.WithAlign(align);
      OnChanged();
    }
    void WithWrapLogical(WrapOption wrap) {
      logicalOptions = logicalOptions.WithWrapLogical(wrap);
      OnChanged();
    }
    
    public override FormattingOptionWithInfo GetOption() {
      return new FormattingOptionWithInfo(optionInfo, FormattingOption.NewLogicalExpression(logicalOptions));
    }

    public FullWrapFormattingOptionViewModel WrapLogical { get; set; }
    public AlignmentFormattingOptionViewModel Align { get; set; }
  }
}
