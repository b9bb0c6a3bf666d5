/*
 * Backs the assignment-expression entry of the formatting options. Two child editors, one for
 * wrapping the assignment and one for its alignment, start from the passed
 * AssignmentExpressionOptions. Each sends every change back through WithWrapAssignment or
 * WithAlign. Those callbacks store the updated options from the matching With call and raise
 * OnChanged. GetOption then packages whatever is stored with the option's info.
 */
using System;

using DevExpress.CodeRush.Formatting.Core;
using DevExpress.CodeRush.Formatting.UI.Options.ViewModel;

namespace DevExpress.CodeRush.Formatting.UI.Options.ViewModel {
    public sealed class AssignmentExpressionOptionViewModel
        : FormattingOptionProviderOptionViewModel
    {
        AssignmentExpressionOptions assignmentOptions;
        public AssignmentExpressionOptionViewModel(FormattingOptionInfo optionInfo, AssignmentExpressionOptions opts,
            AlignKind[][] possibleKinds, Action<object> updateAction) : base(optionInfo, updateAction) {

            // Stored before the child editors exist, because the callbacks given to them read and
            // overwrite this field.
            assignmentOptions = opts;
            WrapAssignment = new FullWrapFormattingOptionViewModel(opts.WrapAssignment, "Wrap assignment:", WithWrapAssignment);
            // Alignment choices come from possibleKinds[0] alone; an empty outer array would throw
            // here.
            Align = new AlignmentFormattingOptionViewModel(possibleKinds[0], opts.Align, WithAlign);
        }

        void WithAlign(Tuple<AlignKind, int> align) {
            assignmentOptions = assignmentOptions.WithAlign(align);
            OnChanged();
        }

        void WithWrapAssignment(WrapOption wrap) {
            assignmentOptions = assignmentOptions.WithWrapAssignment(wrap);
            OnChanged();
        }

        public override FormattingOptionWithInfo GetOption() {
            return new FormattingOptionWithInfo(optionInfo, FormattingOption.NewAssignmentExpression(assignmentOptions));
        }

        public FullWrapFormattingOptionViewModel WrapAssignment {
            get;set;
        }

        public AlignmentFormattingOptionViewModel Align {
            get;set;
        }
    }
}
