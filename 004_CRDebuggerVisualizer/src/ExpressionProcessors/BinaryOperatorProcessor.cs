/*
 * Expands binary operator expressions for the visualizer, flattening left-nested chains of
 * operators from the same family into one level of children. ExpandCore walks the original tree
 * and a sanitized copy in step: template placeholders replace the operands in the copy, and node
 * data records the matching original operands. TemplatedCode is then generated from the copy.
 * FillExpressionInfo records the operator family and whether the operator is a boolean or bitwise
 * and/or.
 */
namespace CR_DebuggerVisualizer.ExpressionProcessors
{
    using DevExpress.CodeRush.StructuralParser;
    using System.Collections.Generic;

    internal class BinaryOperatorProcessor : BasePreRoslynExpressionProcessor<BinaryOperatorExpression>
    {
        #region Fields

        /// <summary>
        /// Operators in the same family can be flattened together. Exclusive-or has its own Bitwise
        /// family, so it never chains with &amp; or |. Modulus is kept apart from multiplication.
        /// </summary>
        private static Dictionary<BinaryOperatorType, OperatorFamily> _OperatorTypes = new Dictionary<BinaryOperatorType, OperatorFamily>
        {
            { BinaryOperatorType.Add, OperatorFamily.Addition },
            { BinaryOperatorType.Subtract, OperatorFamily.Addition },
            { BinaryOperatorType.Concatenation, OperatorFamily.Addition },
            { BinaryOperatorType.Divide, OperatorFamily.Multiplication },
            { BinaryOperatorType.Multiply, OperatorFamily.Multiplication },
            { BinaryOperatorType.IntegerDivision, OperatorFamily.Multiplication },
            { BinaryOperatorType.Modulus, OperatorFamily.Modulo },
            { BinaryOperatorType.GreaterThan, OperatorFamily.Comparison },
            { BinaryOperatorType.GreaterThanOrEqual, OperatorFamily.Comparison },
            { BinaryOperatorType.IdentityEquality, OperatorFamily.Comparison },
            { BinaryOperatorType.IdentityInequality, OperatorFamily.Comparison },
            { BinaryOperatorType.LessThan, OperatorFamily.Comparison },
            { BinaryOperatorType.LessThanOrEqual, OperatorFamily.Comparison },
            { BinaryOperatorType.ValueEquality, OperatorFamily.Comparison },
            { BinaryOperatorType.ValueInequality, OperatorFamily.Comparison },
            { BinaryOperatorType.Like, OperatorFamily.Comparison },
            { BinaryOperatorType.BitwiseAnd, OperatorFamily.BitwiseAnd },
            { BinaryOperatorType.BitwiseOr, OperatorFamily.BitwiseOr },
            { BinaryOperatorType.ExclusiveOr, OperatorFamily.Bitwise },
            { BinaryOperatorType.BooleanAnd, OperatorFamily.BooleanAnd },
            { BinaryOperatorType.BooleanOr, OperatorFamily.BooleanOr },
            { BinaryOperatorType.None, OperatorFamily.None },
        };

        #endregion Fields

        #region Protected Methods

        protected override bool IsValidTopExpressionCore(BinaryOperatorExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger) => true;

        protected override bool CanBeVisualizedCore(BinaryOperatorExpression expression, IDeclarationCache cache) => true;

        protected override void ExpandCore(ExpressionInfo info, BinaryOperatorExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            info.Add(new ExpressionDecor(expression.OperatorRange, expression.OperatorText));

            var codeGenerator = (PreRoslynRuntimeCodeGenerator)vsDebugger.CodeGenerator;
            var sanitizedExpression = (BinaryOperatorExpression)codeGenerator.SanitizeExpression(expression, cache);
            string template = info.CreateTemplateCode();
            // Templates are created right to left. For a + b - c, parsed as (a + b) - c, the first
            // template goes to c.
            info.Add(new PreRoslynExpressionTreeNodeData(expression.RightSide, template));
            ReplaceWithTemplate(sanitizedExpression.RightSide, template);
            BinaryOperatorExpression current = expression;
            BinaryOperatorExpression sanitizedCurrent = sanitizedExpression;
            BinaryOperatorExpression parent = null;
            BinaryOperatorExpression sanitizedParent = null;
            // The loop continues while the left operand is a binary operator of the same family in
            // both trees; stopping when either tree fails keeps the original and sanitized nodes
            // aligned. In the example, a + b qualifies, so its "+" becomes a decoration and b gets
            // the second template.
            do
            {
                parent = CheckForSimilarOperator(current, current.LeftSide);
                sanitizedParent = CheckForSimilarOperator(sanitizedCurrent, sanitizedCurrent.LeftSide);
                if (parent != null && sanitizedParent != null)
                {
                    info.Add(new ExpressionDecor(parent.OperatorRange, parent.OperatorText));

                    template = info.CreateTemplateCode();
                    info.Add(new PreRoslynExpressionTreeNodeData(parent.RightSide, template));
                    ReplaceWithTemplate(sanitizedParent.RightSide, template);
                    current = parent;
                    sanitizedCurrent = sanitizedParent;
                }
            }
            while (parent != null && sanitizedParent != null);

            // The innermost left operand that is not a same-family operator (a in the example)
            // gets the last template.
            template = info.CreateTemplateCode();
            info.Add(new PreRoslynExpressionTreeNodeData(current.LeftSide, template));
            ReplaceWithTemplate(sanitizedCurrent.LeftSide, template);
            info.TemplatedCode = codeGenerator.GenerateSanitizedExpression(sanitizedExpression);
        }

        protected override void FillExpressionInfo(ExpressionInfo info, BinaryOperatorExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            OperatorFamily operatorType;
            // An operator missing from the table leaves the default enum value in operatorType,
            // because the TryGetValue result is ignored.
            _OperatorTypes.TryGetValue(expression.BinaryOperator, out operatorType);
            info.OperatorFamily = operatorType;
            info.IsComplexBooleanExpression = IsComplexBooleanExpression(expression);
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// Returns the left operand only when it is a binary operator whose family matches the
        /// parent's. Mixed families, as in a + b * c with * on the left, or any operator missing
        /// from the table, return null and end the chain.
        /// </summary>
        private static BinaryOperatorExpression CheckForSimilarOperator(BinaryOperatorExpression parent, Expression leftSide)
        {
            var leftBinOp = leftSide as BinaryOperatorExpression;
            if (leftBinOp == null)
                return null;

            OperatorFamily parentType;
            if (!_OperatorTypes.TryGetValue(parent.BinaryOperator, out parentType))
                return null;

            OperatorFamily leftType;
            if (!_OperatorTypes.TryGetValue(leftBinOp.BinaryOperator, out leftType))
                return null;

            return parentType == leftType ? leftBinOp : null;
        }

        /// <summary>
        /// Exclusive-or is not included, so only the and/or operators, boolean or bitwise, mark a
        /// complex boolean expression.
        /// </summary>
        private static bool IsComplexBooleanExpression(BinaryOperatorExpression expression) =>
            expression.BinaryOperator == BinaryOperatorType.BooleanAnd
                || expression.BinaryOperator == BinaryOperatorType.BitwiseAnd
                || expression.BinaryOperator == BinaryOperatorType.BooleanOr
                || expression.BinaryOperator == BinaryOperatorType.BitwiseOr;

        #endregion Private Methods
    }
}
