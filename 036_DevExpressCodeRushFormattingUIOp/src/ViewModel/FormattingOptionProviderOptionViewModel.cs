/*
 * Defines the abstract base for one formatting option's view model and a factory that picks the
 * concrete subclass. CreateFromOption runs a private visitor over a Core.FormattingOption, and
 * each of the visitor's overrides builds the matching subclass. It hands that subclass the option
 * info, the option's possible alignment kinds and the shared update callback. Each subclass keeps
 * its own option state and calls OnChanged after an edit, which forwards the view model itself to
 * the callback. Toggling Enabled rewrites optionInfo and reports in the same way, and GetOption is
 * how the page later reads the current state back.
 */
using DevExpress.Mvvm;
using System;

using Core = DevExpress.CodeRush.Formatting.Core;

namespace DevExpress.CodeRush.Formatting.UI.Options.ViewModel {
    public abstract class FormattingOptionProviderOptionViewModel : ViewModelBase {
        /// <summary>
        /// Callback shared with the page; it receives the view model that changed, not the new
        /// value.
        /// </summary>
        protected Action<object> updateAction;
        /// <summary>
        /// Replaced rather than mutated when Enabled changes, so a subclass that builds its option
        /// from this field picks up the latest enabled flag.
        /// </summary>
        protected Core.FormattingOptionInfo optionInfo;
        public string Name => optionInfo.Name;
        public string OptionId => optionInfo.Id;

        public bool Enabled {
            get { return GetProperty(() => Enabled); }
            // SetProperty runs the callback only when the value actually differs, so assigning the
            // same flag again neither rebuilds optionInfo nor notifies the page.
            set { SetProperty(() => Enabled, value, () => {
                    optionInfo = optionInfo.WithEnabled(value);
                    updateAction(this);
                });
            }
        }

        protected FormattingOptionProviderOptionViewModel(Core.FormattingOptionInfo option, Action<object> updateAction) {
            optionInfo = option;
            this.updateAction = updateAction;
            // Goes through the property setter, so when option.Enabled is true the change callback
            // fires here and updateAction is invoked during construction, before any subclass
            // constructor body has run.
            Enabled = option.Enabled;
        }

        public static FormattingOptionProviderOptionViewModel CreateFromOption(Core.FormattingOptionInfo optionInfo,
            Core.FormattingOption option,
            Action<object> updateAction) {
            // Possible alignment kinds are computed once from the option and shared by whichever
            // view model the visitor creates; the result is the view model built by the Visit
            // override that handles this option.
            return new ViewModelFactoryVisitor(optionInfo, option.GetPossibleAligns(), updateAction).Visit(option);
        }

        /// <summary>
        /// Subclasses call this after replacing their option state so the page sees the edit.
        /// </summary>
        protected virtual void OnChanged() {
            updateAction(this);
        }

        /// <summary>
        /// Implementations return the current edited option together with its info; the page
        /// collects these and also uses the selected one for the preview.
        /// </summary>
        public abstract Core.FormattingOptionWithInfo GetOption();

        /// <summary>
        /// Maps each option kind to its view model; the three initializer kinds share
        /// InitializerExpressionOptionViewModel and differ only in the factory that later turns the
        /// edited options back into an option of that kind.
        /// </summary>
        private class ViewModelFactoryVisitor : Core.FormattingOptionVisitor<FormattingOptionProviderOptionViewModel> {
            private Core.FormattingOptionInfo optionInfo;
            private Core.AlignKind[][] possibleKinds;
            private Action<object> updateAction;
            internal ViewModelFactoryVisitor(Core.FormattingOptionInfo optionInfo, Core.AlignKind[][] possibleKinds, Action<object> updateAction) {
                this.optionInfo = optionInfo;
                this.possibleKinds = possibleKinds;
                this.updateAction = updateAction;
            }
            public override FormattingOptionProviderOptionViewModel VisitAssignmentExpression<T>(Core.AssignmentExpressionOptions value) {
                return new AssignmentExpressionOptionViewModel(optionInfo, value, possibleKinds, updateAction);
            }
            public override FormattingOptionProviderOptionViewModel VisitBinaryExpression<T>(Core.BinaryExpressionOptions value) {
                return new BinaryExpressionOptionViewModel(optionInfo, value, possibleKinds, updateAction);
            }
            public override FormattingOptionProviderOptionViewModel VisitLogicalExpression<T>(Core.LogicalExpressionOptions value) {
                return new LogicalExpressionOptionViewModel(optionInfo, value, possibleKinds, updateAction);
            }
            public override FormattingOptionProviderOptionViewModel VisitQueryExpression<T>(Core.QueryExpressionOptions value) {
                return new QueryExpressionOptionViewModel(optionInfo, value, possibleKinds, updateAction);
            }
            public override FormattingOptionProviderOptionViewModel VisitTernaryExpression<T>(Core.TernaryExpressionOptions value) {
                return new TernaryExpressionOptionViewModel(optionInfo, value, possibleKinds, updateAction);
            }
            public override FormattingOptionProviderOptionViewModel VisitDeclarationParameterList<T>(Core.DeclarationParameterListOptions value) {
                return new DeclarationParameterListOptionViewModel(optionInfo, value, possibleKinds, updateAction);
            }
            public override FormattingOptionProviderOptionViewModel VisitInvocationArgumentList<T>(Core.InvocationArgumentListOptions value) {
                return new InvocationArgumentListOptionViewModel(optionInfo, value, possibleKinds, updateAction);
            }
            public override FormattingOptionProviderOptionViewModel VisitArrayInitializer<T>(Core.InitializerExpressionOptions value) {
                return new InitializerExpressionOptionViewModel(optionInfo, value, possibleKinds, new Conversion.InitializerExpressionFormattingOption.ArrayInitializerFactory(), updateAction);
            }
            public override FormattingOptionProviderOptionViewModel VisitCollectionInitializer<T>(Core.InitializerExpressionOptions value) {
                return new InitializerExpressionOptionViewModel(optionInfo, value, possibleKinds, new Conversion.InitializerExpressionFormattingOption.CollectionInitializerFactory(), updateAction);
            }
            public override FormattingOptionProviderOptionViewModel VisitObjectInitializer<T>(Core.InitializerExpressionOptions value) {
                return new InitializerExpressionOptionViewModel(optionInfo, value, possibleKinds, new Conversion.InitializerExpressionFormattingOption.ObjectInitializerFactory(), updateAction);
            }
            public override FormattingOptionProviderOptionViewModel VisitChainedMethodCalls<T>(Core.ChainedMethodCallsOptions value) {
                return new ChainedMethodCallsOptionViewModel(optionInfo, value, possibleKinds, updateAction);
            }
            public override FormattingOptionProviderOptionViewModel VisitLambdaExpression<T>(Core.LambdaExpressionOptions value) {
                return new LambdaExpressionOptionViewModel(optionInfo, value, possibleKinds, updateAction);
            }
            public override FormattingOptionProviderOptionViewModel VisitArrowExpression<T>(Core.ArrowExpressionOptions value) {
                return new ArrowExpressionOptionViewModel(optionInfo, value, possibleKinds, updateAction);
            }
        }
    }
}
