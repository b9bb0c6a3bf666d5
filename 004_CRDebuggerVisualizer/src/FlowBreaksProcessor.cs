using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer
{
    internal class FlowBreaksProcessor : DebuggerContextProcessorBase
    {
        public override string Name
        {
            get { return "Flow breaks"; }
        }

        /// <summary>
        /// Shows where a break or continue jumps, only when the context has changed and the stage
        /// is CurrentStatement.
        /// </summary>
        public override DebugContextProcessorResult ProcessContext(ProcessingStage stage, IDebuggerContext context, bool contextChanged,
                                                                    bool scopeChanged)
        {
            if (!contextChanged || stage != ProcessingStage.CurrentStatement)
                return null;

            DevExpress.CodeRush.StructuralParser.FlowBreak FlowBreakElement = context.ActiveElement as DevExpress.CodeRush.StructuralParser.FlowBreak;
            if (FlowBreakElement == null)
                return null;
            LanguageElement breakTarget = FlowBreakElement.FindTarget();
            if (breakTarget == null)
                return null;
            SourcePoint breakTargetPoint;
            // For a block element that is not a statement, the target is the start of its block
            // end; statements and other elements use their range start.
            if (breakTarget is IStatement)
                breakTargetPoint = breakTarget.Range.Start;
            else if (breakTarget is IHasBlock)
                breakTargetPoint = ((IHasBlock)breakTarget).BlockEnd.Start;
            else
                breakTargetPoint = breakTarget.Range.Start;

            DebugContextProcessorResult result = new DebugContextProcessorResult();
            result.NextStatementInfo = new ElementVisualInfo(new LanguageElementLocation(breakTarget),
               GetNextStatementAdornment(breakTargetPoint), new TextClassification[0]);
            return result;
        }
    }
}
