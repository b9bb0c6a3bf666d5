/*
 * Counts iterations of for loops and works out where a step from a for-loop header leads. The
 * debugger can stop on several parts of one loop header, so a per-loop set of flags records which
 * parts have already been visited: initializer, condition, open brace and first body node.
 * ShouldIncrementIterationOfForLoop combines those flags with the condition's evaluated value to
 * decide whether the current stop begins a new pass; the base class then bumps the shown counter.
 * For next-statement lookup, C#-style loops are classified by which header part is active. VB For
 * loops instead build a bound-check expression and evaluate it in the debugger.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CSharp;

namespace CR_DebuggerVisualizer
{
    class ForLoopProcessor : LoopsProcessorBase
    {
        /// <summary>
        /// Holds the visit flags for each loop element. Entries are only added or OR-ed into here,
        /// and only CleanUp removes them.
        /// </summary>
        private Dictionary<LanguageElement, ForLoopPasses> _ForLoopPasses = new Dictionary<LanguageElement, ForLoopPasses>();

        #region IDebuggerContextProcessor Members

        public override string Name
        {
            get { return "For loop"; }
        }


        /// <summary>
        /// Only For elements can be counted; anything else returns false.
        /// </summary>
        protected override bool IncrementIteration(IDebuggerContext context, LanguageElement activeLoop)
        {
            For forLoop = activeLoop as For;
            if (forLoop == null)
                return false;
            return ShouldIncrementIterationOfForLoop(context, forLoop);
        }

        #endregion
        #region For Loop Flags

        /// <summary>
        /// Each member is a separate bit, so several can be recorded together for one loop.
        /// </summary>
        [Flags]
        public enum ForLoopPasses
        {
            Initalizer = 0x01,
            Condition = 0x02,
            OpenCurlyBrace = 0x04,
            FirstNode = 0x08

        }

        /// <summary>
        /// Adds the loop with the given flags on first sight, otherwise ORs them in, so setting a
        /// flag twice has no further effect.
        /// </summary>
        private void SetForLoopFlag(For forLoop, ForLoopPasses forLoopPasses)
        {
            if (!_ForLoopPasses.ContainsKey(forLoop))
                _ForLoopPasses.Add(forLoop, forLoopPasses);
            else 
                _ForLoopPasses[forLoop] |= forLoopPasses;
        }

        /// <summary>
        /// Returns false for a loop never seen; otherwise every bit of flag must be present.
        /// </summary>
        private bool IsFlagSet(For forLoop, ForLoopPasses flag)
        {
            if (!_ForLoopPasses.ContainsKey(forLoop))
                return false;
            return (_ForLoopPasses[forLoop] & flag) == flag;
        }
               
        private bool IsInitializerPassed(For forLoop)
        {
            return IsFlagSet(forLoop, ForLoopPasses.Initalizer);
        }

        private bool IsConditionPassed(For forLoop)
        {
            return IsFlagSet(forLoop, ForLoopPasses.Condition);
        }

        private bool IsCurlyBracePassed(For forLoop)
        {
           return IsFlagSet(forLoop, ForLoopPasses.OpenCurlyBrace);
        }

        private bool IsFirstNodePassed(For forLoop)
        {
            return IsFlagSet(forLoop, ForLoopPasses.FirstNode);
        }
        
        #endregion

        /// <summary>
        /// Decides whether the current debugger stop begins a new iteration. Flag states are read
        /// once at the start, so a flag set in this call only affects later calls. Trace for a loop
        /// like for (int i = 0; i &lt; 3; i++) { }: a stop in the initializer sets Initializer and
        /// returns true, so the counter shows 1. The first stop in the condition with a true value
        /// sets Condition and returns false, because that pass was already counted. Each later stop
        /// in the condition with a true value returns true.
        /// </summary>
        private bool ShouldIncrementIterationOfForLoop(IDebuggerContext context, For forLoop)
        {
            bool hasInitializer = HasInitializer(forLoop);
            bool hasCondition = HasCondition(forLoop);
            bool hasBraces = HasBraces(forLoop);

            bool isInitializerPassed = IsInitializerPassed(forLoop);
            bool isConditionPassed = IsConditionPassed(forLoop);
            bool isCurlyBracePassed = IsCurlyBracePassed(forLoop);
            bool isFirstNodePassed = IsFirstNodePassed(forLoop);

            #region Initializer
            if (hasInitializer && IsInitializerActive(forLoop, context.ActiveElement))
            {
                SetForLoopFlag(forLoop, ForLoopPasses.Initalizer);
                return true;
            }

            Expression booleanCondition = forLoop.Condition;
			bool? isBooleanConditionSatisfied = IsBooleanConditionSatisfied(context, booleanCondition);
            #endregion
            #region Condition Section
            // The first clause holds when the initializer has been passed or there is none. A
            // false or unknown condition value does not enter this branch.
            if ((hasInitializer && isInitializerPassed || !hasInitializer) && hasCondition && IsConditionActive(forLoop, context.ActiveElement)
                && isBooleanConditionSatisfied == true)
			{
                if (!isConditionPassed)
                {
                    SetForLoopFlag(forLoop, ForLoopPasses.Condition);
                    return false;
                }
                return true;
            }

            // When the condition's value is unknown, entry into the body is detected at the open
            // brace instead. For a loop without braces, it is detected at the first body node.
            if ((hasInitializer && isInitializerPassed || !hasInitializer)
                && hasCondition
                && isBooleanConditionSatisfied == null)
            {
                #region Open curly brace
                if (hasBraces && IsAtOpenCurlyBrace(forLoop, context))
                {
                    if (!isCurlyBracePassed)
                    {
                        SetForLoopFlag(forLoop, ForLoopPasses.OpenCurlyBrace);
                        // The outer test allows this point only when the initializer was passed or
                        // is absent. So a false isInitializerPassed means there is no initializer,
                        // and this first brace visit counts the first pass. With an initializer,
                        // that pass was already counted.
                        return !isInitializerPassed;
                    }
                    return true;
                }
                #endregion
                // For a loop without braces, the first visit to the first body node only records
                // the flag and falls through to false; later visits return true.
                if (!hasBraces && IsAtFirstNode(forLoop, context.ActiveElement))
                {
                    if (isFirstNodePassed)
                        return true;
                    SetForLoopFlag(forLoop, ForLoopPasses.FirstNode);
                }
            }
            #endregion
            #region Empty Condition
            else if ((hasInitializer && isInitializerPassed || !hasInitializer) && !hasCondition)
            {
                // A loop with no condition has no value to test, so the same open-brace and
                // first-node markers decide.
                if (hasBraces && IsAtOpenCurlyBrace(forLoop, context))
                {
                    if (!isCurlyBracePassed)
                    {
                        SetForLoopFlag(forLoop, ForLoopPasses.OpenCurlyBrace);
                        return !isInitializerPassed;
                    }
                    return true;
                }
                if (hasInitializer && isInitializerPassed || !hasInitializer)
                    if (!hasCondition && !hasBraces && IsAtFirstNode(forLoop, context.ActiveElement))
                    {
                        if (isFirstNodePassed)
                            return true;
                        SetForLoopFlag(forLoop, ForLoopPasses.FirstNode);
                    }
            }
            #endregion
            // Reached for a false condition, for stops before the initializer has been passed, for
            // stops elsewhere in the loop, and for first visits that only recorded a flag.
            return false;
        }
        
        private bool IsConditionActive(For forLoop, LanguageElement activeElement)
        {
            if (!HasCondition(forLoop))
                return false;
            // A stop counts as in the condition when the active element starts inside the
            // condition's range.
            return forLoop.Condition.Range.Contains(activeElement.Range.Start);
        }

        private bool IsInitializerActive(For forLoop, LanguageElement activeElement)
        {
            foreach (LanguageElement initializer in (NodeList)forLoop.Initializers)
                if (initializer.Range.Contains(activeElement.Range.Start))
                    return true;
            return false;
        }

        /// <summary>
        /// Tests only the final initializer, which lets GetForNextStatement tell it apart from
        /// earlier ones.
        /// </summary>
        private bool IsLastInitializerActive(For forLoop, LanguageElement activeElement)
        {
            if (!HasInitializer(forLoop))
                return false;

            return forLoop.Initializers[forLoop.Initializers.Count - 1].Range.Contains(activeElement.Range.Start);
        }

        private bool IsIncrementorActive(For forLoop, LanguageElement activeElement)
        {
            foreach (LanguageElement incrementor in (NodeList)forLoop.Incrementors)
                if (incrementor.Range.Contains(activeElement.Range.Start))
                    return true;
            return false;
        }

        private bool HasIncrementor(For forLoop)
        {
            return forLoop.Incrementors != null && forLoop.Incrementors.Count > 0;
        }

        private bool HasInitializer(For forLoop)
        {
            return forLoop.Initializers != null && forLoop.Initializers.Count > 0;
        }

        private bool HasCondition(For forLoop)
        {
            return forLoop.Condition != null;
        }
        /// <summary>
        /// Handles only a For that is the active element or has it among its details. Anything
        /// else, or a null from GetForNextStatement, goes to the base, which returns null with an
        /// empty point.
        /// </summary>
        protected override LanguageElement GetLoopNextStatementElement(IDebuggerContext context, LanguageElement activeElement, LanguageElement parentLoop, out SourcePoint nextStatementPoint)
        {
            For parentFor = parentLoop as For;
            if (parentFor != null)
            {
                if (parentFor == activeElement || parentFor.HasInDetails(activeElement))
                {
                    LanguageElement resultElement = GetForNextStatement(context, activeElement, parentFor, out nextStatementPoint);
                    if (resultElement != null)
                        return resultElement;
                }
            }

            return base.GetLoopNextStatementElement(context, activeElement, parentLoop, out nextStatementPoint);
        }

        /// <summary>
        /// Picks an entry point from where the active element sits, testing in this order: last
        /// initializer, any other initializer, condition, incrementor, open brace, closing brace.
        /// For an earlier initializer, the active element itself becomes the start element. The
        /// last-initializer test must come before the general one, because the last initializer
        /// also passes that test. An unknown condition value, or no match at all, returns null with
        /// an empty point.
        /// </summary>
        private LanguageElement GetForNextStatement(IDebuggerContext context, LanguageElement activeElement, For forLoop, out SourcePoint nextStatementPoint)
        {
            nextStatementPoint = SourcePoint.Empty;
            if (forLoop == null)
                return null;
            // VB For loops are resolved from their To and Step expressions instead.
            DevExpress.CodeRush.StructuralParser.VB.VBFor vbFor = forLoop as DevExpress.CodeRush.StructuralParser.VB.VBFor;
            if (vbFor != null)
                return GetVBForNextStatement(context, ref nextStatementPoint, vbFor);

            LanguageElement languageElement = forLoop;
            StatementEntryPoint entryPoint = StatementEntryPoint.PreviousStatement;
            if (IsLastInitializerActive(forLoop, activeElement))
                entryPoint = StatementEntryPoint.Initializer;
            else if (IsInitializerActive(forLoop, activeElement))
            {
                entryPoint = StatementEntryPoint.PreviousStatement;
                languageElement = activeElement;
            }
            else if (IsConditionActive(forLoop, activeElement))
            {
				bool? isBooleanConditionSatisfied = IsBooleanConditionSatisfied(context, forLoop.Condition);
                if (isBooleanConditionSatisfied == null)
                    return null;
                if (isBooleanConditionSatisfied == true)
                    entryPoint = StatementEntryPoint.PassedCondition;
                else
                    entryPoint = StatementEntryPoint.FailedCondition;
            }
            else if (IsIncrementorActive(forLoop, activeElement))
                entryPoint = StatementEntryPoint.Incrementor;
            else if (IsAtOpenCurlyBrace(forLoop, context))
                entryPoint = StatementEntryPoint.OpenBrace;
            else if (IsAtClosingCurlyBrace(forLoop, context))
                entryPoint = StatementEntryPoint.CloseBrace;
            else return null;
            return GetNextStatementElement(languageElement, entryPoint, out nextStatementPoint);
        }

        /// <summary>
        /// Needs at least one initializer, and the first one's Name is used as the loop variable;
        /// with none it returns null. The comparison direction follows the sign of the evaluated
        /// step: For i = 1 To 5 builds i&gt;5, while For i = 10 To 1 Step -1 builds i&lt;1.
        /// </summary>
        private LanguageElement GetVBForNextStatement(IDebuggerContext context, ref SourcePoint nextStatementPoint, DevExpress.CodeRush.StructuralParser.VB.VBFor vbForLoop)
        {
            LanguageElement firstNode = GetFirstNode(vbForLoop);
            Expression toExpression = vbForLoop.ToExpression;
            LanguageElementCollection initializers = vbForLoop.Initializers;
            if (initializers == null || initializers.Count == 0)
                return null;
            LanguageElement initializer = initializers[0];
            if (initializer == null)
                return null;
            Expression stepExpression = vbForLoop.StepExpression;
            // A missing Step is treated as the literal 1, which leads to the > comparison.
            if (stepExpression == null)
                stepExpression = new PrimitiveExpression("1");
            string initializerName = initializer.Name;
            string condition = CodeRush.Language.GenerateElement(toExpression);
            string step = CodeRush.Language.GenerateElement(stepExpression);

            IEvaluationResult stepEvaluation = context.EvaluateExpression(step, EvaluationOptions.CanCallToString| EvaluationOptions.UseClrTypeNames);
            string or = ">";
            // Only the first character of the evaluated text is checked; a failed or empty step
            // evaluation keeps >.
            if (stepEvaluation != null && !string.IsNullOrEmpty(stepEvaluation.Value.Value))
            {
                or = stepEvaluation.Value.Value[0] == '-' ? "<" : ">";
            }
            string condExp = string.Format("{0}{1}{2}", initializerName, or, condition);
            IEvaluationResult isConditionsatisfied = context.EvaluateExpression(condExp,EvaluationOptions.CanCallToString| EvaluationOptions.UseClrTypeNames);
            // Without a value from the debugger the next statement cannot be decided.
            if (isConditionsatisfied == null || !isConditionsatisfied.HasValue)
                return null;

            // A true result means the loop variable has passed the bound, so execution leaves the
            // loop; a false result leads to the first body statement; a non-boolean or failed
            // evaluation yields null.
            if (isConditionsatisfied.Value.IsBooleanTrue)
                return GetNextStatementElement(vbForLoop, StatementEntryPoint.FailedCondition, out nextStatementPoint);
            if (isConditionsatisfied.Value.IsBooleanFalse)
            {
                if (firstNode != null)
                {
                    nextStatementPoint = firstNode.Range.Start;
                    return firstNode;
                }
            }
            return null;
        }

        /// <summary>
        /// Drops the recorded flags and the dictionary itself. Any later call that reads or sets
        /// flags would find no dictionary, so this must be the last call on the processor.
        /// </summary>
        public override void CleanUp()
        {
            base.CleanUp();
            _ForLoopPasses.Clear();
            _ForLoopPasses = null;
        }

        /// <summary>
        /// Only elements whose type is For are handled, so other loop kinds get no counter from
        /// this processor.
        /// </summary>
        protected override bool IsValidLoop(LanguageElement element)
        {
            return element != null && element.ElementType == LanguageElementType.For;
        }
    }
}
