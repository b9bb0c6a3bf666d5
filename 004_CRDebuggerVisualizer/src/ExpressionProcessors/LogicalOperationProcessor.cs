/*
 * Expands binary logical and bitwise operations, flattening a left-nested chain of operators of
 * the same family into one level of child nodes. ExpandCore walks the original tree and the
 * sanitized tree returned by the code generator in step. For each operand it adds an operator
 * decoration and a template placeholder, and it substitutes the placeholders into the sanitized
 * tree before generating its code. The static operator table supplies both the family reported by
 * FillExpressionInfo and the sameness test used during the walk.
 */
using DevExpress.CodeRush.StructuralParser;
using System.Collections.Generic;

namespace CR_DebuggerVisualizer.ExpressionProcessors
{
    class LogicalOperationProcessor : BasePreRoslynExpressionProcessor<LogicalOperation>
    {
        /// <summary>
        /// Maps each operator to its family; XOR goes to the general Bitwise family, so XOR chains
        /// group only with XOR, and an operator missing from the table never merges with its child.
        /// </summary>
        static Dictionary<LogicalOperator, OperatorFamily> _OperatorTypes = new Dictionary<LogicalOperator, OperatorFamily>()
        {
            {LogicalOperator.BitwiseAnd, OperatorFamily.BitwiseAnd},
            {LogicalOperator.BitwiseOr, OperatorFamily.BitwiseOr},
            {LogicalOperator.BitwiseXor, OperatorFamily.Bitwise},
            {LogicalOperator.BooleanAnd, OperatorFamily.BooleanAnd},
            {LogicalOperator.BooleanOr, OperatorFamily.BooleanOr},
            {LogicalOperator.None, OperatorFamily.None}
        };

        protected override void ExpandCore(ExpressionInfo info, LogicalOperation expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            info.Add(new ExpressionDecor(expression.OperatorRange, expression.OperatorText));
            PreRoslynRuntimeCodeGenerator codeGenerator = (PreRoslynRuntimeCodeGenerator)vsDebugger.CodeGenerator;
            LogicalOperation sanitizedExpression = (LogicalOperation)codeGenerator.SanitizeExpression(expression, cache);
            // The root's right operand is handled first because a left-associative chain such as a
            // && b && c parses as (a && b) && c, putting c on the right of the root.
            string rightSideTemplate = info.CreateTemplateCode();
            info.Add(new PreRoslynExpressionTreeNodeData(expression.RightSide, rightSideTemplate));
            ReplaceWithTemplate(sanitizedExpression.RightSide, rightSideTemplate);
            LogicalOperation currentExpression = expression;
            LogicalOperation currentSanitizedExpression = sanitizedExpression;
            LogicalOperation similarExpressionInParentExpression = null;
            LogicalOperation similarExpressionInSanitizedExpression = null;
            // Each pass descends one level into the left operand while it has the same operator
            // family; both trees must match at each level or the walk stops.
            do
            {
                similarExpressionInParentExpression = CheckForSimilarOperator(currentExpression, currentExpression.LeftSide);
                similarExpressionInSanitizedExpression = CheckForSimilarOperator(currentSanitizedExpression, currentSanitizedExpression.LeftSide);
                if (similarExpressionInParentExpression != null && similarExpressionInSanitizedExpression != null)
                {
                    info.Add(new ExpressionDecor(similarExpressionInParentExpression.OperatorRange, similarExpressionInParentExpression.OperatorText));
                    rightSideTemplate = info.CreateTemplateCode();
                    info.Add(new PreRoslynExpressionTreeNodeData(similarExpressionInParentExpression.RightSide, rightSideTemplate));
                    ReplaceWithTemplate(similarExpressionInSanitizedExpression.RightSide, rightSideTemplate);
                    currentExpression = similarExpressionInParentExpression;
                    currentSanitizedExpression = similarExpressionInSanitizedExpression;
                }
            } while (similarExpressionInParentExpression != null && similarExpressionInSanitizedExpression != null);
            // The leftmost operand left after the walk gets the last placeholder; for a && b && c
            // the placeholders go to c, then b, then a.
            rightSideTemplate = info.CreateTemplateCode();
            info.Add(new PreRoslynExpressionTreeNodeData(currentExpression.LeftSide, rightSideTemplate));
            ReplaceWithTemplate(currentSanitizedExpression.LeftSide, rightSideTemplate);
            // Code is generated from the sanitized root, which by now holds the placeholders from
            // every flattened level.
            info.TemplatedCode = codeGenerator.GenerateSanitizedExpression(sanitizedExpression);
        }

        protected override bool IsValidTopExpressionCore(LogicalOperation expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            return true;
        }

        protected override bool CanBeVisualizedCore(LogicalOperation expression, IDeclarationCache cache)
        {
            return true;
        }

        protected override void FillExpressionInfo(ExpressionInfo info, LogicalOperation expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            OperatorFamily operatorType;
            // An operator missing from the table leaves the family at the enum's default value,
            // because TryGetValue assigns the default on failure.
            _OperatorTypes.TryGetValue(expression.LogicalOperator, out operatorType);
            info.OperatorFamily = operatorType;
            info.IsComplexBooleanExpression = IsComplexBooleanExpression(expression);
        }

        /// <summary>
        /// Returns the left child only when it is itself a logical operation and both operators are
        /// in the table with the same family, so (a || b) &amp;&amp; c stays unmerged.
        /// </summary>
        private static LogicalOperation CheckForSimilarOperator(LogicalOperation parent, Expression leftSide)
        {
            LogicalOperation child = leftSide as LogicalOperation;
            if (child == null)
                return null;
            OperatorFamily parentOperatorType;
            if (!_OperatorTypes.TryGetValue(parent.LogicalOperator, out parentOperatorType))
                return null;
            OperatorFamily operatorType;
            if (!_OperatorTypes.TryGetValue(child.LogicalOperator, out operatorType))
                return null;
            if (parentOperatorType == operatorType)
                return child;
            return null;
        }

        /// <summary>
        /// XOR and None are not counted as complex boolean expressions.
        /// </summary>
        private bool IsComplexBooleanExpression(LogicalOperation expression)
        {
            return expression.LogicalOperator == LogicalOperator.BitwiseAnd ||
                   expression.LogicalOperator == LogicalOperator.BooleanAnd ||
                   expression.LogicalOperator == LogicalOperator.BitwiseOr ||
                   expression.LogicalOperator == LogicalOperator.BooleanOr;
        }
    }
}
