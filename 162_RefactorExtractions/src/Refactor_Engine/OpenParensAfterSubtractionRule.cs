/*
 * Rewrites a subtraction whose right operand is a parenthesized addition or subtraction, dropping
 * the parentheses and flipping each add/sub operator inside them. IsAvailable and ApplyRule run
 * the same chain of shape checks. When any check fails, ApplyRule returns the input unchanged.
 * Otherwise it builds a new subtraction from the cloned left side and the operand rebuilt by
 * RemoveParens.
 */
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Engine
{
    public class OpenParensAfterSubtractionRule : SimplificationRule
    {

        private bool IsSub(BinaryOperatorExpression binaryOp)
        {
            return IsSub(binaryOp.BinaryOperator);
        }

        private bool IsSub(BinaryOperatorType binOpType)
        {
            return (binOpType == BinaryOperatorType.Subtract);
        }
        private bool IsAdd(BinaryOperatorExpression binaryOp)
        {
            return IsAdd(binaryOp.BinaryOperator);
        }

        private bool IsAdd(BinaryOperatorType binOpType)
        {
            return (binOpType == BinaryOperatorType.Add);
        }

        private bool IsAddOrSub(BinaryOperatorExpression binaryOp)
        {
            return IsAddOrSub(binaryOp.BinaryOperator);
        }

        private bool IsAddOrSub(BinaryOperatorType binOpType)
        {
            return IsAdd(binOpType) || IsSub(binOpType);
        }

        /// <summary>
        /// An addition becomes a subtraction; any other operator becomes an addition.
        /// </summary>
        private BinaryOperatorExpression ChangeOperator(BinaryOperatorExpression binaryOp)
        {
            var binOpType = IsAdd(binaryOp) ? BinaryOperatorType.Subtract : BinaryOperatorType.Add;

            Expression left = (Expression)binaryOp.LeftSide.Clone();
            Expression right = (Expression)binaryOp.RightSide.Clone();

            return new BinaryOperatorExpression(left, binOpType, right);
        }

        /// <summary>
        /// Recursively swaps addition and subtraction through both operands. Any node that is not
        /// an add/sub binary node, including a nested parenthesized expression, is returned as is
        /// and stops the descent. Example: b + c gives b - c, and the tree (b + c) - d gives (b -
        /// c) + d.
        /// </summary>
        private Expression RemoveParens(Expression expr)
        {
            var binaryOp = expr as BinaryOperatorExpression;
            if (binaryOp == null)
                return expr;

            if (!IsAddOrSub(binaryOp))
                return expr;

            Expression left = (Expression)binaryOp.LeftSide.Clone();
            Expression right = (Expression)binaryOp.RightSide.Clone();

            Expression newLeft = RemoveParens(left);
            Expression newRight = RemoveParens(right);

            var newOpType = IsAdd(binaryOp) ? BinaryOperatorType.Subtract : BinaryOperatorType.Add;

            return new BinaryOperatorExpression(newLeft, newOpType, newRight);
        }

        #region SimplificationRule Members

        /// <summary>
        /// Example: a - (b + c) yields a subtraction whose left is a and whose right is the
        /// unparenthesized node b - c.
        /// </summary>
        protected override Expression ApplyRule(Expression expression)
        {
            var binaryOp = expression as BinaryOperatorExpression;
            if (binaryOp == null)
                return expression;

            if (!IsSub(binaryOp))// should be a subtraction
                return expression;

            if (!(binaryOp.RightSide is ParenthesizedExpression))
                return expression;

            var parensExpr = (ParenthesizedExpression)binaryOp.RightSide;

            if (parensExpr.Expression == null)
                return expression;

            if (!(parensExpr.Expression is BinaryOperatorExpression))
                return expression;

            var parensBinOp = (BinaryOperatorExpression)parensExpr.Expression;

            if (!IsAddOrSub(parensBinOp))
                return expression;

            var unParensExpr = RemoveParens(parensBinOp);
            if (!(unParensExpr is BinaryOperatorExpression))
                return expression;

            var unParensBinOp = (BinaryOperatorExpression)unParensExpr;
            var newLeft = (Expression)binaryOp.LeftSide.Clone();
            var newRight = unParensBinOp;
            var newOp = BinaryOperatorType.Subtract;
            var newBinaryOp = new BinaryOperatorExpression(newLeft, newOp, newRight);

            return newBinaryOp;
        }

        /// <summary>
        /// Only the shape is checked; the operands inside the parentheses may be anything.
        /// </summary>
        public override bool IsAvailable(Expression expression)
        {
            var binaryOp = expression as BinaryOperatorExpression;
            if (binaryOp == null)
                return false;

            if (!IsSub(binaryOp))// should be a subtraction
                return false;

            if (!(binaryOp.RightSide is ParenthesizedExpression))
                return false;

            var parensExpr = (ParenthesizedExpression)binaryOp.RightSide;

            if (parensExpr.Expression == null)
                return false;

            if (!(parensExpr.Expression is BinaryOperatorExpression))
                return false;

            var parensBinOp = (BinaryOperatorExpression)parensExpr.Expression;

            if (!IsAddOrSub(parensBinOp))
                return false;

            return true;
        }

        #endregion
    }
}
