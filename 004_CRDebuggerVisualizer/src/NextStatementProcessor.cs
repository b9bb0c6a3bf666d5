/*
 * Marks the statement that will run after the debugger's current one. The entry point into the
 * active element is the opening or closing delimiter when the current statement range is exactly
 * one of the block's delimiters, and the previous-statement entry otherwise; the base class then
 * supplies the next element and its adornment point.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer
{
    internal class NextStatementProcessor : DebuggerContextProcessorBase
    {
        public override string Name
        {
            get
            {
                return "Next statement";
            }
        }

        public override DebugContextProcessorResult ProcessContext(ProcessingStage stage, IDebuggerContext context, bool contextChanged, bool scopeChanged)
        {
            if (stage != ProcessingStage.CurrentStatement)
                return null;

            LanguageElement activeElement = context.ActiveElement;

            if (activeElement == null)
                return null;

            StatementEntryPoint entryPoint = StatementEntryPoint.PreviousStatement;

            DelimiterCapableBlock block = activeElement as DelimiterCapableBlock;

            if (block != null)
            {
                SourceRange statementRange = context.StatementRange;

                if (statementRange == block.BlockStart)
                    entryPoint = StatementEntryPoint.OpenBrace;

                if (statementRange == block.BlockEnd)
                    entryPoint = StatementEntryPoint.CloseBrace;
            }

            SourcePoint nextStatementAdornmentPoint;

            LanguageElement nextStatementElement = this.GetNextStatementElement(activeElement, entryPoint, out nextStatementAdornmentPoint);

            // No adornment is produced when no next element is found.
            if (nextStatementElement == null)
                return null;

            DebugContextProcessorResult result = new DebugContextProcessorResult();

            result.NextStatementInfo = new ElementVisualInfo(new LanguageElementLocation(nextStatementElement),
                                                             GetNextStatementAdornment(nextStatementAdornmentPoint));
            return result;
        }
    }
}
