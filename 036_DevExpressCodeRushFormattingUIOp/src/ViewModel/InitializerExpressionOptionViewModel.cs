/*
 * Edits the options for one kind of initializer expression: the expression-count tolerance, plus
 * wrap and alignment for the open brace, the separator and the close brace. Each of the seven
 * sub-editors gets a callback that replaces the immutable initializerOptions with an updated copy
 * and then calls OnChanged to notify the page. GetOption turns the current initializerOptions into
 * an option through the factory chosen by the creator. This lets one class serve array, collection
 * and object initializers.
 */
using DevExpress.CodeRush.Formatting.Core;
using DevExpress.CodeRush.Formatting.UI.Options.Conversion;
using System;
using AlignKind = DevExpress.CodeRush.Formatting.Core.AlignKind;
using WrapOption = DevExpress.CodeRush.Formatting.Core.WrapOption;

namespace DevExpress.CodeRush.Formatting.UI.Options.ViewModel {
    public sealed class InitializerExpressionOptionViewModel : FormattingOptionProviderOptionViewModel {
        private InitializerExpressionOptions initializerOptions;
        /// <summary>
        /// Decides which option kind GetOption produces from the shared initializer options.
        /// </summary>
        private InitializerExpressionFormattingOption.OptionFactory optionFactory;
        public InitializerExpressionOptionViewModel(FormattingOptionInfo optionInfo, 
            InitializerExpressionOptions options, 
            AlignKind[][] possibleKinds, 
            InitializerExpressionFormattingOption.OptionFactory optionFactory,
            Action<object> updateAction) : base(optionInfo, updateAction) {
            // Assigned before the sub-editors are built, because their constructors can already
            // call back and the With handlers read this field; FullWrapFormattingOptionViewModel
            // does this when it selects its initial mode.
            this.initializerOptions = options;
            this.optionFactory = optionFactory;
            Tolerance = new IntegerValueFormattingOptionViewModel("Tolerance:", options.ExprCountTolerance, WithExprCountTolerance);
            WrapOpenBrace = new FullWrapFormattingOptionViewModel(options.WrapOpenBrace, "Wrap open brace:", WithWrapOpenBrace);
            AlignOpenBrace = new AlignmentFormattingOptionViewModel(GetOpenBraceAlignKind(possibleKinds), options.AlignOpenBrace, WithAlignOpenBrace);
            WrapInitSeparator = new FullWrapFormattingOptionViewModel(options.WrapInitSeparator, "Wrap separator:", WithWrapInitSeparator);
            AlignInitSeparator = new AlignmentFormattingOptionViewModel(GetSeparatorAlignKind(possibleKinds), options.AlignInitSeparator, WithAlignInitSeparator);
            WrapCloseBrace = new WrapBeforeFormattingOptionViewModel(options.WrapCloseBrace, "Wrap close brace:", WithWrapCloseBrace);
            AlignCloseBrace = new AlignmentFormattingOptionViewModel(GetCloseBraceAlignKind(possibleKinds), options.AlignCloseBrace, WithAlignCloseBrace);
        }
        /// <summary>
        /// The open brace takes row 0 of the possible alignment kinds; null or empty input gives an
        /// empty array.
        /// </summary>
        private AlignKind[] GetOpenBraceAlignKind(AlignKind[][] possibleKinds) {
            if (possibleKinds == null || possibleKinds.Length == 0)
                return new AlignKind[] { };
            if (possibleKinds.Length != 0)
                return possibleKinds[0];

            return new AlignKind[] { };
        }
        /// <summary>
        /// The separator takes row 1, or row 0 when only one row exists. For example, two rows give
        /// row 1 and a single row gives row 0.
        /// </summary>
        private AlignKind[] GetSeparatorAlignKind(AlignKind[][] possibleKinds) {
            if (possibleKinds == null || possibleKinds.Length == 0)
                return new AlignKind[] { };
            if (possibleKinds.Length == 1)
                return possibleKinds[0];
            if (possibleKinds.Length > 1)
                return possibleKinds[1];

            return new AlignKind[] { };
        }
        /// <summary>
        /// The close brace takes row 2 when there are three or more rows, row 1 when there are
        /// exactly two, and row 0 when there is one. For example, with two rows both the separator
        /// and the close brace use row 1.
        /// </summary>
        private AlignKind[] GetCloseBraceAlignKind(AlignKind[][] possibleKinds) {
            if (possibleKinds == null || possibleKinds.Length == 0)
                return new AlignKind[] { };
            if (possibleKinds.Length == 1)
                return possibleKinds[0];
            if (possibleKinds.Length > 2)
                return possibleKinds[2];
            if (possibleKinds.Length > 1)
                return possibleKinds[1];

            return new AlignKind[] { };
        }

        private void WithExprCountTolerance(object value) {
            // The integer editor passes an object; anything other than an
            // IntegerValueFormattingOptionViewModel is ignored and no change is reported.
            var tolerance = value as IntegerValueFormattingOptionViewModel;
            if (tolerance == null)
                return;
            initializerOptions = initializerOptions.WithExprCountTolerance(tolerance.Value);
            OnChanged();
        }
        private void WithWrapOpenBrace(WrapOption wrap) {
            // Every handler below follows the same pattern: replace the whole options value with
            // its With copy, then notify.
            initializerOptions = initializerOptions.WithWrapOpenBrace(wrap);
            OnChanged();
        }
        private void WithAlignOpenBrace(Tuple<AlignKind, int> align) {
            initializerOptions = initializerOptions.WithAlignOpenBrace(align);
            OnChanged();
        }
        private void WithWrapInitSeparator(WrapOption wrap) {
            initializerOptions = initializerOptions.WithWrapInitSeparator(wrap);
            OnChanged();
        }
        private void WithAlignInitSeparator(Tuple<AlignKind, int> align) {
            initializerOptions = initializerOptions.WithAlignInitSeparator(align);
            OnChanged();
        }
        private void WithWrapCloseBrace(WrapOption wrap) {
            initializerOptions = initializerOptions.WithWrapCloseBrace(wrap);
            OnChanged();
        }
        private void WithAlignCloseBrace(Tuple<AlignKind, int> align) {
            initializerOptions = initializerOptions.WithAlignCloseBrace(align);
            OnChanged();
        }
        
        public IntegerValueFormattingOptionViewModel Tolerance {
            get;
            set;
        }
        public FullWrapFormattingOptionViewModel WrapOpenBrace {
            get;
            set;
        }
        public AlignmentFormattingOptionViewModel AlignOpenBrace {
            get;
            set;
        }
        public FullWrapFormattingOptionViewModel WrapInitSeparator {
            get;
            set;
        }
        public AlignmentFormattingOptionViewModel AlignInitSeparator {
            get;
            set;
        }
        public WrapBeforeFormattingOptionViewModel WrapCloseBrace {
            get;
            set;
        }
        public AlignmentFormattingOptionViewModel AlignCloseBrace {
            get;
            set;
        }
        /// <summary>
        /// Pairs optionInfo, which carries the current Enabled flag, with the option the factory
        /// builds from the edited values.
        /// </summary>
        public override FormattingOptionWithInfo GetOption() {
            return new FormattingOptionWithInfo(optionInfo, optionFactory.CreateOption(initializerOptions));
        }
    }
}
