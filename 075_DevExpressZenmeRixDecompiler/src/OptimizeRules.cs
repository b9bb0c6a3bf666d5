/*
 * Simplifies boolean expression trees by applying a set of rewrite rules, each a
 * SimplifyExpressionRuleBase subclass whose Apply returns true when it changed the tree. Most
 * rules first flatten the operands of the expression's logical operator with CollectExpressions.
 * They then look for a pattern among those operands: repeats, a term next to its inversion, a
 * constant true or false, absorption, or a common factor. Changes go through the shared
 * simplifier's Replace or through ExcludeExpression. Once a rule has committed to a rewrite, a
 * failed exclusion or replacement calls the simplifier's ThrowAbout methods instead of returning
 * false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.AssemblyResolver;

namespace DevExpress.ZenmeRix.Decompiler
{
    /// <summary>
    /// Removes repeated operands from the flattened operand list of an expression, using
    /// FindDuplicates to pick which copies go.
    /// </summary>
    class RemoveDuplicatesRule : SimplifyExpressionRuleBase
    {
        public RemoveDuplicatesRule(LogicalExpressionSimplifier simplifier)
            : base(simplifier)
        {
        }

        public override bool Apply(Expression expression)
        {
            List<Expression> expressions = new List<Expression>();
            CollectExpressions(expression, expressions);
            // With fewer than two operands there is nothing to repeat.
            if (expressions.Count < 2)
                return false;
            List<Expression> duplicates = new List<Expression>();
            foreach(Expression expr in expressions)
            {
                // An operand already marked as a duplicate is not used as a search key again, and
                // FindDuplicates is given the marked list so far.
                if (duplicates.Contains(expr))
                    continue;
                List<Expression> dublicateExpressions = FindDuplicates(expr, duplicates, expressions);
                duplicates.AddRange(dublicateExpressions);
            }
            bool result = false;
            // Removal waits until the whole scan is finished, so the tree does not change while
            // duplicates are still being searched for.
            foreach(Expression expr in duplicates)
            {
                // A marked duplicate that cannot be removed is treated as an error, not as "no
                // change".
                if (!ExcludeExpression(expr))
                    LogicalExpressionSimplifier.ThrowAboutExclude();
                result = true;
            }
            return result;
        }
    }

    /// <summary>
    /// Replaces a term that appears together with its inversion by a constant. For example, a
    /// &amp;&amp; !a becomes false and a || !a becomes true. One term of the pair is replaced and
    /// its partner is removed.
    /// </summary>
    class ReplaceByConstantRule : SimplifyExpressionRuleBase
    {
        public ReplaceByConstantRule(LogicalExpressionSimplifier simplifier)
            : base(simplifier)
        {
        }

        /// <summary>
        /// Maps each operand to the inverted partner found by FindReversed. Operands already used
        /// as a key or a value are skipped, so for [a, !a] only a → !a is recorded.
        /// </summary>
        private void FindCancellations(List<Expression> expressions, Dictionary<Expression, Expression> cancellations)
        {
            if ((expressions == null) || (cancellations == null)) { return; }
            foreach (Expression expr in expressions)
            {
                if (cancellations.ContainsKey(expr) || cancellations.ContainsValue(expr)) { continue; }
                Expression reversed = FindReversed(expr, expressions);
                if (reversed != null)
                    cancellations.Add(expr, reversed);
            }
        }

        /// <summary>
        /// Both terms must still hang from a parent, because the replacement and the removal both
        /// work through the tree.
        /// </summary>
        private bool ReplaceCancellation(Expression expression, Expression reversed, BinaryOperatorType opType)
        {
            if ((expression == null) || (reversed == null) || (expression.Parent == null) || (reversed.Parent == null)) { return false; }
            // BooleanAnd yields false and any other operator yields true. So in a && !a, the a
            // becomes false and !a is then excluded.
            Expression expressionForReplace = GetBooleanExpression(!(opType == BinaryOperatorType.BooleanAnd));
            // If the replacement fails, nothing has been changed yet, so the method returns false.
            // Once it succeeds, failing to remove the partner is an error.
            if (!Simplifier.Replace(expression.Parent as Expression, expression, expressionForReplace))
                return false;
            if (!ExcludeExpression(reversed))
                LogicalExpressionSimplifier.ThrowAboutExclude();
            return true;
        }

        public override bool Apply(Expression expression)
        {
            BinaryOperatorType opType = GetBinaryOperatorType(expression);
            if (!CanSimplify(opType))
                return false;
            List<Expression> expressions = new List<Expression>();
            CollectExpressions(expression, expressions);
            if (expressions.Count < 2)
                return false;
            Dictionary<Expression, Expression> cancellations = new Dictionary<Expression, Expression>();
            FindCancellations(expressions, cancellations);
            bool result = false;
            // Every recorded pair is processed, and the rule reports a change if any single
            // replacement succeeded.
            foreach(KeyValuePair<Expression, Expression> pair in cancellations)
            {
                result |= ReplaceCancellation(pair.Key, pair.Value, opType);
            }
            return result;
        }
    }

    /// <summary>
    /// Rewrites a logical inversion whose operand is parenthesized, a primitive or another
    /// inversion, replacing the whole inversion node with what
    /// OptimizeHelper.ReverseConditionUnsimplified builds from that operand.
    /// </summary>
    class RemoveRedundantInversionRule : SimplifyExpressionRuleBase
    {
        public RemoveRedundantInversionRule(LogicalExpressionSimplifier simplifier)
            : base(simplifier)
        {
        }

        public override bool Apply(Expression expression)
        {
            LogicalInversion inverseExpression = expression as LogicalInversion;
            if (inverseExpression == null)
                return false;
            Expression firstChild = inverseExpression.FirstDetail as Expression;
            // Operands of any other kind leave the inversion untouched and return false.
            if ((firstChild is ParenthesizedExpression) || (firstChild is PrimitiveExpression) || (firstChild is LogicalInversion))
                return Simplifier.Replace(inverseExpression.Parent as Expression, inverseExpression, OptimizeHelper.ReverseConditionUnsimplified(firstChild));
            return false;
        }
    }

    /// <summary>
    /// Handles constant operands. For &amp;&amp;, a false operand makes the whole expression false
    /// and a true operand is dropped. For ||, a true operand makes it true and a false operand is
    /// dropped.
    /// </summary>
    class RemoveRedundantConstantRule : SimplifyExpressionRuleBase
    {
        public RemoveRedundantConstantRule(LogicalExpressionSimplifier simplifier)
            : base(simplifier)
        {
        }

        /// <summary>
        /// Reports only the first operand that equals a boolean constant. The scan stops at it, so
        /// at most one of the two outputs is set. For [x, true, false], trueExpression is the
        /// second operand and falseExpression stays null.
        /// </summary>
        private void CheckBoolConst(List<Expression> expressions, out Expression trueExpression, out Expression falseExpression)
        {
            // Both outputs stay null when no operand is a constant.
            trueExpression = falseExpression = null;
            Expression boolConstTrue = GetBooleanExpression(true);
            Expression boolConstFalse = GetBooleanExpression(false);
            foreach (Expression expr in expressions)
            {
                if (IsEqual(expr, boolConstTrue))
                    trueExpression = expr;
                if (IsEqual(expr, boolConstFalse))
                    falseExpression = expr;
                if (trueExpression != null)
                    break;
                if (falseExpression != null)
                    return;
            }
        }

        private bool RemoveRedundantConstant(Expression expression)
        {
            BinaryOperatorType opType = GetBinaryOperatorType(expression);
            if (!CanSimplify(opType))
                return false;
            List<Expression> expressions = new List<Expression>();
            CollectExpressions(expression, expressions);
            Expression constTrueExpression, constFalseExpression;
            CheckBoolConst(expressions, out constTrueExpression, out constFalseExpression);
            switch (opType)
            {
                case BinaryOperatorType.BooleanAnd:
                    // A false operand dominates &&, so the whole expression is replaced in its
                    // parent by the constant false.
                    if (constFalseExpression != null)
                        return Simplifier.Replace(expression.Parent as Expression, expression, GetBooleanExpression(false));
                    // A true operand is neutral in &&, so only that operand is removed.
                    if (constTrueExpression != null)
                        return ExcludeExpression(constTrueExpression);
                    break;
                case BinaryOperatorType.BooleanOr:
                    if (constTrueExpression != null)
                        return Simplifier.Replace(expression.Parent as Expression, expression, GetBooleanExpression(true));
                    if (constFalseExpression != null)
                        return ExcludeExpression(constFalseExpression);
                    break;
            }
            // Operators other than && and || reach this point and make no change.
            return false;
        }

        public override bool Apply(Expression expression)
        {
            if (RemoveRedundantConstant(expression))
                return true;
            return false;
        }
    }
    /// <summary>
    /// Applies absorption in two forms. Pattern 1 pairs a single term with a group of the other
    /// operator: x || (x &amp;&amp; y) becomes x, and x || (!x &amp;&amp; y) becomes x || y.
    /// Pattern 2 pairs two groups, as described at ReplacePattern2.
    /// </summary>
    class AbsorptionRule : SimplifyExpressionRuleBase
    {
        public AbsorptionRule(LogicalExpressionSimplifier simplifier)
            : base(simplifier)
        {
        }
        /// <summary>
        /// Accepts the pair only if left is a single term (not a simplifiable operation) and right
        /// is a group whose operator differs from the root. Right must also have at least two
        /// operands. The right operands are returned for matching.
        /// </summary>
        private bool PreparePattern1(Expression left, Expression right, BinaryOperatorType rootOpType, out List<Expression> rightExpressions)
        {
            rightExpressions = new List<Expression>();
            BinaryOperatorType leftOpType = GetBinaryOperatorType(left);
            BinaryOperatorType rightOpType = GetBinaryOperatorType(right);
            if (CanSimplify(leftOpType)) { return false; }
            if (!CanSimplify(rightOpType) || rightOpType == rootOpType) { return false; }
            List<Expression> leftExpressions = new List<Expression>();
            CollectExpressions(left, leftExpressions);
            CollectExpressions(right, rightExpressions);
            if (leftExpressions.Count != 1)
                return false;
            if (rightExpressions.Count < 2)
                return false;
            return true;
        }

        /// <summary>
        /// Tries every ordered pair of distinct operands. The first pair that matches is rewritten
        /// and the method returns, so at most one change is made per call.
        /// </summary>
        private bool ReplacePattern1(List<Expression> expressions, BinaryOperatorType rootOpType)
        {
            if (expressions.Count < 2)
                return false;
            for (int i = 0; i < expressions.Count; i++)
                for (int j = 0; j < expressions.Count; j++)
                {
                    if (i == j)
                        continue;
                    Expression left = expressions[i];
                    Expression right = expressions[j];
                    List<Expression> rightExpressions;
                    bool result = PreparePattern1(left, right, rootOpType, out rightExpressions);
                    if (result)
                    {
                        List<Expression> duplicates = FindDuplicates(left, new List<Expression>(), rightExpressions);
                        if (duplicates.Count > 0)
                        {
                            // An exact copy of the single term inside the group absorbs the whole
                            // group, so the group operand is removed.
                            if (!ExcludeExpression(right))
                                LogicalExpressionSimplifier.ThrowAboutExclude();
                            return true;
                        }
                        Expression reversed = FindReversed(left, rightExpressions);
                        if (reversed != null)
                        {
                            // An inverted copy of the term inside the group is removed only from
                            // that group, leaving the rest of it in place.
                            if (!ExcludeExpression(reversed))
                                LogicalExpressionSimplifier.ThrowAboutExclude();
                            return true;
                        }
                    }
                }
            return false;
        }

        /// <summary>
        /// Prefers an exact match of left1 among the right operands over an inverted one.
        /// reversedFound tells the caller which kind was returned.
        /// </summary>
        private Expression FindFirstAssotiation(Expression left1, List<Expression> rightExpressions, out bool reversedFound)
        {
            reversedFound = false;
            List<Expression> duplicates = FindDuplicates(left1, new List<Expression>(), rightExpressions);
            if (duplicates.Count > 0)
                return duplicates[0];
            Expression reversed = FindReversed(left1, rightExpressions);
            reversedFound = reversed != null;
            return reversed;
        }

        private Expression FindSecondAssotiation(Expression left2, List<Expression> rightExpressions, bool reversedFound)
        {
            // The second left operand must match the opposite way to the first. So overall, one
            // left operand appears unchanged on the right and the other appears inverted.
            if (reversedFound)
            {
                List<Expression> duplicates = FindDuplicates(left2, new List<Expression>(), rightExpressions);
                if (duplicates.Count > 0)
                    return duplicates[0];
                return null;
            }
            else
                return FindReversed(left2, rightExpressions);
        }

        /// <summary>
        /// Builds left1 (rev-op) (left2 (root-op) rest). With root ||, left1 = a, left2 = b and
        /// rest [c], the result is a &amp;&amp; (b || c). With no rest, the result is just a copy
        /// of left1.
        /// </summary>
        private Expression BuildExpressionForReplace(Expression left1, Expression left2, List<Expression> remainingRightExpressions, BinaryOperatorType rootOpType)
        {
            if (remainingRightExpressions.Count == 0)
                return Clone(left1);
            Expression xRightExpression = Clone(remainingRightExpressions[0]);
            for (int i = 1; i < remainingRightExpressions.Count; i++)
                xRightExpression = OptimizeHelper.CreateLogicalOperation(xRightExpression, rootOpType, Clone(remainingRightExpressions[i]));
            left2 = OptimizeHelper.CreateLogicalOperation(Clone(left2), rootOpType, xRightExpression);
            return OptimizeHelper.CreateLogicalOperation(Clone(left1), Simplifier.GetReversed(rootOpType), left2);
        }

        /// <summary>
        /// Accepts two groups that share the same operator, which must differ from the root. Left
        /// must have exactly two operands and right at least two.
        /// </summary>
        private bool PreparePattern2(Expression left, Expression right, BinaryOperatorType rootType, out List<Expression> leftExpressions, out List<Expression> rightExpressions)
        {
            leftExpressions = new List<Expression>();
            rightExpressions = new List<Expression>();
            BinaryOperatorType leftOpType = GetBinaryOperatorType(left);
            BinaryOperatorType rightOpType = GetBinaryOperatorType(right);
            if (!CanSimplify(leftOpType)) { return false; }
            if (!CanSimplify(rightOpType) || rightOpType == rootType || leftOpType != rightOpType) { return false; }
            CollectExpressions(left, leftExpressions);
            if (leftExpressions.Count != 2)
                return false;
            CollectExpressions(right, rightExpressions);
            if (rightExpressions.Count < 2)
                return false;
            return true;
        }

        /// <summary>
        /// Rewrites (a &amp;&amp; b) || (a &amp;&amp; !b &amp;&amp; c) into a &amp;&amp; (b || c).
        /// The left group is replaced and the right group is removed. With root || and no extra
        /// right operands, (a &amp;&amp; b) || (a &amp;&amp; !b) becomes a.
        /// </summary>
        private bool ReplacePattern2(Expression expression, List<Expression> expressions, BinaryOperatorType rootOpType)
        {
            if (expressions.Count < 2)
                return false;
            for (int i = 0; i < expressions.Count; i++)
                for (int j = 0; j < expressions.Count; j++)
                {
                    if (i == j)
                        continue;
                    Expression left = expressions[i];
                    Expression right = expressions[j];
                    List<Expression> leftExpressions, rightExpressions;
                    bool result = PreparePattern2(left, right, rootOpType, out leftExpressions, out rightExpressions);
                    if (result)
                    {
                        Expression leftLeft1 = leftExpressions[0];
                        Expression leftLeft2 = leftExpressions[1];
                        bool reversedFound;
                        Expression xMatch = FindFirstAssotiation(leftLeft1, rightExpressions, out reversedFound);
                        if (xMatch != null)
                        {
                            Expression yMatch = FindSecondAssotiation(leftLeft2, rightExpressions, reversedFound);
                            if (yMatch != null)
                            {
                                // The matched operands are taken out first, so only the leftover
                                // right operands, such as c, go into the rebuilt expression.
                                rightExpressions.Remove(xMatch);
                                rightExpressions.Remove(yMatch);
                                // When the first left operand matched in inverted form, the roles
                                // are swapped so that the exactly-matched operand becomes the
                                // factor. (a && b) || (!a && b && c) therefore yields b && (a ||
                                // c).
                                if (reversedFound)
                                {
                                    Expression tmp = leftLeft1;
                                    leftLeft1 = leftLeft2;
                                    leftLeft2 = tmp;
                                }
                                Expression expressionForReplace = BuildExpressionForReplace(leftLeft1, leftLeft2, rightExpressions, rootOpType);                                
                                // The right group is removed before the left group is replaced
                                // with the rebuilt expression. A failure at either step is treated
                                // as an error.
                                if (!ExcludeExpression(right))
                                    LogicalExpressionSimplifier.ThrowAboutExclude();
                                if (Simplifier.Replace(left.Parent, left, expressionForReplace))
                                    return true;
                                LogicalExpressionSimplifier.ThrowAboutReplace();
                            }
                        }
                    }
                }
            return false;
        }

        public override bool Apply(Expression expression)
        {
            BinaryOperatorType opType = GetBinaryOperatorType(expression);
            if (!CanSimplify(opType))
                return false;
            List<Expression> expressions = new List<Expression>();
            CollectExpressions(expression, expressions);
            // Pattern 2 is tried only when pattern 1 made no change.
            if (ReplacePattern1(expressions, opType))
                return true;
            if (ReplacePattern2(expression, expressions, opType))
                return true;
            return false;
        }
    }

    /// <summary>
    /// Factors out a term shared by two groups of the reversed operator. For example, (a &amp;&amp;
    /// b) || (a &amp;&amp; c) becomes a &amp;&amp; (b || c).
    /// </summary>
    class DistributivityRule : SimplifyExpressionRuleBase
    {
        public DistributivityRule(LogicalExpressionSimplifier simplifier)
            : base(simplifier)
        {
        }
        /// <summary>
        /// Collects the operands shared by both lists and removes them, so the caller's lists are
        /// left holding only the remainders. Only the first left operand that has any match is used
        /// as the factor. For [a, b, x] and [a, b, y], common is [a] and the remainders are [b, x]
        /// and [b, y].
        /// </summary>
        private void CheckCommonElements(List<Expression> leftExpressions, List<Expression> rightExpressions, out List<Expression> common)
        {
            common = new List<Expression>();
            // The matched right-side nodes are recorded separately, so each list loses its own
            // node.
            List<Expression> rightCopy = new List<Expression>();            
            foreach (Expression left in leftExpressions)
            {
                if (common.Count != 0)
                    break;
                foreach (Expression right in rightExpressions)
                {
                    if (IsEqual(left, right))
                    {
                        common.Add(left);
                        rightCopy.Add(right);
                    }
                }
            }
            // Removal happens after both loops, because changing a List while a foreach enumerates
            // it would throw.
            foreach (Expression expr in common)
                leftExpressions.Remove(expr);
            foreach (Expression expr in rightCopy)
                rightExpressions.Remove(expr);
        }

        /// <summary>
        /// Looks for the first ordered pair of operands that both use the reversed operator of the
        /// root and share at least one operand. It returns the shared operands, the two groups and
        /// what remains of each. It returns null when no pair qualifies.
        /// </summary>
        private List<Expression> FindCommonPart(List<Expression> expressions, BinaryOperatorType opType, out List<Expression> remainingLeft, out List<Expression> remainingRight, out Expression left, out Expression right)
        {
            left = null;
            right = null;
            remainingLeft = null;
            remainingRight = null;
            for (int i = 0; i < expressions.Count; i++)
            {
                for (int j = 0; j < expressions.Count; j++)
                {
                    if (i == j)
                        continue;
                    left = expressions[i];
                    right = expressions[j];                    
                    BinaryOperatorType reverseOp = Simplifier.GetReversed(opType);
                    if ((GetBinaryOperatorType(left) != reverseOp) || (GetBinaryOperatorType(right) != reverseOp))
                        continue;                    
                    List<Expression> leftExpressions = new List<Expression>();
                    List<Expression> rightExpressions = new List<Expression>();
                    CollectExpressions(left, leftExpressions);
                    CollectExpressions(right, rightExpressions);
                    List<Expression> common;
                    CheckCommonElements(leftExpressions, rightExpressions, out common);
                    if (common.Count != 0)
                    {
                        remainingLeft = leftExpressions;
                        remainingRight = rightExpressions;
                        return common;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// With root ||, common [a] and remainders [b, x] and [c], this builds a &amp;&amp; ((b
        /// &amp;&amp; x) || c).
        /// </summary>
        private Expression BuildReplacement(List<Expression> common, List<Expression> remainingLeft, List<Expression> remainingRight, BinaryOperatorType opType)
        {
            // No replacement is built when nothing was shared, or when a group has no operands
            // left after factoring.
            if (common == null || remainingLeft == null || remainingLeft.Count == 0 || remainingRight == null || remainingRight.Count == 0)
                return null;
            BinaryOperatorType reverserType = Simplifier.GetReversed(opType);
            Expression left = Clone(remainingLeft[0]);
            for (int i = 1; i < remainingLeft.Count; i++)
                left = OptimizeHelper.CreateLogicalOperation(left, reverserType, Clone(remainingLeft[i]));
            Expression right = Clone(remainingRight[0]);
            for (int i = 1; i < remainingRight.Count; i++)
                right = OptimizeHelper.CreateLogicalOperation(right, reverserType, Clone(remainingRight[i]));
            Expression comm = Clone(common[0]);
            for (int i = 1; i < common.Count; i++)
                comm = OptimizeHelper.CreateLogicalOperation(comm, reverserType, Clone(common[i]));
            right = OptimizeHelper.CreateLogicalOperation(left, opType, right);
            comm = OptimizeHelper.CreateLogicalOperation(comm, reverserType, right);
            return comm;
        }

        public override bool Apply(Expression expression)
        {
            BinaryOperatorType opType = GetBinaryOperatorType(expression);
            if (!CanSimplify(opType))
                return false;
            List<Expression> expressions = new List<Expression>();
            CollectExpressions(expression, expressions);
            if (expressions.Count < 2)
                return false;
            Expression left, right;            
            List<Expression> remainingLeft, remainingRight;
            List<Expression> common = FindCommonPart(expressions, opType, out remainingLeft, out remainingRight, out left, out right);
            Expression replacement = BuildReplacement(common, remainingLeft, remainingRight, opType);
            if (replacement == null)
                return false;
            // The right group is removed and the left group is replaced with the factored form. A
            // failure at either step is treated as an error.
            if (!ExcludeExpression(right))            
                LogicalExpressionSimplifier.ThrowAboutExclude();                                        
            if (!Simplifier.Replace(left.Parent, left, replacement))            
                LogicalExpressionSimplifier.ThrowAboutReplace();                  
            return true;
        }
    }
}
