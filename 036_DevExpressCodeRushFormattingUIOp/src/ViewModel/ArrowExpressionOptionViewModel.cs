/*
 * Edits an arrow-expression formatting option. The view model holds the current
 * ArrowExpressionOptions and gives its wrap and alignment values to two child editors. Each editor
 * reports changes through a callback here. The callback stores the result of the matching With
 * call and calls OnChanged, so GetOption returns the latest edits together with the option's info.
 */
using DevExpress.CodeRush.Formatting.Core;
using System;

namespace DevExpress.CodeRush.Formatting.UI.Options.ViewModel {
    public sealed class ArrowExpressionOptionViewModel
        : FormattingOptionProviderOptionViewModel
    {
        ArrowExpressionOptions arrowOptions;
        public ArrowExpressionOptionViewModel(FormattingOptionInfo optionInfo, ArrowExpressionOptions option,
            AlignKind[][] possibleKinds, Action<object> updateAction) : base(optionInfo, updateAction) {

            arrowOptions = option;

            WrapArrow = new FullWrapFormattingOptionViewModel(option.WrapArrow, "Wrap:", WithWrapArrow);
            // Only the first row of possibleKinds is read, so callers must pass at least one row
            // or construction throws.
            AlignArrow = new AlignmentFormattingOptionViewModel(possibleKinds[0], option.AlignArrow, WithAlignArrow);
        }

        void WithAlignArrow(Tuple<AlignKind, int> align) {
            arrowOptions = arrowOptions.WithAlignArrow(align);
            OnChanged();
        }

        void WithWrapArrow(WrapOption wrap) {
            arrowOptions = arrowOptions.WithWrapArrow(wrap);
            OnChanged();
        }

        public override FormattingOptionWithInfo GetOption() {
            return new FormattingOptionWithInfo(optionInfo, FormattingOption.NewArrowExpression(arrowOptions));
        }

        public FullWrapFormattingOptionViewModel WrapArrow {
            get;set;
        }

        public AlignmentFormattingOptionViewModel AlignArrow {
            get;set;
        }
    }
}
