/*
 * Edits lambda-expression formatting as three wrap-and-align pairs: one for the arrow, one for the
 * open brace and one for the close brace. The stored LambdaExpressionOptions seeds six child
 * editors. Each editor calls back into a With method here, which stores the result of the matching
 * With call on the options and raises OnChanged. GetOption always wraps the most recently stored
 * options with the option's info, so edits to any pair appear together.
 */
using DevExpress.CodeRush.Formatting.Core;
using System;

namespace DevExpress.CodeRush.Formatting.UI.Options.ViewModel {
    public sealed class LambdaExpressionOptionViewModel
        : FormattingOptionProviderOptionViewModel
    {
        LambdaExpressionOptions lambdaOptions;
        public LambdaExpressionOptionViewModel(FormattingOptionInfo optionInfo, LambdaExpressionOptions option,
            AlignKind[][] possibleKinds, Action<object> updateAction) : base(optionInfo, updateAction) {

            // Assigned first so that every callback handed to the editors below works on these
            // options.
            lambdaOptions = option;

            WrapArrow = new FullWrapFormattingOptionViewModel(option.WrapArrow, "Wrap arrow:", WithWrapArrow);
            // Each pair takes its own row of possibleKinds in the order arrow, open brace, close
            // brace, so the array needs at least three rows. With only two rows, the close-brace
            // line throws.
            AlignArrow = new AlignmentFormattingOptionViewModel(possibleKinds[0], option.AlignArrow, WithAlignArrow);

            WrapOpenBrace = new FullWrapFormattingOptionViewModel(option.WrapOpenBrace, "Wrap open brace:", WithWrapOpenBrace);
            AlignOpenBrace = new AlignmentFormattingOptionViewModel(possibleKinds[1], option.AlignOpenBrace, WithAlignOpenBrace);

            // Unlike the other two wrap settings, the close brace uses a
            // WrapBeforeFormattingOptionViewModel, and its property type below differs to match.
            WrapCloseBrace = new WrapBeforeFormattingOptionViewModel(option.WrapCloseBrace, "Wrap close brace:", WithWrapCloseBrace);
            AlignCloseBrace = new AlignmentFormattingOptionViewModel(possibleKinds[2], option.AlignCloseBrace, WithAlignCloseBrace);
        }

        void WithAlignArrow(Tuple<AlignKind, int> align) {
            lambdaOptions = lambdaOptions.WithAlignArrow(align);
            OnChanged();
        }

        void WithWrapArrow(WrapOption wrap) {
            lambdaOptions = lambdaOptions.WithWrapArrow(wrap);
            OnChanged();
        }

        void WithAlignOpenBrace(Tuple<AlignKind, int> align) {
            lambdaOptions = lambdaOptions.WithAlignOpenBrace(align);
            OnChanged();
        }

        void WithWrapOpenBrace(WrapOption wrap) {
            lambdaOptions = lambdaOptions.WithWrapOpenBrace(wrap);
            OnChanged();
        }

        void WithAlignCloseBrace(Tuple<AlignKind, int> align) {
            lambdaOptions = lambdaOptions.WithAlignCloseBrace(align);
            OnChanged();
        }

        void WithWrapCloseBrace(WrapOption wrap) {
            lambdaOptions = lambdaOptions.WithWrapCloseBrace(wrap);
            OnChanged();
        }

        /// <summary>
        /// Every With callback shown here funnels into the stored lambdaOptions, so the option
        /// built here includes changes from all six editors.
        /// </summary>
        public override FormattingOptionWithInfo GetOption() {
            return new FormattingOptionWithInfo(optionInfo, FormattingOption.NewLambdaExpression(lambdaOptions));
        }

        public FullWrapFormattingOptionViewModel WrapArrow {
            get;set;
        }

        public AlignmentFormattingOptionViewModel AlignArrow {
            get;set;
        }

        public FullWrapFormattingOptionViewModel WrapOpenBrace {
            get;set;
        }

        public AlignmentFormattingOptionViewModel AlignOpenBrace {
            get;set;
        }

        public WrapBeforeFormattingOptionViewModel WrapCloseBrace {
            get;set;
        }

        public AlignmentFormattingOptionViewModel AlignCloseBrace {
            get;set;
        }
    }    
}
