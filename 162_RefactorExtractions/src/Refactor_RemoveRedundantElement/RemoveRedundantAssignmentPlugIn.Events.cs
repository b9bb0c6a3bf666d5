/*
 * Event handlers for the two refactoring providers. Availability checks call GetAvailability with
 * the redundancy kind that matches the provider. Apply finds the active initialized variable or
 * assignment and passes it to ApplyRefactoring. The preview strikes through the initializer and,
 * when a matching later If is found, strikes through that If too and shows the generated if/else
 * code at its place.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;

namespace Refactor_RemoveRedundantElement
{
    #region Events

    public partial class RemoveRedundantAssignmentPlugIn
    {
        #region Remove Redundant Assignment Events
        private void rpRemoveAssignment_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            // Field kind: only a lone field declaration, not one in a declaration list, can be
            // offered here.
            ea.Availability = GetAvailability(ea, RedundantAssignmentType.Field);
        }
        private void rpRemoveAssignment_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            // The designer wires both providers' Apply events to this handler, so both
            // refactorings share one apply path.
            LanguageElement active = GetValidActiveElement(ea.Element);
            ApplyRefactoring(ea.TextDocument, active);
        }
        private void CreatePreviewWindow(PrepareContentPreviewEventArgs ea, SourceRangeCollection previewRanges, LanguageElement active)
        {
            if (active == null)
                return;

            // No matching later If means nothing is added after the strikethrough of the
            // initializer.
            If condition = GetConditionStatement(active);
            if (condition == null)
                return;

            // Build the new If and Else statements.
            string resultVariableCode;
            string resultConditionCode;
            // The variable code is also produced but is not needed for the preview; only the
            // if/else text is shown.
            GetResultCode(ea.NewElementBuilder(), active, condition, out resultVariableCode, out resultConditionCode);

            // Remove the caret text commands.
            resultConditionCode = resultConditionCode.Replace(DevExpress.ZenmeRix.Constants.TextCommands.Caret, string.Empty);

            // Get the range of codes to be deleted.
            SourceRange conditionInitializationRange = condition.Range;
            // Appended after the declaration range, so it becomes previewRanges[1], which
            // PreparePreview strikes through.
            previewRanges.Add(conditionInitializationRange);

            // The generated if/else is shown where the existing If begins.
            ea.AddCodePreview(conditionInitializationRange.Start, resultConditionCode);
        }
        private void PreparePreview(PrepareContentPreviewEventArgs ea, RedundantAssignmentType assignmentType)
        {
            LanguageElement active = GetValidActiveElement(ea.Element);
            if (active == null)
                return;

            SourceRangeCollection previewRanges = new SourceRangeCollection();

            // Only the initializer part is struck through. For example, in `int x = 5;` the range
            // runs from the end of `x` to the end of `5`, striking ` = 5`.
            if (active.ElementType == LanguageElementType.InitializedVariable
                || active.ElementType == LanguageElementType.DetailInitializedVariable)
            {
                InitializedVariable initializedVariable = (InitializedVariable)active;
                if (CodeRush.Language.IsBasic)
                {
                    // In Basic the type follows the name, as in `Dim x As Integer = 5`, so the
                    // range starts after the type.
                    previewRanges.Add(new SourceRange(initializedVariable.TypeRange.End, initializedVariable.Expression.Range.End));
                }
                else
                {
                    previewRanges.Add(new SourceRange(initializedVariable.NameRange.End, initializedVariable.Expression.Range.End));
                }
            }
            else if (active.ElementType == LanguageElementType.Assignment)
            {
                // A plain assignment statement is removed as a whole.
                previewRanges.Add(active.Range);
            }

            // Must run before the strikethroughs below, because it may add the If range to
            // previewRanges.
            CreatePreviewWindow(ea, previewRanges, active);

            // Add a strike through annotation for the initialization.

            SourceRange declarationRange = previewRanges[0];
            ea.AddStrikethrough(declarationRange);

            // If we have two, the second one must be a conditional statement.
            if (previewRanges.Count == 2)
            {
                SourceRange conditionInitializationRange = previewRanges[1];
                ea.AddStrikethrough(conditionInitializationRange);
            }
        }
        private void rpRemoveAssignment_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            PreparePreview(ea, RedundantAssignmentType.Field);
        }
        #endregion

        #region Initialize Conditionally Events
        private void rpInitializeConditionally_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            ea.Availability = GetAvailability(ea, RedundantAssignmentType.Conditional);
        }
        private void rpInitializeConditionally_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            PreparePreview(ea, RedundantAssignmentType.Conditional);
        }
        #endregion

    }

    #endregion

}
