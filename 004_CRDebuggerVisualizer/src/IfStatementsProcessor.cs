/*
 * Annotates the if statement the debugger is stopped on with the result of its condition and, when
 * the option is on, fades the branch that will not run. ProcessContext acts only at the
 * CurrentStatement stage and skips stops on the block's opening or closing delimiter.
 * ProcessIfStatement evaluates the condition, places the adornment after the closing parenthesis,
 * or after Then in Visual Basic, and pairs it with the dead-branch classification. A condition
 * that cannot be decided yields an empty result.
 */
using System;

using CR_DebuggerVisualizer.Options;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer
{
    internal class IfStatementsProcessor : DebuggerContextProcessorBase
    {
        public override string Name
        {
            get
            {
                return "If";
            }
        }

        /// <summary>
        /// Enters the block when the condition holds and lands on its closing delimiter otherwise,
        /// unless the current statement is already the block start or end, which then sets the
        /// entry point.
        /// </summary>
        private void GetNextStatementProperties(If ifStatement, SourceRange statementRange, bool ifConditionResult, out SourcePoint nextStatementPoint, out LanguageElement nextStatement)
        {
            StatementEntryPoint entryPoint = (ifConditionResult ? StatementEntryPoint.OpenBrace : StatementEntryPoint.CloseBrace);

            if (statementRange == ifStatement.BlockStart)
                entryPoint = StatementEntryPoint.OpenBrace;

            if (statementRange == ifStatement.BlockEnd)
                entryPoint = StatementEntryPoint.CloseBrace;

            nextStatement = this.GetNextStatementElement(ifStatement, entryPoint, out nextStatementPoint);
        }

        /// <summary>
        /// Prefers the start of the opening delimiter, then the start of the first child node, and
        /// returns an empty point for a null block or one with neither.
        /// </summary>
        private SourcePoint GetBlockStartOrFirstNodePoint(DelimiterCapableBlock delimiterBlock)
        {
            if (delimiterBlock == null)
                return SourcePoint.Empty;

            SourcePoint elementPoint;
            if (!delimiterBlock.BlockStart.IsEmpty)
                elementPoint = delimiterBlock.BlockStart.Start;
            else
                if (delimiterBlock.NodeCount > 0)
                    elementPoint = ((LanguageElement)delimiterBlock.Nodes[0]).Range.Start;
                else
                    elementPoint = SourcePoint.Empty;

            return elementPoint;
        }

        /// <summary>
        /// With fading turned off no classification is returned. A true condition fades the whole
        /// else chain, from the first else to the end of the last else in a run of else-ifs. A
        /// false condition fades the if block itself, and a true condition with no else fades
        /// nothing.
        /// </summary>
        private TextClassification GetDeadBranchClassification(bool conditionResult, If ifStatement)
        {
            if (!DebuggerVisualizerOptions.Current.FadeOutOtherCodePaths)
                return null;

            if (conditionResult && ifStatement.HasElseStatement)
            {
                bool vbLanguage = IsVbLanguage(ifStatement);
                Statement currentElse = ifStatement.ElseStatement;

                SourcePoint startPoint = currentElse.Range.Start;
                // In Visual Basic the faded range ends at the start of the last else's block-end
                // delimiter instead of at the end of its full range.
                SourcePoint endPoint = vbLanguage ? ((DelimiterCapableBlock)currentElse).BlockEnd.Start : currentElse.Range.End;

                ElseIf current = currentElse as ElseIf;

                while ((current != null) && current.HasElseStatement)
                {
                    currentElse = current.ElseStatement;
                    current = currentElse as ElseIf;

                    endPoint = vbLanguage ? ((DelimiterCapableBlock)currentElse).BlockEnd.Start : currentElse.Range.End;
                }

                return new DeadCodeTextClassification(new SourceRange(startPoint, endPoint));
            }

            if (!conditionResult)
                return new DeadCodeTextClassification(ifStatement.BlockRange);

            return null;
        }

        private void ProcessIfStatement(IDebuggerContext context, If ifStatement, out ElementVisualInfo ifStatementElementInfo, out ElementVisualInfo nextStatementElementInfo )
        {
            ifStatementElementInfo = null;
            nextStatementElementInfo = null;

            Expression expression = ifStatement.Expression;

            bool? conditionResult = IsBooleanConditionSatisfied(context, expression);

            // Leaves both outputs null when the condition gives no boolean value.
            if (conditionResult == null)
                return;

            SourcePoint expressionEnd = expression.Range.End;

            // Without a delimited block both ranges are empty.
            SourceRange blockStartRange = ifStatement.HasDelimitedBlock ? ifStatement.BlockStart : SourceRange.Empty;
            SourceRange blockEndRange = ifStatement.HasDelimitedBlock ? ifStatement.BlockEnd : SourceRange.Empty;

            SourcePoint nextStatementPoint = (ifStatement.FirstNode != null) ? ifStatement.FirstNode.Range.Start : SourcePoint.Empty;
            SourcePoint elementPoint = (ifStatement.DetailNodeCount > 1) ? ((LanguageElement)ifStatement.DetailNodes[1]).Range.Start : SourcePoint.Empty;

            // Searches the line where the condition ends for ")" starting one offset before the
            // end, and places the adornment two past its index: a ")" at index 15 gives offset 17.
            // If none is found the adornment stays at the expression end.
            string currentLine = ifStatement.Document.GetText(expressionEnd.Line);
            int closingParenthesisOffset = currentLine.IndexOf(")", expressionEnd.Offset - 1);
            SourcePoint adornmentPoint = closingParenthesisOffset == -1 ? expressionEnd : new SourcePoint(expressionEnd.Line, closingParenthesisOffset + 2);
            // In Visual Basic the point moves again to five past the index of "Then", searched
            // from one before the current point, so it falls beyond the four-letter keyword.
            int vbThenKeywordOffset = IsVbLanguage(ifStatement) ? currentLine.IndexOf("Then", adornmentPoint.Offset - 1) : -1;
            adornmentPoint = vbThenKeywordOffset == -1 ? adornmentPoint : new SourcePoint(expressionEnd.Line, vbThenKeywordOffset + 5);


            ifStatementElementInfo = new ElementVisualInfo(new LanguageElementLocation(ifStatement),
                                                     GetBooleanConditionAdornment(conditionResult.Value,
                                                                                  adornmentPoint,
                                                                                  blockStartRange,
                                                                                  blockEndRange,
                                                                                  nextStatementPoint,
                                                                                  elementPoint),
                                                     GetDeadBranchClassification(conditionResult.Value, ifStatement));
        }

        public override DebugContextProcessorResult ProcessContext(ProcessingStage stage, IDebuggerContext context, bool contextChanged, bool scopeChanged)
        {
            if (stage != ProcessingStage.CurrentStatement)
                return null;

            If ifStatement = context.ActiveElement as If;

            if (ifStatement == null)
                return null;

            // Stops on the block's own delimiters are skipped, so the condition adornment appears
            // only when the if statement itself is current.
            if ((context.StatementRange == ifStatement.BlockEnd) ||
                (context.StatementRange == ifStatement.BlockStart))
                return null;

            DebugContextProcessorResult result = new DebugContextProcessorResult();

            ElementVisualInfo ifStatementInfo;
            ElementVisualInfo nextStatementInfo;

            this.ProcessIfStatement(context, ifStatement, out ifStatementInfo, out nextStatementInfo);
            
            if (ifStatementInfo != null)
                result.AddElementVisualInfo(ifStatementInfo);

            if (nextStatementInfo != null)
                result.NextStatementInfo = nextStatementInfo;

            return result;
        }
    }
}
