/*
 * Edits a query-expression rule with a wrap-before editor for the clauses and an align editor.
 * Each edit replaces queryOptions with the result of WithWrapClauses or WithAlign and then raises
 * OnChanged. GetOption returns the current queryOptions as a query-expression option with the rule
 * info.
 */
using DevExpress.CodeRush.Formatting.Core;

namespace DevExpress.CodeRush.Formatting.UI.Options.ViewModel {
  using System;

  public sealed class QueryExpressionOptionViewModel : FormattingOptionProviderOptionViewModel {
    QueryExpressionOptions queryOptions;
    public QueryExpressionOptionViewModel(FormattingOptionInfo optionInfo, QueryExpressionOptions option, AlignKind[][] possibleKinds, Action<object> updateAction):
      base(optionInfo, updateAction) {
      // Comes first, since the align editor's constructor can call WithAlign, which reads
      // queryOptions.
      queryOptions = option;
      WrapClauses = new WrapBeforeFormattingOptionViewModel(option.WrapClauses, "Wrap clauses: ", WithWrap);
      // Only the first row of possibleKinds is read.
      Align = new AlignmentFormattingOptionViewModel(possibleKinds[0], option.Align, WithAlign);
    }

    private void WithAlign(Tuple<AlignKind, int> align) {
      queryOptions = queryOptions.WithAlign(align);
      OnChanged();
    }
    private void WithWrap(WrapOption wrap) {
      queryOptions = queryOptions.WithWrapClauses(wrap);
      OnChanged();
    }
    
    public override FormattingOptionWithInfo GetOption() {
      return new FormattingOptionWithInfo(optionInfo, FormattingOption.NewQueryExpression(queryOptions));
    }
    public WrapBeforeFormattingOptionViewModel WrapClauses { get; set; }
    public AlignmentFormattingOptionViewModel Align { get; set; }
  }
}
