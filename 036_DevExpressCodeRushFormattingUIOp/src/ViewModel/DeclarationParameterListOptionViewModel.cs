/*
 * Edits a declaration parameter-list rule through child view models: an integer tolerance, plus a
 * wrap editor and an align editor for both the open paren and the parameter separator. Each child
 * reports edits to a With method here. That method replaces listOptions with the value returned by
 * the matching With call on it, then calls OnChanged. GetOption pairs the current listOptions with
 * the rule info.
 */
using DevExpress.CodeRush.Formatting.Core;

namespace DevExpress.CodeRush.Formatting.UI.Options.ViewModel {
  using System;

  public class DeclarationParameterListOptionViewModel : FormattingOptionProviderOptionViewModel {
    DeclarationParameterListOptions listOptions;
    public DeclarationParameterListOptionViewModel(FormattingOptionInfo optionInfo, DeclarationParameterListOptions option, AlignKind[][] possibleKinds, Action<object> updateAction) :
      base(optionInfo, updateAction) {
      // Assigned before any child is built, because the child constructors can call back into the
      // With methods, which read listOptions.
      listOptions = option;
      Tolerance = new IntegerValueFormattingOptionViewModel("Tolerance:", option.ParamCountTolerance, WithParamCountTolerance);
      WrapOpenParen = new FullWrapFormattingOptionViewModel(option.WrapOpenParen, "Wrap open paren:", WithWrapOpenParen);
      // possibleKinds needs at least two rows: row 0 lists the kinds offered for the open paren,
      // and row 1 those for the separator.
      AlignOpenParen = new AlignmentFormattingOptionViewModel(possibleKinds[0], option.AlignOpenParen, WithAlignOpenParen);
      WrapParamSeparator = new FullWrapFormattingOptionViewModel(option.WrapParamSeparator, "Wrap separator:", WithWrapParamSeparator);
      AlignParamSeparator = new AlignmentFormattingOptionViewModel(possibleKinds[1], option.AlignParamSeparator, WithAlignParamSeparator);
    }
    
    /// <summary>
    /// The integer view model passes itself as the argument, so this works even while Tolerance is
    /// still unassigned during construction. An argument of any other type is ignored.
    /// </summary>
    void WithParamCountTolerance(object value) {
      var integerViewModel = value as IntegerValueFormattingOptionViewModel;
      if(null == integerViewModel)
        return;
      this.listOptions = this.listOptions.WithParamCountTolerance(integerViewModel.Value);
      OnChanged();
    }
    void WithWrapOpenParen(WrapOption wrap) {
      listOptions = listOptions.WithWrapOpenParen(wrap);
      OnChanged();
    }
    void WithAlignOpenParen(Tuple<AlignKind, int> align) {
      listOptions = listOptions.WithAlignOpenParen(align);
      OnChanged();
    }
    void WithWrapParamSeparator(WrapOption wrap) {
      listOptions = listOptions.WithWrapParamSeparator(wrap);
      OnChanged();
    }
    void WithAlignParamSeparator(Tuple<AlignKind, int> align) {
      listOptions = listOptions.WithAlignParamSeparator(align);
      OnChanged();
    }
    public override FormattingOptionWithInfo GetOption() {
      return new FormattingOptionWithInfo(optionInfo, FormattingOption.NewDeclarationParameterList(listOptions));
    }
    public IntegerValueFormattingOptionViewModel Tolerance { get; set; }
    public FullWrapFormattingOptionViewModel WrapOpenParen { get; set; }
    public AlignmentFormattingOptionViewModel AlignOpenParen { get; set; }
    public FullWrapFormattingOptionViewModel WrapParamSeparator { get; set; }
    public AlignmentFormattingOptionViewModel AlignParamSeparator { get; set; }
  }
}
