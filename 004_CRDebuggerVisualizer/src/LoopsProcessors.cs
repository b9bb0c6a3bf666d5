using System;
using CR_DebuggerVisualizer.Options;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.VB;

namespace CR_DebuggerVisualizer
{
    internal class WhileLoopProcessor : LoopsProcessorBase
    {
        public override string Name
        {
            get { return "While loop"; }
        }

        /// <summary>
        /// Decides whether the debugger position marks the start of a new pass of the while loop.
        /// </summary>
        protected override bool IncrementIteration(IDebuggerContext context, LanguageElement activeLoop)
        {
            While whileLoop = activeLoop as While;
            if (whileLoop == null)
                return false;
            Expression condition = whileLoop.Condition;
            bool? conditionSatisfied = IsBooleanConditionSatisfied(context, condition);
            if (condition != null)
            {
                // Stepping onto the loop start with a condition that evaluates to true counts as a
                // new iteration.
                if (activeLoop.Range.Start == context.StatementRange.Start && conditionSatisfied == true)
                    return true;
                // When the condition cannot be evaluated, reaching the opening brace, or the first
                // statement of a loop without braces, counts instead.
                if (IsAtOpenCurlyBrace(whileLoop, context)
                    && !conditionSatisfied.HasValue)
                    return true;

                if (!HasBraces(whileLoop) && IsAtFirstNode(whileLoop, context.ActiveElement)
                    && !conditionSatisfied.HasValue)
                    return true;
            }
            // Without a condition, either the loop's block start or its first child statement
            // marks the iteration.
            if (condition == null)
            {
                if (activeLoop == context.ActiveElement)
                {
                    if (!whileLoop.BlockStart.IsEmpty)
                        return whileLoop.BlockStart.Contains(context.StatementRange.Start);
                }
                else
                {
                    LanguageElement firstNode = GetFirstNode(activeLoop);
                    if (firstNode != null)
                        return firstNode.Range.Contains(context.StatementRange.Start);

                }
            }
            return false;
        }

        public override void CleanUp()
	    {
            base.CleanUp();
	    }

        protected override bool IsValidLoop(LanguageElement element)
        {
            return element != null &&
                element.ElementType == LanguageElementType.While;
        }
    }

    internal class DoLoopProcessor : LoopsProcessorBase
    {
        public override string Name
        {
            get { return "Do loop"; }
        }

        /// <summary>
        /// An iteration is counted when the block start is reached while the loop itself is active,
        /// or, when there is no block start, at the first child statement.
        /// </summary>
        protected override bool IncrementIteration(IDebuggerContext context, LanguageElement activeLoop)
        {
            Do doLoop = activeLoop as Do;
            if (doLoop == null)
                return false;
            if (activeLoop == context.ActiveElement)
            {
                if (!doLoop.BlockStart.IsEmpty)
                    return doLoop.BlockStart.Contains(context.StatementRange.Start);
            }
            else
            {
                if (doLoop.BlockStart.IsEmpty)
                {
                    LanguageElement firstNode = GetFirstNode(activeLoop);
                    if (firstNode != null)
                        return firstNode.Range.Contains(context.StatementRange.Start);
                }
                return false;
            }
            return false;
        }

        public override void CleanUp()
        {
            base.CleanUp();
        }

        protected override bool IsValidLoop(LanguageElement element)
        {
            return element != null &&
                element.ElementType == LanguageElementType.Do;
        }
    }

    internal class ForEachLoopProcessor : LoopsProcessorBase
    {
        public override string Name
        {
            get { return "Foreach loop"; }
        }

        /// <summary>
        /// A VB For Each counts an iteration at its first node; other foreach loops count one when
        /// the loop variable is the active statement.
        /// </summary>
        protected override bool IncrementIteration(IDebuggerContext context, LanguageElement activeLoop)
        {
            ForEach forEach = activeLoop as ForEach;
            if (forEach == null)
                return false;
            VBForEach vbForEach = activeLoop as VBForEach;
            if (vbForEach != null)
                return IsAtFirstNode(vbForEach, context.ActiveElement);
            return IsLoopVariableActive(forEach, context);
        }

        protected override LanguageElement GetLoopNextStatementElement(IDebuggerContext context, LanguageElement activeElement, LanguageElement parentLoop, out SourcePoint nextStatementPoint)
        {
            ForEach forEachLoop = parentLoop as ForEach;
            if (forEachLoop != null)
            {
                if (forEachLoop == activeElement || forEachLoop.HasInDetails(activeElement))
                {
                    LanguageElement nextStatement = GetForEachNextStatement(context, activeElement, forEachLoop, out nextStatementPoint);
                    if (nextStatement != null)
                        return nextStatement;
                }
            }
            return base.GetLoopNextStatementElement(context, activeElement, parentLoop, out nextStatementPoint);
        }

        private LanguageElement GetForEachNextStatement(IDebuggerContext context, LanguageElement activeElement, ForEach forEachLoop, out SourcePoint nextStatementPoint)
        {
            nextStatementPoint = SourcePoint.Empty;
            if (forEachLoop == null)
                return null;
            // Finds which part of the foreach header is active and maps it to an entry point; an
            // unrecognised position gives null, and the base class lookup is used.
            StatementEntryPoint statementEntryPoint = StatementEntryPoint.PreviousStatement;
            if (IsForeachKeywordActive(forEachLoop, context))
                statementEntryPoint = StatementEntryPoint.Initializer; //Check for 'Foreach' keyword
            else if (IsLoopVariableActive(forEachLoop, context))
                statementEntryPoint = StatementEntryPoint.Variable;//Check for the iteration variable
            else if (IsInKeywordActive(forEachLoop, context))
            {
                //Note: IsBooleanTrue can be implemented automaticaly in the CR because 'In' keyword will always evaluate to true or false.
                //At the same time, in the LinqProvider, Enumerable expressions are not defined as a boolean expression
                //Therefore, to know if numerable contains iterable items or not, we must declare the type of boolean for Enumerable expression.
                IEvaluationResult evaluationResult = GetCurrentEvaluationResult(context, forEachLoop);
                if (evaluationResult == null || !evaluationResult.HasValue)
                    return null;
                IRuntimeValue runtimeValue = evaluationResult.Value;
                if (runtimeValue == null)
                    return null;
                // A value that is neither true nor false leaves the jump target unknown, so null
                // is returned.
                if (runtimeValue.IsBooleanTrue)
                    statementEntryPoint = StatementEntryPoint.PassedCondition;
                else if (runtimeValue.IsBooleanFalse)
                    statementEntryPoint = StatementEntryPoint.FailedCondition;
                else
                    return null;
            }
            else if (IsInitializerActive(forEachLoop, context))
                statementEntryPoint = StatementEntryPoint.Initializer2;
            else if (IsAtOpenCurlyBrace(forEachLoop, context))
                statementEntryPoint = StatementEntryPoint.OpenBrace;
            else if (IsAtClosingCurlyBrace(forEachLoop, context))
                statementEntryPoint = StatementEntryPoint.CloseBrace;
            else return null;
            return GetNextStatementElement(forEachLoop, statementEntryPoint, out nextStatementPoint);
        }

        private bool IsLoopVariableActive(ForEach forEachLoop, IDebuggerContext context)
        {
            if (forEachLoop.LoopVariable == null)
                return false;
            return forEachLoop.LoopVariable.Range.Contains(context.StatementRange.Start);
        }

        private bool IsInitializerActive(ForEach forEachLoop, IDebuggerContext context)
        {
            if (forEachLoop.Expression == null)
                return false;
            return forEachLoop.Expression.Range.Contains(context.StatementRange.Start);
        }

        private bool IsForeachKeywordActive(ForEach forEachLoop, IDebuggerContext context)
        {
            SourceRange forEachRange = forEachLoop.Range;
            return forEachRange.Start.Equals(context.StatementRange.Start);
        }

        /// <summary>
        /// True when the active statement lies between the loop variable and the collection
        /// expression, the position of the in keyword.
        /// </summary>
        private bool IsInKeywordActive(ForEach forEachLoop, IDebuggerContext context)
        {
            if (context.StatementRange.StartsAfter(forEachLoop.LoopVariable.Range))
                return context.StatementRange.EndsBefore(forEachLoop.Expression.Range);
            return false;
        }
        
        private IEvaluationResult GetCurrentEvaluationResult(IDebuggerContext context, ForEach forEachLoop)
        {
            Expression forEachLoopExpression = forEachLoop.Expression;
            if (forEachLoopExpression == null)
                return null;

            string expressionToEvaluate = GetIEnumerableCurrentExpresionToEvaluate(forEachLoopExpression);
            return context.EvaluateExpression(expressionToEvaluate,
                                       EvaluationOptions.CanCallToString | EvaluationOptions.UseClrTypeNames);
        }
        
        /// <summary>
        /// Builds text of the form expr.GetEnumerator().MoveNext(), using the language's own member
        /// access operator, so the debugger can evaluate it.
        /// </summary>
        private string GetIEnumerableCurrentExpresionToEvaluate(Expression forEachLoopExpression)
        {
            string generatedExpression = CodeRush.Language.GenerateElement(forEachLoopExpression);
            return String.Format("{0}{1}GetEnumerator(){1}MoveNext()",
                                 generatedExpression, CodeRush.Language.TypeAccessOperator);
        }

        public override void CleanUp()
        {
            base.CleanUp();
        }

        protected override bool IsValidLoop(LanguageElement element)
        {
            return element != null &&
                element.ElementType == LanguageElementType.ForEach;
        }
    }
}
