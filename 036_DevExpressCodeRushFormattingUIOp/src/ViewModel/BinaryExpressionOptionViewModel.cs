/*
 * Lets the user adjust how binary expressions are wrapped and aligned. The stored
 * BinaryExpressionOptions seeds a full-wrap editor and an alignment editor. Changes from either
 * come back through WithWrapBinary or WithAlign, which store the With result and call OnChanged.
 * GetOption turns the stored value into a binary-expression FormattingOption paired with its info.
 */
using DevExpress.CodeRush.Formatting.Core;
using System;

namespace DevExpress.CodeRush.Formatting.UI.Options.ViewModel {
    public sealed class BinaryExpressionOptionViewModel
        : FormattingOptionProviderOptionViewModel
    {
        BinaryExpressionOptions binaryOptions;
        public BinaryExpressionOptionViewModel(FormattingOptionInfo optionInfo, BinaryExpressionOptions options,
            AlignKind[][] possibleKinds, Action<object> updateAction) : base(optionInfo, updateAction) {

            binaryOptions = options;
            WrapBinary = new FullWrapFormattingOptionViewModel(options.WrapBinary, "Wrap binary:", WithWrapBinary);
            // Reads just the first row of possibleKinds; the other rows, if any, are ignored.
            Align = new AlignmentFormattingOptionViewModel(possibleKinds[0], options.Align, WithAlign);
        }

        void WithAlign(Tuple<AlignKind, int> align) {
            binaryOptions = binaryOptions.WithAlign(align);
            OnChanged();
        }

        void WithWrapBinary(WrapOption wrap) {
            binaryOptions = binaryOptions.WithWrapBinary(wrap);
            OnChanged();
        }

        public override FormattingOptionWithInfo GetOption() {
            return new FormattingOptionWithInfo(optionInfo, FormattingOption.NewBinaryExpression(binaryOptions));
        }

        public FullWrapFormattingOptionViewModel WrapBinary {
            get; set;
        }

        public AlignmentFormattingOptionViewModel Align {
            get; set;
        }
    }
}
