/*
 * Edits an invocation argument-list rule with a tolerance editor and, for both the open paren and
 * the argument separator, a wrap editor and an align editor. Every child callback swaps
 * listOptions for the result of the matching With call and then raises OnChanged. GetOption wraps
 * the latest listOptions with the rule info as an invocation argument-list option.
 */
using DevExpress.CodeRush.Formatting.Core;

namespace DevExpress.CodeRush.Formatting.UI.Options.ViewModel {
  using System;

  public class InvocationArgumentListOptionViewModel : FormattingOptionProviderOptionViewModel {
    InvocationArgumentListOptions listOptions;
    public InvocationArgumentListOptionViewModel(FormattingOptionInfo optionInfo, InvocationArgumentListOptions options, AlignKind[][] possibleKinds, Action<object> updateAction) :
      base(optionInfo, updateAction) {
      // Must be set before the children are created, since their constructors may invoke the With
      // methods below, which start from listOptions.
      listOptions = options;
      Tolerance = new IntegerValueFormattingOptionViewModel("Tolerance: ", options.ArgCountTolerance, WithArgCountTolerance);
      WrapOpenParen = new FullWrapFormattingOptionViewModel(options.WrapOpenParen, "Wrap open paren:", WithWrapOpenParen);
      // Row 0 of possibleKinds supplies the open-paren kinds and row 1 the separator kinds, so the
      // array needs at least two rows.
      AlignOpenParen = new AlignmentFormattingOptionViewModel(possibleKinds[0], options.AlignOpenParen, WithAlignOpenParen);
      WrapArgSeparator = new FullWrapFormattingOptionViewModel(options.WrapArgSeparator, "Wrap separator:", WithWrapArgSeparator);
      AlignArgSeparator = new AlignmentFormattingOptionViewModel(possibleKinds[1], options.AlignArgSeparator, WithAlignArgSeparator);
    }

    /// <summary>
    /// Reads the count from the integer view model passed in, not from Tolerance, which is still
    /// null when the tolerance editor first calls back. Other argument types are ignored.
    /// </summary>
    void WithArgCountTolerance(object value) {
      var integerViewModel = value as IntegerValueFormattingOptionViewModel;
      if(null == integerViewModel)
        return;
      this.listOptions = this.listOptions.WithArgCountTolerance(integerViewModel.Value);
      OnChanged();
    }
    void WithWrapOpenParen(WrapOption wrap) {
      this.listOptions = this.listOptions.WithWrapOpenParen(wrap);
      OnChanged();
    }
    void WithAlignOpenParen(Tuple<AlignKind, int> align) {
      this.listOptions = this.listOptions.WithAlignOpenParen(align);
      OnChanged();
    }
    void WithWrapArgSeparator(WrapOption wrap) {
      this.listOptions = this.listOptions.WithWrapArgSeparator(wrap);
      OnChanged();
    }
    void WithAlignArgSeparator(Tuple<AlignKind, int> align) {
      this.listOptions = this.listOptions.WithAlignArgSeparator(align);
      OnChanged();
    }
    
    public override FormattingOptionWithInfo GetOption() {
      return new FormattingOptionWithInfo(optionInfo, FormattingOption.NewInvocationArgumentList(listOptions));
    }

    public IntegerValueFormattingOptionViewModel Tolerance { get; set; }
    public FullWrapFormattingOptionViewModel WrapOpenParen { get; set; }
    public AlignmentFormattingOptionViewModel AlignOpenParen { get; set; }
    public FullWrapFormattingOptionViewModel WrapArgSeparator { get; set; }
    public AlignmentFormattingOptionViewModel AlignArgSeparator { get; set; }
  }
}
