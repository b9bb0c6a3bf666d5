/*
 * Controls the wrapping and alignment of the dot in chained method calls. The current
 * ChainedMethodCallsOptions feeds a wrap editor and an alignment editor. Their callbacks,
 * WithWrapDot and WithAlignDot, store the result of the matching With call and then call
 * OnChanged. GetOption returns the stored options as a chained-method-calls FormattingOption with
 * its info.
 */
using DevExpress.CodeRush.Formatting.Core;
using System;

namespace DevExpress.CodeRush.Formatting.UI.Options.ViewModel {
    public sealed class ChainedMethodCallsOptionViewModel
        : FormattingOptionProviderOptionViewModel
    {
        ChainedMethodCallsOptions callsOptions;
        public ChainedMethodCallsOptionViewModel(FormattingOptionInfo optionInfo, ChainedMethodCallsOptions option,
            AlignKind[][] possibleKinds, Action<object> updateAction) : base(optionInfo, updateAction) {

            callsOptions = option;

            WrapDot = new FullWrapFormattingOptionViewModel(option.WrapDot, "Wrap:", WithWrapDot);
            // Only possibleKinds[0] supplies the dot's alignment kinds, so at least one row is
            // required.
            AlignDot = new AlignmentFormattingOptionViewModel(possibleKinds[0], option.AlignDot, WithAlignDot);
        }

        void WithAlignDot(Tuple<AlignKind, int> align) {
            callsOptions = callsOptions.WithAlignDot(align);
            OnChanged();
        }

        void WithWrapDot(WrapOption wrap) {
            callsOptions = callsOptions.WithWrapDot(wrap);
            OnChanged();
        }

        public override FormattingOptionWithInfo GetOption() {
            return new FormattingOptionWithInfo(optionInfo, FormattingOption.NewChainedMethodCalls(callsOptions));
        }

        public FullWrapFormattingOptionViewModel WrapDot {
            get ; set;
        }

        public AlignmentFormattingOptionViewModel AlignDot {
            get; set;
        }
    }
}
