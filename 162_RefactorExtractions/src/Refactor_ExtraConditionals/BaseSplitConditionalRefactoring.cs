/*
 * Rewrites an if statement whose condition is a chain of one logical operator, chosen by a
 * subclass through ExpectedOperator, into nested if statements. IsAvailable runs GetAvailability,
 * which checks the condition and the caret and stores in _BreakType whether to split at the
 * operator under the caret or at every operand. Apply reads that stored choice, so it depends on
 * an availability check having run for the same caret. Apply collects the chain's operations and
 * operand leaves, clones the body, lets the subclass generate the replacement text, and writes it
 * over the if and its else. PrepareForPreview highlights the operands that will move.
 */
using System;
using System.Collections.Generic;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using EnvDTE80;
using DevExpress.Refactor.Diagnostics;
using static DevExpress.Refactor.Core.UI;
using DevExpress.ZenmeRix.Constants;

namespace Refactor_ExtraConditionals
{
    public abstract class BaseSplitConditionalRefactoring : BaseRefactoring
    {
        /// <summary>
        /// Set by IsValidSelection during the availability check and read by
        /// GenerateConditionalCode and SetupExpressionRanges; a check that fails before that point
        /// leaves the previous value in place.
        /// </summary>
        BreakConditionalType _BreakType;
        /// <summary>
        /// Span replaced by the generated code: the whole if, extended through its else when there
        /// is one; SplitConditional sets it just before ReplaceConditional reads it.
        /// </summary>
        SourceRange _RemoveRange;
        /// <summary>
        /// Reset at the start of each availability check and set only when the check succeeds; Name
        /// and subclass descriptions use it to mention the duplicated else.
        /// </summary>
        protected bool _HasElseStatement = false;
        SourceRangeCollection _ExpressionRanges;

        /// <summary>
        /// Returns the replacement source for the if and its else; an empty string makes
        /// ReplaceConditional leave the document unchanged.
        /// </summary>
        protected abstract string BreakAllConditionals(If activeIf, ExpressionCollection expressions, LanguageElementCollection nodes);
        protected abstract string BreakCurrentConditional(If activeIf, ExpressionCollection expressions, LanguageElementCollection nodes, SourcePoint caret);

        /// <summary>
        /// Every operator check in this class compares against this value.
        /// </summary>
        protected abstract LogicalOperator ExpectedOperator { get; }

        /// <summary>
        /// Accepts only a non-null operation using ExpectedOperator with both sides present; it
        /// checks the top of the condition only, not nested operations.
        /// </summary>
        bool IsValidLogicalOperation(LogicalOperation operation)
        {
            if (operation == null)
                return false;
            if (operation.LogicalOperator != this.ExpectedOperator)
                return false;
            Expression leftSide = operation.LeftSide;
            Expression rightSide = operation.RightSide;
            if (leftSide == null || rightSide == null)
                return false;

            return true;
        }

        /// <summary>
        /// Climbs past any number of ParenthesizedExpression wrappers, so for (a &amp;&amp; b) the
        /// operation's effective parent is whatever holds the parentheses.
        /// </summary>
        LanguageElement GetParentWithoutParens(LanguageElement child)
        {
            if (child == null)
                return null;
            LanguageElement parent = child.Parent;
            if (parent is ParenthesizedExpression)
                return GetParentWithoutParens(parent);
            return parent;
        }
        /// <summary>
        /// True only when every logical operation from current up to the if's condition, seen
        /// through parentheses, uses ExpectedOperator. For &amp;&amp; in if (a &amp;&amp; (b
        /// &amp;&amp; c)) the inner &amp;&amp; qualifies; in if (x || (b &amp;&amp; c)) it does
        /// not, because the walk meets || first.
        /// </summary>
        bool CanBreakCurrent(If parentIfStatement, LogicalOperation current)
        {
            if (parentIfStatement == null || current == null)
                return false;

            if (!current.IsParentedBy(parentIfStatement))
                return false;

            LogicalOperation operation = current;
            while (operation != null)
            {
                if (operation.LogicalOperator != ExpectedOperator)
                    return false;

                LanguageElement parent = GetParentWithoutParens(operation);
                if (parent == null)
                    return false;

                if (parent == parentIfStatement)
                    return true; // Can break and correctly encapsulate logic

                // A parent that is neither the if nor a logical operation ends the loop with null,
                // and the check fails.
                operation = parent as LogicalOperation;
            }

            return false;
        }
        /// <summary>
        /// Rejects any active text selection. The operator-token test runs first, so a caret on a
        /// breakable operator selects BreakCurrentOnly ahead of the keyword test.
        /// </summary>
        private bool IsValidSelection(If activeIf, ExpressionCollection operations, TextViewSelection selection, SourcePoint caret)
        {
            if (activeIf == null || operations == null || selection == null)
                return false;

            if (selection.Exists)
                return false;

            foreach (LogicalOperation operation in operations)
            {
                if (operation.OperatorRange.Contains(caret))
                {
                    if (CanBreakCurrent(activeIf, operation))
                    {
                        _BreakType = BreakConditionalType.BreakCurrentOnly;
                        return true;
                    }
                }
            }

            // This is where the condition starts. The area runs from the if keyword up to it, so a
            // caret on "if (" selects BreakEverything, but not a caret exactly at the condition
            // start.
            SourcePoint expressionEnd = activeIf.Expression.Range.Start;
            SourceRange breakableArea = new SourceRange(activeIf.Range.Start, expressionEnd);

            if (breakableArea.Contains(caret) && caret != expressionEnd)
            {
                _BreakType = BreakConditionalType.BreakEverything;
                return true;
            }

            return false;
        }
        protected virtual bool IsValidConditional(If activeIf)
        {
            return true;
        }
        /// <summary>
        /// Runs the checks in order: an enclosing if, a top-level condition using ExpectedOperator,
        /// a valid caret position (which also sets _BreakType), then the subclass hook.
        /// </summary>
        protected bool GetAvailability(RefactoringContext context)
        {
            _HasElseStatement = false;

            if (context == null)
                return false;

            If activeIf = GetActiveIfStatement(context.Element);
            if (activeIf == null)
                return false;

            LogicalOperation operation = activeIf.Expression as LogicalOperation;
            if (!IsValidLogicalOperation(operation))
                return false;

            ExpressionCollection operations = GetAllLogicalOperations(operation);
            if (!IsValidSelection(activeIf, operations, context.Selection, context.CaretPoint))
                return false;

            if (!IsValidConditional(activeIf))
                return false;

            _HasElseStatement = activeIf.HasElseStatement;
            return true;
        }

        /// <summary>
        /// Any _BreakType other than the two known modes yields empty text, so nothing is replaced.
        /// </summary>
        private string GenerateConditionalCode(If activeIf, ExpressionCollection expressions, LanguageElementCollection nodes, SourcePoint caret)
        {
            if (activeIf == null || expressions == null || nodes == null)
                return string.Empty;

            switch (_BreakType)
            {
                case BreakConditionalType.BreakEverything:
                    return BreakAllConditionals(activeIf, expressions, nodes);
                case BreakConditionalType.BreakCurrentOnly:
                    return BreakCurrentConditional(activeIf, expressions, nodes, caret);
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Strips the trailing line terminator from the generated text so it can be inserted in
        /// place.
        /// </summary>
        protected string GenerateElement(LanguageElement element)
        {
            string code = CodeRush.Language.GenerateElement(element);
            return CodeRush.StrUtil.RemoveTrailingLineTerminator(code);
        }
        /// <summary>
        /// When activeIf sits in a ParentingStatement and the language service returns non-empty
        /// block start and end tags for it, the generated element is wrapped in those tags;
        /// otherwise the plain overload is used.
        /// </summary>
        protected string GenerateElement(LanguageElement activeIf, LanguageElement element)
        {
            if (activeIf != null)
            {
                ParentingStatement parentStatement = activeIf.Parent as ParentingStatement;
                if (parentStatement != null)
                {
                    BlockInformationArgs args = CodeRush.Language.GetBlockNecessityInformation(parentStatement);
                    if (!string.IsNullOrEmpty(args.BlockStartTag) && !string.IsNullOrEmpty(args.BlockEndTag))
                        return args.BlockStartTag + GenerateElement(element) + args.BlockEndTag;
                }
            }

            return GenerateElement(element);
        }


        SourceRange GetActiveConditionalRange(If activeIf)
        {
            if (activeIf == null)
                return SourceRange.Empty;

            if (activeIf.HasElseStatement && activeIf.ElseStatement != null)
                return new SourceRange(activeIf.Range.Start, activeIf.ElseStatement.Range.End);

            return activeIf.Range;
        }
        /// <summary>
        /// Clones each child node of the if, so the generated ifs own copies and the parsed tree is
        /// left untouched; a null if gives an empty collection.
        /// </summary>
        protected LanguageElementCollection GetActiveIfNodes(If activeIf)
        {
            LanguageElementCollection nodes = new LanguageElementCollection();
            if (activeIf == null)
                return nodes;

            for (int i = 0; i < activeIf.NodeCount; ++i)
            {
                LanguageElement node = activeIf.Nodes[i] as LanguageElement;
                nodes.Add(node.Clone() as LanguageElement);
            }

            return nodes;
        }
        /// <summary>
        /// Uses the element itself when it is an If, otherwise its nearest If ancestor, so a caret
        /// inside a nested if picks the innermost one.
        /// </summary>
        protected If GetActiveIfStatement(LanguageElement element)
        {
            if (element == null)
                return null;

            if (element is If)
                return element as If;

            return element.GetParent(LanguageElementType.If) as If;
        }
        /// <summary>
        /// Turns the operations into the operands placed in the new ifs. Operations with an
        /// ancestor of another operator are skipped. An operation with another operator that sits
        /// directly in the chain is kept whole as one operand. For an expected-operator operation,
        /// only sides that are not logical operations are kept, because the others are visited on
        /// their own. For if (a &amp;&amp; b &amp;&amp; c), parsed as (a &amp;&amp; b) &amp;&amp;
        /// c, the sorted result is a, b, c.
        /// </summary>
        ExpressionCollection GetAllLogicalExpressions(ExpressionCollection logicalOperations)
        {
            ExpressionCollection expressions = new ExpressionCollection();
            if (logicalOperations == null)
                return expressions;

            for (int i = 0; i < logicalOperations.Count; ++i)
            {
                LogicalOperation operation = logicalOperations[i] as LogicalOperation;
                if (!IsInExpectedChain(operation))
                    continue;
                if (ExpectedOperator != operation.LogicalOperator)
                {
                    expressions.Add(operation);
                    continue;
                }

                Expression left = operation.LeftSide;
                Expression right = operation.RightSide;

                if (!(left is LogicalOperation))
                    expressions.Add(left);
                if (!(right is LogicalOperation))
                    expressions.Add(right);
            }

            expressions.Sort(new SourceRangeSorter());
            return expressions;
        }
        /// <summary>
        /// True when every logical ancestor, seen through parentheses, uses ExpectedOperator; the
        /// walk stops at the first ancestor that is not a logical operation, so an operation with
        /// no logical parent counts as in the chain.
        /// </summary>
        bool IsInExpectedChain(LogicalOperation operation)
        {
            LogicalOperation parent = GetParentWithoutParens(operation) as LogicalOperation;
            while (parent != null)
            {
                if (parent.LogicalOperator != ExpectedOperator)
                    return false;
                parent = GetParentWithoutParens(parent) as LogicalOperation;
            }
            return true;
        }
        /// <summary>
        /// Collects the operation and every LogicalOperation reachable through direct left or right
        /// sides, depth first, then sorts them by start position. A parenthesized side is not a
        /// LogicalOperation, so its contents are not entered. Each item is a clone whose parent is
        /// set to the original's parent, so parent walks from it reach the real tree and the if.
        /// </summary>
        ExpressionCollection GetAllLogicalOperations(Expression expression)
        {
            ExpressionCollection operations = new ExpressionCollection();

            if (expression == null)
                return operations;

            LogicalOperation operation = expression as LogicalOperation;
            if (operation == null)
                return operations;

            LogicalOperation operationClone = operation.Clone() as LogicalOperation;
            operationClone.SetParent(operation.Parent);
            operations.Add(operationClone);

            operations.AddRange(GetAllLogicalOperations(operation.LeftSide));
            operations.AddRange(GetAllLogicalOperations(operation.RightSide));

            operations.Sort(new SourceRangeSorter());
            return operations;
        }
        protected LanguageElement GetElseStatementClone(If activeIf)
        {
            if (activeIf == null)
                return null;

            Statement elseStatement = activeIf.ElseStatement;
            if (elseStatement == null)
                return null;

            return elseStatement.Clone() as LanguageElement;
        }
        /// <summary>
        /// Splits the ordered operands at the first one that starts after the caret: the earlier
        /// operands form the outer condition and the rest form the inner one. For a &amp;&amp; b
        /// &amp;&amp; c with the caret on the second &amp;&amp;, index 2 is found, giving a
        /// &amp;&amp; b and c. If no operand starts after the caret, both outputs stay null.
        /// </summary>
        protected void GetIfStatementExpressions(ExpressionCollection expressions, SourcePoint caret, out Expression parentIfExpresion, out Expression innerIfExpression)
        {
            parentIfExpresion = null;
            innerIfExpression = null;
            if (expressions == null)
                return;

            for (int i = 0; i < expressions.Count; ++i)
            {
                if (expressions[i].Range.Start > caret)
                {
                    parentIfExpresion = GetNewLogicalExpression(expressions, 0, i);
                    innerIfExpression = GetNewLogicalExpression(expressions, i, expressions.Count);
                    break;
                }
            }
        }
        string GetNewConditionalCode(If activeIf, ExpressionCollection operations, SourcePoint caret)
        {
            if (activeIf == null || operations == null)
                return string.Empty;

            ExpressionCollection expressions = GetAllLogicalExpressions(operations);
            LanguageElementCollection nodes = GetActiveIfNodes(activeIf);

            return GenerateConditionalCode(activeIf, expressions, nodes, caret);
        }
        /// <summary>
        /// Joins expressions from startIndex up to, but not including, endIndex from left to right,
        /// so a, b, c becomes (a &amp;&amp; b) &amp;&amp; c for &amp;&amp;; a single expression is
        /// simplified and returned on its own.
        /// </summary>
        Expression GetNewLogicalExpression(ExpressionCollection expressions, int startIndex, int endIndex)
        {
            if (expressions == null)
                return null;

            int diff = endIndex - startIndex;
            if (diff <= 1)
                return expressions[startIndex].Simplify();

            Expression left = expressions[startIndex];
            Expression right = expressions[startIndex + 1];
            LogicalOperation operation = new LogicalOperation(left, ExpectedOperator, right);
            for (int i = startIndex + 2; i < endIndex; ++i)
                operation = new LogicalOperation(operation, ExpectedOperator, expressions[i]);

            return operation.Simplify();
        }


        /// <summary>
        /// Inserts through the text expansion service, which lets the text carry caret markers;
        /// empty text returns before the delete, so the document never loses text without a
        /// replacement.
        /// </summary>
        void ReplaceConditional(TextDocument document, string newConditionalCode)
        {
            if (document == null || CodeRush.StrUtil.IsNullOrEmpty(newConditionalCode))
                return;

            document.DeleteText(_RemoveRange);
            CodeRush.TextExpansions.Insert(document, _RemoveRange.Start, newConditionalCode, false, true);
        }
        /// <summary>
        /// The remove range is taken from the live if before code generation.
        /// </summary>
        void SplitConditional(TextDocument document, If activeIf, ExpressionCollection operations, SourcePoint caret)
        {
            if (document == null || activeIf == null || operations == null)
                return;

            _RemoveRange = GetActiveConditionalRange(activeIf);
            string newConditionalCode = GetNewConditionalCode(activeIf, operations, caret);

            ReplaceConditional(document, newConditionalCode);
        }
        protected void ApplyRefactoring(TextDocument document, If activeIf, SourcePoint caret)
        {
            if (document == null)
            {
                Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }
            if (activeIf == null)
            {
                Log.SendErrorWithStackTrace("Active If statement is null.");
                return;
            }

            LogicalOperation operation = activeIf.Expression as LogicalOperation;
            if (operation == null)
            {
                Log.SendErrorWithStackTrace("Invalid If statement expression.");
                return;
            }

            ExpressionCollection operations = GetAllLogicalOperations(operation);
            SplitConditional(document, activeIf, operations, caret);
        }

        public override bool LanguageSupported(string languageID)
        {
            return base.LanguageSupported(languageID);
        }
        protected override bool IsAvailable(RefactoringContext context)
        {
            return GetAvailability(context);
        }
        protected override void Apply(RefactoringContext context)
        {
            If activeIf = GetActiveIfStatement(context.Element);
            ApplyRefactoring(context.Document, activeIf, context.CaretPoint);
        }

        /// <summary>
        /// For BreakEverything every operand is marked. Otherwise, when the element under the caret
        /// is a logical operation, its left side and the span from its right side to the condition
        /// end are marked, matching the outer and inner parts of a single split.
        /// </summary>
        void SetupExpressionRanges(ExpressionCollection expressions, LanguageElement active, SourcePoint expressionEnd, SourcePoint caret)
        {
            _ExpressionRanges = new SourceRangeCollection();

            if (_BreakType == BreakConditionalType.BreakEverything)
            {
                foreach (Expression expression in expressions)
                    _ExpressionRanges.Add(expression.Range);
            }
            else if (active is LogicalOperation)
            {
                LogicalOperation activeOperation = (LogicalOperation)active;
                _ExpressionRanges.Add(activeOperation.LeftSide.Range);
                _ExpressionRanges.Add(new SourceRange(activeOperation.RightSide.Range.Start, expressionEnd));
            }
        }
        /// <summary>
        /// Rebuilds the operands from the parsed if, then draws an arrow at each marked range's end
        /// and a highlight over the range; no preview is requested when nothing is marked.
        /// </summary>
        protected override void PrepareForPreview(PrepareContentPreviewEventArgs ea, out bool wantPaintPreview)
        {
            wantPaintPreview = false;

            If activeIf = GetActiveIfStatement(ea.Element);
            if (activeIf == null || activeIf.Expression == null)
                return;

            ExpressionCollection operations = GetAllLogicalOperations(activeIf.Expression);
            ExpressionCollection expressions = GetAllLogicalExpressions(operations);
            if (expressions == null)
                return;

            SourcePoint expressionEnd = activeIf.Expression.Range.End;
            SetupExpressionRanges(expressions, ea.Element, expressionEnd, ea.Caret);
            if (_ExpressionRanges == null || _ExpressionRanges.Count == 0)
                return;

            foreach (SourceRange range in _ExpressionRanges)
            {
                ea.AddArrow90(range.End);
                ea.AddBrushStrokeHighlighter(range, RefactorColors.MoveCode);
            }

            wantPaintPreview = true;
        }

        public override string Caption
        {
            get { return SplitConditionals.ActionHintText; }
        }
        public override string Description
        {
            get { return string.Empty; }
        }
        /// <summary>
        /// Appends the else note when the last successful availability check found an else clause.
        /// </summary>
        public override string Name
        {
            get
            {
                string name = SplitConditionals.Name;
                if (_HasElseStatement)
                    name = name + " (and duplicate else block)";
                return name;
            }
        }
    }
}
